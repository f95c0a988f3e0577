/*
 * Declares Kernel32 imports for locking and unlocking global memory handles and for reading the
 * native thread id. SetLastError keeps the error code for Marshal.GetLastWin32Error.
 */
using System;
using System.Runtime.InteropServices;

namespace DalroTo.Common.Native
{
	[ComVisible(false)]
	public class Kernel32
	{
		#region Methods

		[DllImport("Kernel32.dll", SetLastError = true)]
		public static extern IntPtr GlobalLock(IntPtr hMem);

		[DllImport("Kernel32.dll", SetLastError = true)]
		public static extern bool GlobalUnlock(IntPtr hMem);

		[DllImport("Kernel32.dll", SetLastError = true)]
		public static extern uint GetCurrentThreadId();

		#endregion Methods
	}
}
