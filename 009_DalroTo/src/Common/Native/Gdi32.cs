/*
 * Declares two GDI calls through P/Invoke, a stock object lookup and a device capability query,
 * with the index values passed to them.
 */
using System;
using System.Runtime.InteropServices;

namespace DalroTo.Common.Native
{
	/// <summary>
	/// Hides the class from COM clients.
	/// </summary>
	[ComVisible(false)]
	public class Gdi32
	{
		#region Constants

		public const int DEFAULT_GUI_FONT = 17;
		public const int LOGPIXELSY = 90;

		#endregion Constants

		#region Methods

		[DllImport("gdi32.dll")]
		public static extern IntPtr GetStockObject(int fnObject);

		[DllImport("gdi32.dll")]
		public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

		#endregion Methods
	}
}
