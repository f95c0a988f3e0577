/*
 * Wraps WMI access to the VelvaVel class on one server. The constructor only builds the path and
 * scope. GetVCGData connects and queries all instances, and the setters write one property to
 * every instance they find through the class path. GetVCGData returns null on any failure. When
 * reading results fails, it counts the attempt in m_tryWmi and logs only after three earlier
 * failures have been counted; GetWMITry exposes the count. m_retCollection keeps the last
 * collection the query produced.
 */
using System;
using System.Management;
using DalroTo.Common;

namespace DalroTo.VelmeBex.VelvaVelMMC
{

    /// <summary>
    /// Reads and writes the daemon settings through its WMI provider
    /// </summary>
    public class WMIMethods
    {
        private ManagementPath m_path     = null;
        private ManagementClass m_class    = null;

        private ManagementScope m_scope    = null;
        private ManagementObjectCollection m_retCollection = null;

        private string m_server = null;

        /// <summary>
        /// Failed result retrievals counted so far; the count rises to at most 3, and nothing in
        /// this class resets it.
        /// </summary>
        private int m_tryWmi;

        public WMIMethods (string server)
        {
            m_server = server;
            // The daemon settings are kept in their own WMI namespace, for example
            // \\srv01\root\dalroto, separate from root\CIMV2.
            string path = "\\\\" + m_server + "\\root\\dalroto";       
            m_path = new ManagementPath(path);
            m_scope = new ManagementScope(m_path);
            // Setting ClassName on the path makes each later ManagementClass(m_path) bind to the
            // VelvaVel class.
            m_path.ClassName = "VelvaVel";

            m_tryWmi = 0;
        
        }
        
        public ManagementObjectCollection GetVCGData()
        {
            try
            {                
                // Connect is tried on every call; a failure is logged with the localized message
                // and returns null without touching the failure count.
                m_scope.Connect();
            }
            catch (Exception e)
            {
                string message = string.Format(Localization.GetInstance().GetResourceString("FAIL_CONN_WMI") + "\"{0}\"", e.Message);
                CDbgLog.GetInstance().Log("WMIMethods.cpp", 48, LogLevel.error, message);
                return null;
            }
            ObjectQuery query = null;
            try
            {
                query = new ObjectQuery("SELECT * FROM VelvaVel");              
            }
            catch (Exception e)
            {
                string message = string.Format("ObjectQuery initialization failed : \"{0}\"", e.Message);
                CDbgLog.GetInstance().Log("WMIMethods.cpp", 60, LogLevel.error, message);
                return null;
            }

            ManagementObjectSearcher searcher = null;
            try
            {
                searcher = new ManagementObjectSearcher(m_scope, query);                
            }
            catch (Exception e)
            {
                string message = string.Format("Building Query failed : \"{0}\"", e.Message);
                CDbgLog.GetInstance().Log("WMIMethods.cpp", 72, LogLevel.error, message);
                return null;
            }

            try
            {
                ManagementObjectCollection col = searcher.Get();
                m_retCollection = col;
                // The collection is kept even when it is empty, but null is returned, so callers
                // see an empty result the same way as a failure.
                if (col.Count == 0)
                {
                    CDbgLog.GetInstance().Log("WMIMethods.cpp", 82, LogLevel.error, "Query returned 0 results");
                    return null;
                }          
            }
            catch (Exception e)
            {
                // The first three failures count up and return null without logging; the fourth
                // and later ones are logged. For example, failures one to three raise m_tryWmi to
                // 1, 2 and 3, and the fourth finds 3 and logs.
                if (m_tryWmi < 3)
                {
                    m_tryWmi++;
                    return null;
                }
                else
                {
                    string message = "Error retrieving results. Exception: " + e.Message;
                    CDbgLog.GetInstance().Log("WMIMethods.cpp", 94, LogLevel.error, message);                    
                    return null;
                }
            }

            return m_retCollection;
        }

        /// <summary>
        /// Writes the list to the IPList property of every instance and commits each one with Put.
        /// The first exception stops the loop, so instances already written keep the new list, and
        /// the method returns false.
        /// </summary>
        public bool SetIPList(string [] value)
        {           
            try
            {
                m_class = new ManagementClass(m_path);
                foreach (ManagementObject manObj in m_class.GetInstances())
                {
                    manObj.SetPropertyValue("IPList", value);
                    manObj.Put();
                }
            }
            catch (Exception e)
            {
                string message = "Error SetIPList. Exception: " + e.Message;
                CDbgLog.GetInstance().Log("WMIMethods.cpp", 127, LogLevel.error, message);
                return false;
            }

            return true;
        }

        public bool SetTCPPort(int value)
        {           
            try
            {
                m_class = new ManagementClass(m_path);
                if (null == m_class)
                {
                    string message = Localization.GetInstance().GetResourceString("Connection failed to " + m_server);
                    return false;
                }
                
                // Unlike SetIPList, this enumeration gives up after 2 seconds and is shallow.
                EnumerationOptions opts = new EnumerationOptions();
                TimeSpan time = new TimeSpan(0, 0, 2); // 2 seconds
                opts.Timeout = time;
                opts.EnumerateDeep = false;
                foreach (ManagementObject manObj in m_class.GetInstances(opts))
                {
                    manObj.SetPropertyValue("VCGPort", value);
                    manObj.Put();
                }
            }
            catch (Exception e)
            {               
                string message = "Error SetIPList. Exception: " + e.Message;
                CDbgLog.GetInstance().Log("WMIMethods.cpp", 159, LogLevel.error, message);
                return false;
            }

            return true;
        }

        public int GetWMITry()
        {
            return m_tryWmi;
        }
    }


}
