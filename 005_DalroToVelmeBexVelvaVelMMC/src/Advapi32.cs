/*
 * Declares three advapi32 entry points through P/Invoke, used in sequence: the handle from
 * open_sc_manager_imported opens a service with open_service_imported, and that service handle
 * then goes to change_service_config_imported.
 */
using System;
using System.Runtime.InteropServices;

namespace DalroTo.VelmeBex.VelvaVelMMC
{
    /// <summary>
    /// The service control manager calls of advapi32 that service_control uses to change a
    /// service's start mode.
    /// </summary>
    internal static class Advapi32
    {
        /// <summary>
        /// SetLastError keeps the Win32 error code, so Marshal.GetLastWin32Error can read it after
        /// a zero handle comes back.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "OpenSCManagerW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr open_sc_manager_imported(string machine_name, string database_name, uint desired_access);

        [DllImport("advapi32.dll", EntryPoint = "OpenServiceW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr open_service_imported(IntPtr sc_manager, string service_name, uint desired_access);

        /// <summary>
        /// The bool return is marshalled from a Win32 BOOL.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfigW", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool change_service_config_imported(IntPtr service, uint service_type, uint start_type, uint error_control,
            string binary_path_name, string load_order_group, IntPtr tag_id, string dependencies,
            string service_start_name, string password, string display_name);
    }
}
