/*
 * Keeps a print service's settings in memory (listen port, backend HA mode, health service mode
 * and HTTP port, job auto-delete flag, target printer queues, allowed IP addresses) and moves them
 * to and from the local machine registry through methods inherited from WMIRegistry. LoadDefaults
 * resets every setting; the constructor calls it, and LoadConfig calls it first and then
 * overwrites each setting that has a registry value. StoreConfig checks the Service key, creating
 * it on request, then writes only values that differ from the defaults and deletes values that
 * equal them. As a result, the registry holds only overrides, and a later LoadConfig falls back to
 * the same defaults for anything removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using System.Management;

using DalroTo.Common;

using System.Net.NetworkInformation;
using System.Net;
using System.Net.Sockets;

namespace DalroTo.VelmeBex.VelvaVelMMC
{
    public class VelvaVelConfiguration : WMIRegistry
    {
        public enum backend_ha_modes { disabled = 0, enabled = 1 };
        /// <summary>
        /// LoadDefaults applies these defaults, and StoreConfig compares against them to decide
        /// whether a setting is written or its registry value is deleted.
        /// </summary>
        public static int DEFAULT_HTTP_HEALTHSVC_LISTEN_PORT = 4080;
        public static bool DEFAULT_AUTO_DELETE_JOBS = true;
        public static int DEFAULT_LPD_LISTEN_PORT = 515;
        public static backend_ha_modes DEFAULT_BACKEND_HA_MODE = backend_ha_modes.disabled;
        public static health_service_modes DEFAULT_HEALTH_SVC_MODE = health_service_modes.control_local_nlb;

        /// <summary>
        /// Resets every scalar to its default. TargetPrinterQueues is only cleared, so it stays
        /// null if it was never assigned. AllowedIpAddresses is created when null, so it is never
        /// null afterwards, and LoadConfig relies on that when it adds addresses.
        /// </summary>
        public void LoadDefaults()
        {
            GarvinixListenPort = DEFAULT_LPD_LISTEN_PORT;
            AutoDeleteJobs = DEFAULT_AUTO_DELETE_JOBS;
            backend_ha_modes mode = DEFAULT_BACKEND_HA_MODE;
            BackendHAMode = mode;

            health_service_modes hmode = DEFAULT_HEALTH_SVC_MODE;
            HealthSvcMode = hmode;
            HttpHealthSvcPort = DEFAULT_HTTP_HEALTHSVC_LISTEN_PORT;

            if (TargetPrinterQueues != null)
                TargetPrinterQueues.Clear();

            if (AllowedIpAddresses != null)
                AllowedIpAddresses.Clear();
            else
                AllowedIpAddresses = new List<string>();
        }

        /// <summary>
        /// Calls LoadDefaults so the properties hold usable values before any LoadConfig call.
        /// </summary>
        public VelvaVelConfiguration(String server) : base(server)
        {
            Object[] args = { };
            CDbgLog.GetInstance().Log("VelvaVelConfiguration.cpp", 28, LogLevel.ELL_SML, "Entering VelvaVelConfiguration::VelvaVelConfiguration", args);
            LoadDefaults();
        }

        /// <summary>
        /// U1 marshaling sends the bool to unmanaged callers as a single byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool LoadConfig()
        {
            // Resetting first means settings with no registry value keep their defaults, and both
            // lists start empty, so calling LoadConfig again does not pile up entries from an
            // earlier load.
            LoadDefaults();
            int dwordData = GetRegDWORD(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\VelvaVel" + @"\" + @"Service", "BackendHAMode");
            
            backend_ha_modes m;
            // A result of -1 is taken as "no value" and maps to the default. Any other number is
            // cast as it is, so a stored 1 gives enabled.
            if (dwordData == -1)
                m = DEFAULT_BACKEND_HA_MODE;
            else
                m = (backend_ha_modes)dwordData;

            BackendHAMode = m;


            int port = GetRegDWORD(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\VelvaVel" + @"\" + @"Service", "LprPort");
            GarvinixListenPort = (port == -1) ? DEFAULT_LPD_LISTEN_PORT : port;

            int autodel = GetRegDWORD(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\VelvaVel" + @"\" + @"Service", "AutoDeleteJobs");
            // -1 gives the default (true), 0 gives false, and any other number, such as 2, gives
            // true.
            AutoDeleteJobs = (autodel == -1) ? DEFAULT_AUTO_DELETE_JOBS : (autodel != 0) ? true : false;

            // Health mode and HTTP port live under the separate TPPrintSvc key, not under
            // VelvaVel\Service like the other values.
            int healthmode = GetRegDWORD(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\TPPrintSvc", "HealthServiceMode");
            health_service_modes hmode = (healthmode == -1) ? DEFAULT_HEALTH_SVC_MODE : (health_service_modes)healthmode;
            HealthSvcMode = hmode;

            int httpport = GetRegDWORD(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\TPPrintSvc", "HealthServicePortHTTP");
            HttpHealthSvcPort = (httpport == -1) ? DEFAULT_HTTP_HEALTHSVC_LISTEN_PORT : httpport;

            String[] queues = ReadRegMultiSZ(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\VelvaVel" + @"\" + @"Service", "TargetQueues");
            // An existing list was just cleared by LoadDefaults, so the Contains check drops
            // repeats: {"B","A","B"} becomes ["B","A"] and then ["A","B"] after sorting. A list
            // created from the array copies it as it is, repeats included.
            if (TargetPrinterQueues != null)
            {
                if (queues != null)
                    foreach(String s in queues)
                    {
                        if (!TargetPrinterQueues.Contains(s))
                            TargetPrinterQueues.Add(s);
                    }
            }   
            else
            {
                if (queues != null)
                    TargetPrinterQueues = new List<String>(queues);
            }
            // The list is only sorted when it exists; with no stored queues and no earlier list it
            // stays null.
            if (TargetPrinterQueues != null)
                TargetPrinterQueues.Sort();
            
            
            // Addresses are sorted with IpAddressComparer before merging, so AllowedIpAddresses
            // ends up in that comparer's order, with each address kept once.
            String[] ips = ReadRegMultiSZ(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\VelvaVel" + @"\" + @"Service", "AllowedIpAddresses");
            if (ips != null)
            {
                Array.Sort(ips, new IpAddressComparer());

                foreach (String ip in ips)
                {
                    if (!AllowedIpAddresses.Contains(ip))
                        AllowedIpAddresses.Add(ip);
                }
            }

            // Returns true on every path; unreadable values show up only as defaults.
            return true;
        }

        /// <summary>
        /// When create_reg_keys is false, a missing Service key is not created, and the access
        /// check below then fails.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool StoreConfig([In][MarshalAs(UnmanagedType.U1)] bool create_reg_keys)
        {
            bool ret = true;

            int mode;

            try
            {
                // KeyExists takes the parent path and the subkey name separately, while
                // EnsurePathExists takes the full path.
                if (!KeyExists(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\VelvaVel", "Service"))
                {

                    if (create_reg_keys)
                    {
                        Object[] args = { @"SOFTWARE\DalroTo" + @"\VelvaVel" + @"\" + @"Service" };
                        CDbgLog.GetInstance().Log("VelvaVelConfiguration.cpp", 128, LogLevel.ELL_MED, "Root key '{0}' does not exist. Trying to create it...", args);

                        EnsurePathExists(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\VelvaVel" + @"\" + @"Service");
                    }
                }
                // Checked again after the create attempt. The key must exist and grant full
                // access; otherwise the method logs the last Win32 error and returns false before
                // any value is written or deleted.
                if (!KeyExists(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\VelvaVel", "Service")
                    || CheckRegAccess(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\VelvaVel" + @"\" + @"Service", AccessCheckFlags.FULL_ACCESS) != Accessibility.granted)
                {
                    Object[] args = { @"SOFTWARE\DalroTo" + @"\VelvaVel" + @"\" + @"Service", Marshal.GetLastWin32Error() };
                    CDbgLog.GetInstance().Log("VelvaVelConfiguration.cpp", 136, LogLevel.ELL_ERR, "Root key '{0}' is inaccessible. Error: 0x{1:X}", args);
                    return false;
                }
            }
            catch (Exception e)
            {
                // An exception from the key checks is logged but does not end the method;
                // execution goes on to the writes below.
                Object[] args = { @"SOFTWARE\DalroTo" + @"\VelvaVel" + @"\" + @"Service", e.Message };
                CDbgLog.GetInstance().Log("VelvaVelConfiguration.cpp", 144, LogLevel.ELL_ERR, "Failed to open '{0}'. Exception: \"{1}\".", args);
            }

            // A non-default mode is written as a DWORD (enabled gives 1). The default mode removes
            // the value, which LoadConfig reads as -1 and maps back to the default.
            if (!BackendHAMode.Equals(DEFAULT_BACKEND_HA_MODE))
            {
                mode = (int)BackendHAMode;
                SetRegDWORD(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\VelvaVel" + @"\" + @"Service", "BackendHAMode", (uint)mode);
            }
            else
                DeleteRegValue(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\VelvaVel" + @"\" + @"Service", "BackendHAMode");

            // The health settings go under TPPrintSvc, matching where LoadConfig reads them.
            if (!HealthSvcMode.Equals(DEFAULT_HEALTH_SVC_MODE))
            {
                mode = (int)HealthSvcMode;
                SetRegDWORD(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\TPPrintSvc", "HealthServiceMode", (uint)mode);
            }
            else
                DeleteRegValue(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\TPPrintSvc", "HealthServiceMode");

            // mode is reused here as a scratch int for the port before the cast to uint. For
            // example, a port of 9100 is written, while 515 deletes LprPort.
            int port = GarvinixListenPort;
            if (port != DEFAULT_LPD_LISTEN_PORT)
            {
                mode = port;
                SetRegDWORD(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\VelvaVel" + @"\" + @"Service", "LprPort", (uint)mode);
            }
            else
                DeleteRegValue(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\VelvaVel" + @"\" + @"Service", "LprPort");

            int httpport = HttpHealthSvcPort;
            if (httpport != DEFAULT_HTTP_HEALTHSVC_LISTEN_PORT)
            {
                mode = httpport;
                SetRegDWORD(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\TPPrintSvc", "HealthServicePortHTTP", (uint)mode);
            }
            else
                DeleteRegValue(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\TPPrintSvc", "HealthServicePortHTTP");

            // Because the default is true, only false is ever stored, as 0.
            if (AutoDeleteJobs != DEFAULT_AUTO_DELETE_JOBS)
                SetRegDWORD(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\VelvaVel" + @"\" + @"Service", "AutoDeleteJobs", (uint)((AutoDeleteJobs) ? 1 : 0));
            else
                DeleteRegValue(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\VelvaVel" + @"\" + @"Service", "AutoDeleteJobs");

            // A null list deletes TargetQueues, but an empty non-null list is written as an empty
            // multi-string. Sorting also reorders the in-memory list.
            if (TargetPrinterQueues != null)
            {
                TargetPrinterQueues.Sort();
                WriteRegMultiSZ(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\VelvaVel" + @"\" + @"Service", "TargetQueues", TargetPrinterQueues.ToArray());
            }
            else
                DeleteRegValue(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\VelvaVel" + @"\" + @"Service", "TargetQueues");

            // Unlike the queues, an empty list also deletes the value, so only a non-empty list is
            // written.
            if (AllowedIpAddresses != null && AllowedIpAddresses.Count > 0)
            {
                AllowedIpAddresses.Sort(new IpAddressComparer());

                WriteRegMultiSZ(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\VelvaVel" + @"\" + @"Service", "AllowedIpAddresses", AllowedIpAddresses.ToArray());
            }
            else
                DeleteRegValue(WMIRegistry.HKEY_LOCAL_MACHINE, @"SOFTWARE\DalroTo" + @"\VelvaVel" + @"\" + @"Service", "AllowedIpAddresses");

            // Always true here; false only comes from the access check above.
            return ret;
        }

        /// <summary>
        /// The CA1822 suppression silences the analyzer's suggestion to make this member static.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1822:MarkMembersAsStatic")]
        public backend_ha_modes BackendHAMode
        {
            get
            {
                return backendHAMode;
            }
            set
            {
                backendHAMode = value;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1822:MarkMembersAsStatic")]
        public int GarvinixListenPort
        {
            get
            {
                return garvinixListenPort;
            }
            set
            {
                garvinixListenPort = value;
            }
        }

        /// <summary>
        /// Stored as the HealthServiceMode DWORD under TPPrintSvc; LoadConfig casts the raw number
        /// to this type.
        /// </summary>
        public enum health_service_modes { none = 0, control_local_nlb = 1, health_svc_http = 2 };

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1822:MarkMembersAsStatic")]
        public health_service_modes HealthSvcMode
        {
            get
            {
                return healthSvcMode;
            }
            set
            {
                healthSvcMode = value;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1822:MarkMembersAsStatic")]
        public int HttpHealthSvcPort
        {
            get
            {
                return httpHealthSvcPort;
            }
            set
            {
                httpHealthSvcPort = value;
            }
        }

        /// <summary>
        /// Maps control_local_nlb and health_svc_http to localized names through resource keys.
        /// none, and any other value, gives an empty string.
        /// </summary>
        public static String health_svc_mode_to_localized_string(health_service_modes mode)
        {
            switch (mode)
            {
                case health_service_modes.control_local_nlb:
                    return Localization.GetInstance().GetResourceString("HEALTH_SVC_MODE_NLB_NAME");
                case health_service_modes.health_svc_http:
                    return Localization.GetInstance().GetResourceString("HEALTH_SVC_MODE_HTTP_NAME");
                default:
                    return "";
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1822:MarkMembersAsStatic")]
        public bool AutoDeleteJobs
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return autoDeleteJobs;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                autoDeleteJobs = value;
            }
        }

        public List<String> TargetPrinterQueues
        {
            get
            {
                return targetPrinterQueues;
            }
            set
            {
                targetPrinterQueues = value;
            }
        }

        public List<String> AllowedIpAddresses
        {
            get
            {
                return allowedIpAddresses;
            }
            set
            {
                allowedIpAddresses = value;
            }
        }

        /// <summary>
        /// Walks every network adapter that is up and collects its IPv4 unicast addresses, apart
        /// from loopback, as strings in adapter order. Each address is logged as it is found.
        /// </summary>
        private static List<String> GetLocalIpAddresses()
        {
            List<String> l = new List<string>();

            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();

            for (int i = 0; i < adapters.Length; i++)
            {
                NetworkInterface adapter = adapters[i];
                if (adapter.OperationalStatus != OperationalStatus.Up)
                    continue;

                IPInterfaceProperties ipProperties = adapter.GetIPProperties();

                UnicastIPAddressInformationCollection ips = ipProperties.UnicastAddresses;
                foreach (UnicastIPAddressInformation info in ips)
                {
                    IPAddress address = info.Address;
                    // InterNetwork is IPv4, so IPv6 addresses are skipped, as are loopback
                    // addresses such as 127.0.0.1.
                    if ((address.AddressFamily != AddressFamily.InterNetwork) || (IPAddress.IsLoopback(address)))
                        continue;

                    Object[] args = { };
                    CDbgLog.GetInstance().Log("VelvaVelConfiguration.cpp", 254, LogLevel.ELL_SML, "Found local ip-address: " + address.ToString(), args);
                    l.Add(address.ToString());
                }
            }
            return l;
        }

        /// <summary>
        /// The backing fields get their first values from LoadDefaults in the constructor.
        /// </summary>
        private backend_ha_modes backendHAMode;
        private int garvinixListenPort;
        private health_service_modes healthSvcMode;
        private int httpHealthSvcPort;
        private bool autoDeleteJobs;
        /// <summary>
        /// May remain null after LoadDefaults; StoreConfig then deletes the stored value.
        /// </summary>
        private List<String> targetPrinterQueues; //TargetQueues
        private List<String> allowedIpAddresses; //IpAllow
    }
}
