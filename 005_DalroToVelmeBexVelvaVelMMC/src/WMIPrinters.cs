/*
 * Lists the names of all printers on one host through WMI. The constructor builds the remote CIMV2
 * namespace path from the host name and logs creation. GetInstalledPrinters then runs a Name query
 * against that path and collects each printer's name into a list.
 */
using DalroTo.Common;

using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Management;

namespace DalroTo.VelmeBex.VelvaVelMMC
{
    public class WMIPrinters
    {
        protected String _server_name;
        protected String _scope_path;
        protected ManagementScope _my_scope;

        private static String _wmi_prov_printers = "Win32_Printer";

        public WMIPrinters(String server_name)
        {
            CDbgLog.GetInstance().Log("WMIPrinters.cpp", 25, LogLevel.isVerbose, "Creating WMIPrinters for server '" + server_name + "'.");

            _server_name = server_name;
            // For host srv01 this gives \\srv01\root\CIMV2, the path the searcher below queries.
            _scope_path = @"\\" + server_name + @"\root\CIMV2";
            _my_scope = new ManagementScope(_scope_path);
        }

        public List<String> GetInstalledPrinters()
        {
            CDbgLog.GetInstance().Log("WMIPrinters.cpp", 36, LogLevel.isDebug, "Getting names of all printers for server '" + _server_name + "'...");

            List<string> printers = new List<string>();

            string szQuery = "SELECT Name FROM " + _wmi_prov_printers;
            CDbgLog.GetInstance().Log("WMIPrinters.cpp", 41, LogLevel.isVerbose, "Scope path: " + _scope_path);
            CDbgLog.GetInstance().Log("WMIPrinters.cpp", 42, LogLevel.isVerbose, "Query: " + szQuery);

            try
            {
                ManagementObjectCollection objMOC_Printers;

                using (ManagementObjectSearcher objMgmtSearch = new ManagementObjectSearcher(_scope_path, szQuery))
                  objMOC_Printers = objMgmtSearch.Get();

                // When the query yields no printers the list stays empty and is still returned, so
                // an empty list means no printers while null means the query failed.
                if (objMOC_Printers != null && objMOC_Printers.Count > 0)
                {
                    foreach (ManagementObject objPrinter in objMOC_Printers)
                    {
                        // Convert.ToString turns a null Name into an empty string rather than
                        // throwing.
                        printers.Add(Convert.ToString(objPrinter["Name"]));
                    }
                }

                CDbgLog.GetInstance().Log("WMIPrinters.cpp", 57, LogLevel.isDebug, "Got names of all printers for server '" + _server_name + "'");
                return printers;
            }
            catch (ManagementException e)
            {
                CDbgLog.GetInstance().Log("WMIPrinters.cpp", 63, LogLevel.isWarning, "Failed to enumerate printer names on server'" + _server_name + "'. WMI-Error code: " + e.ErrorCode);
            }
            catch (Exception e)
            {
                CDbgLog.GetInstance().Log("WMIPrinters.cpp", 69, LogLevel.isWarning, "Failed to enumerate printer names on server'" + _server_name + "'. Exception: " + e.Message);
            }

            // Reached only after one of the handlers above has logged a failure, so callers must
            // check for null before using the result.
            return null;
        }
    }
}
