/*
 * P/Invoke declarations for LogonUserW and CloseHandle, with enums whose numbers mirror the Win32
 * LOGON32_LOGON_* and LOGON32_PROVIDER_* constants; callers cast them to int for LogonUser.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Microsoft.Win32.SafeHandles;

namespace VelvaVel.Impersonation
{
    internal class NativeImpersonationApi
    {
        public enum Logon32Type
        {
            Interactive = 2,
            Network = 3,
            Batch = 4,
            Service = 5,
            Unlock = 7,
            NetworkClearText = 8,
            NewCredentials = 9
        }

        public enum Logon32Provider
        {
            Default = 0,
            Winnt35 = 1,
            Winnt40 = 2,
            Winnt50 = 3,
            Virtual = 4,
        }

        /// <summary>
        /// SetLastError lets callers read the failure code with Marshal.GetLastWin32Error; a zero
        /// return means failure, and the token arrives as a SafeAccessTokenHandle that closes
        /// itself when released.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "LogonUserW", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern int LogonUser(
            string lpszUserName,
            string lpszDomain,
            string lpszPassword,
            int dwLogonType,
            int dwLogonProvider,
            out SafeAccessTokenHandle phToken
        );

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern bool CloseHandle(IntPtr handle);
    }
}
