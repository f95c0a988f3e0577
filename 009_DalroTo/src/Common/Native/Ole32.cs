/*
 * Declares ReleaseStgMedium, which frees the storage medium a STGMEDIUM holds.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace DalroTo.Common.Native
{
	[ComVisible(false)]
	public class Ole32
	{
		#region Methods

		[DllImport("ole32.dll")]
		public static extern void ReleaseStgMedium(ref STGMEDIUM pmedium);

		#endregion Methods
	}
}
