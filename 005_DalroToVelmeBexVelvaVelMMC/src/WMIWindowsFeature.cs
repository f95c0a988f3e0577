/*
 * Checks whether a Windows Server feature is installed on a given computer by querying the
 * Win32_ServerFeature WMI class in that computer's root\CIMV2 namespace. The constructor only
 * stores the server name and builds the scope path. Each check, by feature name or by numeric ID,
 * builds its own WQL query, runs it against that path and treats any returned instance as
 * installed. Errors are logged as warnings and reported as not installed, so false means either
 * absent or unknown.
 */
using System;

namespace DalroTo.VelmeBex.VelvaVelMMC
{
    using System.Management;
    using DalroTo.Common;

    /// <summary>
    /// Abstracts WMI access to the Windows Server features
    /// installed on a server
    /// </summary>
    public class WMIWindowsFeature
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="server_name">name of the server</param>
        public WMIWindowsFeature(string server_name)
        {
            // No connection is made here; an unreachable server shows up only when a check runs.
            CDbgLog.GetInstance().Log("WMIWindowsFeature.cpp", 25, LogLevel.debug, "Creating WMIWindowsFeature for server '" + server_name + "'.");

            this._server_name = server_name;

            var scope_path = @"\\" + server_name + @"\root\CIMV2";
            this._scope_path = scope_path;
            this._my_scope = new ManagementScope(scope_path);
        }

        /// <summary>
        /// Returns if a Windows Server feature is installed by name
        /// </summary>
        /// <param name="feature_name">name of the feature</param>
        /// <returns>true: feature is installed; false: otherwise</returns>
        public bool is_feature_installed(string feature_name)
        {
            CDbgLog.GetInstance().Log("WMIWindowsFeature.cpp", 36, LogLevel.info, "Checking if Windows Feature '" + feature_name + "' is installed...");

            // Backslashes are escaped before quotes, so the backslash added in front of a quote is
            // not doubled again; a"b becomes a\"b inside the double-quoted WQL literal. Null is
            // queried as an empty name.
            string escaped_name = (feature_name ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
            string query = "SELECT * FROM " + _wmi_prov_server_features + " WHERE Name = \"" +
                escaped_name + "\"";
            CDbgLog.GetInstance().Log("WMIWindowsFeature.cpp", 40, LogLevel.debug, "Scope path: " + _scope_path);
            CDbgLog.GetInstance().Log("WMIWindowsFeature.cpp", 41, LogLevel.debug, "Query: " + query);

            try
            {
                ManagementObjectSearcher objectSearcher =
                    new ManagementObjectSearcher(_scope_path, query);
                ManagementObjectCollection objectCollection = objectSearcher.Get();
                // Any instance at all in the result counts as installed; none of its properties
                // are read.
                if (objectCollection != null && objectCollection.Count > 0)
                {
                    CDbgLog.GetInstance().Log("WMIWindowsFeature.cpp", 50, LogLevel.info, "Windows Feature '" + feature_name + "' is installed!");
                    return true;
                }
            }
            catch (ManagementException e)
            {
                // ManagementException is caught first so that its WMI error code is logged; other
                // exceptions log their message. Both fall through to the not-installed result.
                CDbgLog.GetInstance().Log("WMIWindowsFeature.cpp", 56, LogLevel.warning,
                    "Failed to determine if Windows Feature '" + feature_name +
                    "' is installed. WMI-Error code: " + e.ErrorCode);
            }
            catch (Exception e)
            {
                CDbgLog.GetInstance().Log("WMIWindowsFeature.cpp", 63, LogLevel.warning,
                   "Failed to determine if Windows Feature '" + feature_name +
                   "' is installed. Exception: " + e.Message);
            }

            CDbgLog.GetInstance().Log("WMIWindowsFeature.cpp", 67, LogLevel.info, "Windows Feature '" + feature_name + "' is not installed!");

            return false;
        }

        /// <summary>
        /// Returns if a Windows Server feature is installed by ID
        /// </summary>
        /// <param name="feature_name_id">ID of the feature</param>
        /// <returns>true: feature is installed; false: otherwise</returns>
        public bool is_feature_installed(uint feature_name_id)
        {
            CDbgLog.GetInstance().Log("WMIWindowsFeature.cpp", 75, LogLevel.info, "Checking if Windows Feature '" + feature_name_id + "' is installed...");

            // The unsigned ID is written in quotes, so 42 gives WHERE ID = "42"; it holds only
            // digits and needs no escaping.
            string query = "SELECT * FROM " + _wmi_prov_server_features + " WHERE ID = \"" +
                feature_name_id + "\"";
            CDbgLog.GetInstance().Log("WMIWindowsFeature.cpp", 79, LogLevel.debug, "Scope path: " + _scope_path);
            CDbgLog.GetInstance().Log("WMIWindowsFeature.cpp", 80, LogLevel.debug, "Query: " + query);

            try
            {
                ManagementObjectSearcher objectSearcher =
                    new ManagementObjectSearcher(_scope_path, query);
                ManagementObjectCollection objectCollection = objectSearcher.Get();
                if (objectCollection != null && objectCollection.Count > 0)
                {
                    CDbgLog.GetInstance().Log("WMIWindowsFeature.cpp", 89, LogLevel.info, "Windows Feature '" + feature_name_id + "' is installed!");
                    return true;
                }
            }
            catch (ManagementException e)
            {
                // As in the name-based check, both catch paths fall through to returning false.
                CDbgLog.GetInstance().Log("WMIWindowsFeature.cpp", 95, LogLevel.warning,
                    "Failed to determine if Windows Feature '" + feature_name_id  +
                    "' is installed. WMI-Error code: " + e.ErrorCode);
            }
            catch (Exception e)
            {
                CDbgLog.GetInstance().Log("WMIWindowsFeature.cpp", 102, LogLevel.warning,
                   "Failed to determine if Windows Feature '" + feature_name_id +
                   "' is installed. Exception: " + e.Message);
            }

            CDbgLog.GetInstance().Log("WMIWindowsFeature.cpp", 106, LogLevel.info, "Windows Feature '" + feature_name_id + "' is not installed!");

            return false;
        }

        // WMI class listing the installed Windows Server features
        private static string _wmi_prov_server_features = "Win32_ServerFeature";

        protected string _server_name; // WMI server to use
        protected string _scope_path;  // scope path used for WMI queries
        protected ManagementScope _my_scope;  // WMI scope
    }
}
