/*
 * Exposes two icons loaded by name from the resource manager bound to this type. Each property
 * read calls GetObject again and casts the result to Icon.
 */
using System.Drawing;
using System.Resources;

namespace DalroTo.MMC.CoreUI
{
	/// <summary>
	/// The icons of the CoreUI controls (CoreUIResources.resx).
	/// </summary>
	public static class CoreUIResources
	{
		private static readonly ResourceManager resources = new ResourceManager(typeof(CoreUIResources));

		public static Icon ha_client_info
		{
			get { return (Icon)resources.GetObject("ha_client_info"); }
		}

		public static Icon ha_client_failed
		{
			get { return (Icon)resources.GetObject("ha_client_failed"); }
		}
	}
}
