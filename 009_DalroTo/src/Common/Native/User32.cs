/*
 * Declares user32 calls to send window messages and to get and release a window's device context,
 * with the message numbers used with SendMessage.
 */
using System;
using System.Runtime.InteropServices;

namespace DalroTo.Common.Native
{
	[ComVisible(false)]
	public class User32
	{
		#region Constants

		public const int WM_SETFONT = 0x0030;
		public const int WM_GETFONT = 0x0031;
		public const int WM_PAINT = 0x000F;

		#endregion Constants

		#region Methods

		[DllImport("user32.dll")]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		public static extern IntPtr GetDesktopWindow();

		[DllImport("user32.dll")]
		public static extern IntPtr GetWindowDC(IntPtr hWnd);

		/// <summary>
		/// A device context taken with GetWindowDC must be given back with ReleaseDC for the same
		/// window.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		#endregion Methods
	}
}
