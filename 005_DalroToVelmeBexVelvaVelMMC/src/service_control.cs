/*
 * Controls Windows services on a local or remote host by name: finding, starting, stopping,
 * restarting and changing the startup type, plus two sequences that drive the VelvaVel and
 * TPPrintSvc pair together. find_service enumerates the host's services, and the status, start and
 * stop methods go through it, while set_startup_type opens the service through the Advapi32
 * service-manager calls using the access flags declared here. Failures inside the service
 * operations are logged, shown in an error message box and then swallowed after a one-second
 * pause, so a multi-step sequence carries on with its next step. Both sequences allow 15 seconds
 * for each start or stop.
 */
using Microsoft.Win32;
using System;
using System.Security.AccessControl;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;

using DalroTo.Common;

namespace DalroTo.VelmeBex.VelvaVelMMC
{
    internal sealed class service_control
    {
        /// <summary>
        /// find_service matches names case-insensitively, so these need only match the installed
        /// service names up to case.
        /// </summary>
        public const string VELVAVEL_SERVICE_NAME = "VelvaVel";
        public const string TPPRINTSVC_SERVICE_NAME = "TPPrintSvc";

        /// <summary>
        /// Each access right is a single bit, so rights can be combined with OR; set_startup_type
        /// asks for query config plus change config, 0x1 | 0x2 = 0x3.
        /// </summary>
        public const uint service_query_config_flag = (uint)0x00000001;
        public const uint service_change_config_flag = (uint)0x00000002;
        public const uint service_query_status_flag = (uint)0x00000004;
        public const uint service_enumerate_dependents_flag = (uint)0x00000008;
        public const uint service_start_flag = (uint)0x00000010;
        public const uint service_stop_flag = (uint)0x00000020;
        public const uint service_pause_continue_flag = (uint)0x00000040;
        public const uint service_interrogate_flag = (uint)0x00000080;
        /// <summary>
        /// All bits set; set_startup_type passes it for the two numeric settings it leaves alone,
        /// so that only the start mode is changed.
        /// </summary>
        public const uint service_no_change_flag = (uint)0xFFFFFFFF;

        /// <summary>
        /// Rights requested when opening the service manager; set_startup_type combines both.
        /// </summary>
        private const uint sc_manager_connect_flag = (uint)0x00000001;
        private const uint sc_manager_create_service_flag = (uint)0x00000002;

        /// <summary>
        /// Enumerates every service on the host and matches the name ignoring case, so "velvavel"
        /// finds "VelvaVel". Only the service name is compared, not the display name. Returns
        /// null when nothing matches, and shows a message box only if err_msg_box is true.
        /// </summary>
        public static ServiceController find_service(string server_name, string service_name, bool err_msg_box)
        {
            CDbgLog.GetInstance().Log("ServiceControl.cpp", 45, LogLevel.isDebug, "Searching service '{0}' on host '{1}' (show error = msg {2})...", service_name, server_name, err_msg_box);

            ServiceController service_controller = null;


            // Fetches the whole service list of the host; an error raised here is not caught
            // anywhere in this class, because start_service and stop_service call find_service
            // outside their try blocks.
            ServiceController[] a_service_controllers = ServiceController.GetServices(server_name);
            for (int i_service_controller = 0; i_service_controller < a_service_controllers.Length; i_service_controller++)
            {
                ServiceController this_controller = a_service_controllers[i_service_controller];

                // The first case-insensitive match wins and ends the loop.
                if (string.Compare(this_controller.ServiceName, service_name, true) == 0)
                {
                    service_controller = this_controller;
                    break;
                }
            }

            // With err_msg_box false, as is_service_running passes it, a missing service is only
            // logged at debug level below.
            if (service_controller == null && err_msg_box == true)
            {
                string strOut = string.Format(Localization.GetInstance().GetResourceString("FAIL_FOUND_SERVICE"), service_name, server_name);
                MessageBox.Show(strOut, Localization.GetInstance().GetResourceString("MESSAGEBOX_Header"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                CDbgLog.GetInstance().Log("ServiceControl.cpp", 64, LogLevel.isError, strOut);
            }


            CDbgLog.GetInstance().Log("ServiceControl.cpp", 67, LogLevel.isDebug, "Service '{0}' on host '{1}' was {2}.", service_name, server_name, service_controller == null ? "not found" : "found");

            return service_controller;
        }

        /// <summary>
        /// Returns true only when the service exists and reports Running; a missing service and any
        /// other state, such as StartPending, both give false.
        /// </summary>
        public static bool is_service_running(string server_name, string service_name)
        {
            ServiceController service = find_service(server_name, service_name, false);
            if (service != null)
            {
                if (service.Status == ServiceControllerStatus.Running)
                {
                    CDbgLog.GetInstance().Log("ServiceControl.cpp", 84, LogLevel.isDebug, "Service '{0}' on host '{1}' is running.", service_name, server_name);
                    return true;
                }
                CDbgLog.GetInstance().Log("ServiceControl.cpp", 89, LogLevel.isDebug, "Service '{0}' on host '{1}' is not running.", service_name, server_name);
            }
            return false;
        }

        public static void start_service(string server_name, string service_name, TimeSpan max_wait)
        {
            CDbgLog.GetInstance().Log("ServiceControl.cpp", 101, LogLevel.isDebug, "Starting service '{0}' on host '{1}' (timeout = {2} ms)...", service_name, server_name, (int)max_wait.TotalMilliseconds);

            ServiceController service_controller = find_service(server_name, service_name, true);
            if (service_controller != null)
            {
                try
                {
                    // A service that is already running is not started again; the method then only
                    // closes the controller in finally.
                    if (service_controller.Status != ServiceControllerStatus.Running)
                    {
                        service_controller.Start();
                        
                        // WaitForStatus throws a timeout exception if Running is not reached
                        // within max_wait, and the handler below reports that like a failed Start.
                        service_controller.WaitForStatus(ServiceControllerStatus.Running, max_wait);
                        service_controller.Refresh();
                        service_controller.Close();
                    }
                }
                catch (Exception e)
                {
                    string theErrMsg;
                    theErrMsg = string.Format(Localization.GetInstance().GetResourceString("FAIL_START_SERVICE"), service_name, server_name) + "\"" + e.Message + "\"";
                    MessageBox.Show(theErrMsg, Localization.GetInstance().GetResourceString("MESSAGEBOX_Header"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    CDbgLog.GetInstance().Log("ServiceControl.cpp", 123, LogLevel.isError, theErrMsg);
                    // Execution resumes only after the message box is dismissed and this
                    // one-second pause; the method then returns normally.
                    System.Threading.Thread.Sleep(1000);
                }
                finally
                {
                    service_controller.Close();
                }

                CDbgLog.GetInstance().Log("ServiceControl.cpp", 131, LogLevel.isDebug, "Started service '{0}' on host '{1}'.", service_name, server_name);
            }
            else
            {
                CDbgLog.GetInstance().Log("ServiceControl.cpp", 135, LogLevel.isError, "Service '{0}' not found on host '{1}'.", service_name, server_name);
            }
        }

        public static void stop_service(string server_name, string service_name, TimeSpan max_wait)
        {
            CDbgLog.GetInstance().Log("ServiceControl.cpp", 144, LogLevel.isDebug, "Stopping service '{0}' on host '{1}' (timeout = {2} ms)...", service_name, server_name, (int)max_wait.TotalMilliseconds);

            ServiceController service_controller = find_service(server_name, service_name, true);
            if (service_controller != null)
            {
                try
                {
                    // Any state other than Stopped, including Paused or StopPending, leads to a
                    // Stop request; a service that is already stopped is only closed.
                    if (service_controller.Status != ServiceControllerStatus.Stopped)
                    {
                        service_controller.Stop();
                        service_controller.WaitForStatus(ServiceControllerStatus.Stopped, max_wait);
                        service_controller.Refresh();
                        service_controller.Close();
                    }
                }
                catch (Exception e)
                {
                    string theErrMsg;
                    // Built the same way as in start_service but with FAIL_STOP_SERVICE; this
                    // message box also blocks until it is dismissed, and the pause follows.
                    theErrMsg = string.Format(Localization.GetInstance().GetResourceString("FAIL_STOP_SERVICE"), service_name, server_name) + "\"" + e.Message + "\"";
                    MessageBox.Show(theErrMsg, Localization.GetInstance().GetResourceString("MESSAGEBOX_Header"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    CDbgLog.GetInstance().Log("ServiceControl.cpp", 166, LogLevel.isError, theErrMsg);
                    System.Threading.Thread.Sleep(1000);
                }
                finally
                {
                    service_controller.Close();
                }

                CDbgLog.GetInstance().Log("ServiceControl.cpp", 174, LogLevel.isDebug, "Stopped service '{0}' on host '{1}'.", service_name, server_name);
            }
            else
            {
                CDbgLog.GetInstance().Log("ServiceControl.cpp", 178, LogLevel.isError, "Service '{0}' not found on host '{1}'.", service_name, server_name);
            }
        }

        /// <summary>
        /// With a max_wait of 15 s the worst case is about 31 s: up to 15 s for the stop, the
        /// one-second pause and up to 15 s for the start, not counting time spent in message boxes;
        /// a failed stop does not prevent the start.
        /// </summary>
        public static void restart_service(string server_name, string service_name, TimeSpan max_wait)
        {
            stop_service(server_name, service_name, max_wait);
            Thread.Sleep(1000);
            start_service(server_name, service_name, max_wait);
        }

        public static void set_startup_type(string server_name, string service_name, ServiceStartMode new_start_mode)
        {
            CDbgLog.GetInstance().Log("ServiceControl.cpp", 197, LogLevel.isDebug, "Setting startup type of service '{0}' on host {1} to {2}...", service_name, server_name, new_start_mode);

            try
            {
                // IntPtr.Zero signals failure here; the thrown ExternalException is caught below
                // and reported with the FAIL_CONFIGURE_SERVICE text.
                IntPtr hSCM = Advapi32.open_sc_manager_imported(server_name, null, sc_manager_connect_flag | sc_manager_create_service_flag);
                IntPtr svc_mgr = hSCM;
                if (svc_mgr == IntPtr.Zero)
                {
                    throw new ExternalException("Failed to open Service Manager");
                }

                // Opens the service by name directly through the service manager rather than
                // through find_service, asking only for the query-config and change-config rights.
                IntPtr hSvc = Advapi32.open_service_imported(svc_mgr, service_name, service_query_config_flag | service_change_config_flag);
                IntPtr svc_id = hSvc;
                if (svc_id == IntPtr.Zero)
                {
                    throw new ExternalException("Failed to open service");
                }

                // The start mode enum value is passed on as a number, for example
                // ServiceStartMode.Manual is 3 and Automatic is 2; every other argument is passed
                // as service_no_change_flag, null or IntPtr.Zero.
                bool is_changed = Advapi32.change_service_config_imported(svc_id, service_no_change_flag, (uint)new_start_mode, service_no_change_flag, null, null, IntPtr.Zero, null, null, null, null);
                if (is_changed == false)
                {
                    throw new ExternalException("Failed to change service startup mode");
                }

                CDbgLog.GetInstance().Log("ServiceControl.cpp", 228, LogLevel.isDebug, "Startup type of service '{0}' on host {1} set to {2}.", service_name, server_name, new_start_mode);
            }
            catch (Exception e)
            {
                // Errors from every step above end up here, and the method does not rethrow, so
                // configure_ha_services goes on to its next stop or start regardless.
                string theErrMsg;
                theErrMsg = string.Format(Localization.GetInstance().GetResourceString("FAIL_CONFIGURE_SERVICE"), service_name, server_name) + "\"" + e.Message + "\"";
                MessageBox.Show(theErrMsg, Localization.GetInstance().GetResourceString("MESSAGEBOX_Header"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                CDbgLog.GetInstance().Log("ServiceControl.cpp", 236, LogLevel.isError, theErrMsg);
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Switches the high-availability backend by changing VelvaVel's startup type. TPPrintSvc
        /// is always stopped first and started last, so it is never running while VelvaVel
        /// changes state.
        /// </summary>
        public static void configure_ha_services(string server_name, VelvaVelConfiguration.backend_ha_modes new_state)
        {
            CDbgLog.GetInstance().Log("ServiceControl.cpp", 246, LogLevel.isDebug, "Backend-HA-service's state on host '{0}' will be changed to {1}.", server_name, new_state);

            // Each stop and start below may wait up to 15 seconds for the target state.
            TimeSpan twm = TimeSpan.FromMilliseconds(15000);
            switch (new_state)
            {
                case VelvaVelConfiguration.backend_ha_modes.disabled:
                    {
                        // If TPPrintSvc does not stop in time, the failure is reported and the
                        // sequence still goes on to stop VelvaVel.
                        stop_service(server_name, TPPRINTSVC_SERVICE_NAME, twm);

                        stop_service(server_name, VELVAVEL_SERVICE_NAME, twm);
                        // Manual keeps VelvaVel stopped across reboots. Only TPPrintSvc is
                        // restarted in this mode.
                        set_startup_type(server_name, VELVAVEL_SERVICE_NAME, ServiceStartMode.Manual);
                        start_service(server_name, TPPRINTSVC_SERVICE_NAME, twm);
                    }
                    break;

                case VelvaVelConfiguration.backend_ha_modes.enabled:
                    {
                        stop_service(server_name, TPPRINTSVC_SERVICE_NAME, twm);
                        stop_service(server_name, VELVAVEL_SERVICE_NAME, twm);

                        // Automatic makes VelvaVel start at boot. It is then started now, before
                        // TPPrintSvc, matching the order used on restart.
                        set_startup_type(server_name, VELVAVEL_SERVICE_NAME, ServiceStartMode.Automatic);

                        // If setting Automatic failed, VelvaVel is still started now, so it runs
                        // until the next reboot with its old startup type.
                        start_service(server_name, VELVAVEL_SERVICE_NAME, twm);
                        start_service(server_name, TPPRINTSVC_SERVICE_NAME, twm);
                    }
                    break;

                // Any other mode stops and starts nothing and leaves the startup type alone; only
                // this error is logged before the closing line.
                default:
                    CDbgLog.GetInstance().Log("ServiceControl.cpp", 283, LogLevel.isError, "Backend-HA-mode {0} not implemented.", new_state);
                    break;
            }

            CDbgLog.GetInstance().Log("ServiceControl.cpp", 288, LogLevel.isDebug, "Backend-HA-service's state on host '{0}' was changed to {1}.", server_name, new_state);
        }


        /// <summary>
        /// Restarts both services in the same nesting order as enabling HA: TPPrintSvc stops first,
        /// VelvaVel is restarted in between, and TPPrintSvc starts last.
        /// </summary>
        public static void restart_ha_services(string server_name)
        {
            CDbgLog.GetInstance().Log("ServiceControl.cpp", 297, LogLevel.isDebug, "Restarting backend-HA-services on host '{0}'...", server_name);

            TimeSpan twm = TimeSpan.FromMilliseconds(15000);

            // No startup type is changed here, so a VelvaVel set to Manual is still started again
            // below.
            stop_service(server_name, TPPRINTSVC_SERVICE_NAME, twm);

            string thisService = VELVAVEL_SERVICE_NAME;
            stop_service(server_name, thisService, twm);
            // The same one-second gap between stop and start as in restart_service; TPPrintSvc
            // gets no such pause.
            Thread.Sleep(1000);
            start_service(server_name, thisService, twm);

            start_service(server_name, TPPRINTSVC_SERVICE_NAME, twm);

            CDbgLog.GetInstance().Log("ServiceControl.cpp", 309, LogLevel.isDebug, "Restarted backend-HA-services on host '{0}'.", server_name);
        }
    }
}
