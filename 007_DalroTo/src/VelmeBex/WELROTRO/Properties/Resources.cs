using System.Drawing;
using System.Resources;

namespace DalroTo.VelmeBex.WELROTRO.Properties
{
	/// <summary>The images of the add-on: the image strips (16 and 32 pixels per cell), the node icon and the dialog pictures.</summary>
	internal static class Resources
	{
		static readonly ResourceManager manager = new ResourceManager("DalroTo.VelmeBex.WELROTRO.Properties.Resources", typeof(Resources).Assembly);

		internal static Bitmap SmallImages { get { return (Bitmap)manager.GetObject("SmallImages"); } }
		internal static Bitmap BigImages { get { return (Bitmap)manager.GetObject("BigImages"); } }
		internal static Icon pvl_icon_Node { get { return (Icon)manager.GetObject("pvl_icon_Node"); } }
		internal static Bitmap thumb_printer { get { return (Bitmap)manager.GetObject("thumb_printer"); } }
		internal static Bitmap _140x140_color_hoch { get { return (Bitmap)manager.GetObject("_140x140_color_hoch"); } }
	}
}
