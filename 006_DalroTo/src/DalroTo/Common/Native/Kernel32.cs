/*
 * Declares P/Invoke entry points in Kernel32.dll for locking and unlocking a global memory handle
 * and for reading the native thread id. SetLastError lets callers read the Win32 error through
 * Marshal.GetLastWin32Error after a failure.
 */
using System;
using System.Runtime.InteropServices;

namespace DalroTo.Common.Native
{
    [ComVisible(false)]
    public class Kernel32
    {
        [DllImport("Kernel32.dll", SetLastError = true)]
        public static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("Kernel32.dll", SetLastError = true)]
        public static extern bool GlobalUnlock(IntPtr hMem);

        /// <summary>
        /// Returns the native OS thread id, which is not the Thread.ManagedThreadId that
        /// LocalizedResources uses as its key.
        /// </summary>
        [DllImport("Kernel32.dll", SetLastError = true)]
        public static extern UInt32 GetCurrentThreadId();
    }
}
