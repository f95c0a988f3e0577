/*
 * Manages two WMI classes in the root\dalroto namespace of one server. ActiveSessions instances
 * are keyed by TPUID; sessions are created through the class method CreateSession and then found,
 * edited or deleted. TPConnect instances receive setup values from SetupData or from single named
 * properties. The lookup, edit, delete and setup methods bind a fresh ManagementClass and walk all
 * of its instances, reporting through WMIResult or, in InstanceExists, a bool. GetInstances and
 * GetSetupData instead connect m_scope, run a WQL query, and return the collection or null. Caught
 * errors are logged through CDbgLog at Error level.
 */
namespace Dalroto.VelmeBex.BrinoTo
{
    using DalroTo.Common;
    using System;
    using System.Management;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Wraps WMI access to the root\dalroto namespace on one server. m_path is shared and every
    /// method sets its ClassName first, so calls on one instance must not overlap.
    /// </summary>
    public class WMIMethods
    {
        private ManagementPath m_path;
        /// <summary>
        /// The class bound by the most recent call; each method replaces it rather than reusing it.
        /// </summary>
        private ManagementClass m_class;
        /// <summary>
        /// Built once from the namespace path in the constructor. Only GetInstances and
        /// GetSetupData connect it and query through it.
        /// </summary>
        private ManagementScope m_scope;
        /// <summary>
        /// Holds the latest query result. GetInstances and GetSetupData both assign and return it,
        /// so each query replaces what the field refers to.
        /// </summary>
        private ManagementObjectCollection m_retCollection;
        private string m_server;

        /// <summary>
        /// Nothing is contacted here; connecting and every remote call happen in the methods.
        /// </summary>
        public WMIMethods(string server)
        {
            this.m_server = server;
            // For server "srv" the path is \\srv\root\dalroto.
            this.m_path = new ManagementPath(@"\\" + this.m_server + @"\root\dalroto");
            this.m_scope = new ManagementScope(this.m_path);
        }

        /// <summary>
        /// TPUID is unsigned, so the &lt;= 0 test matches only zero, which returns code 1 without a
        /// log entry. Otherwise CreateSession is invoked as a method of the ActiveSessions class
        /// with TPUID and AuthKey. The value it returns is not read, so only an exception from
        /// InvokeMethod becomes code -1. Exceptions from binding the class or reading its
        /// parameters are not caught here.
        /// </summary>
        public WMIResult CreateInstance(uint TPUID, uint AuthKey)
        {
            if (TPUID <= 0)
            {
                return new WMIResult(1, "Invalid parameter", null);
            }
            this.m_path.ClassName = "ActiveSessions";
            this.m_class = new ManagementClass(this.m_path);
            ManagementBaseObject methodParameters = this.m_class.GetMethodParameters("CreateSession");
            methodParameters["TPUID"] = TPUID;
            methodParameters["AuthKey"] = AuthKey;
            try
            {
                this.m_class.InvokeMethod("CreateSession", methodParameters, null);
            }
            catch (Exception exception)
            {
                WMIResult result = new WMIResult(-1, "Error InvokeMethod (\"Create Session\")", exception.Message);
                object[] args = new object[0];
                CDbgLog.GetInstance().Log(@"W:\ws\BrinoTo_20230223_154536_CET\BrinoTo\WMIMethods.cpp", 0x3f, LogLevel.Error, result.ToString(), args);
                return result;
            }
            return new WMIResult(0, null, null);
        }

        /// <summary>
        /// Walks every ActiveSessions instance and deletes each one whose TPUID matches, continuing
        /// after a delete so duplicates are all removed. The first Delete that throws stops the
        /// walk with code -1, and earlier deletions stay in place. Finding no match still returns
        /// success. Convert.ToUInt32 turns a null TPUID into 0, so such an instance matches a TPUID
        /// of 0.
        /// </summary>
        public WMIResult DeleteInstance(uint TPUID)
        {
            this.m_path.ClassName = "ActiveSessions";
            this.m_class = new ManagementClass(this.m_path);
            // GetInstances here is ManagementClass's own enumeration of every instance of the
            // class, not this type's query method of the same name.
            ManagementObjectCollection.ManagementObjectEnumerator enumerator = this.m_class.GetInstances().GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    ManagementObject current = (ManagementObject) enumerator.Current;
                    if (Convert.ToUInt32(current.GetPropertyValue("TPUID")) == TPUID)
                    {
                        try
                        {
                            current.Delete();
                            continue;
                        }
                        catch (Exception exception)
                        {
                            WMIResult result = new WMIResult(-1, "Error DeleteInstance", exception.Message);
                            object[] args = new object[0];
                            CDbgLog.GetInstance().Log(@"W:\ws\BrinoTo_20230223_154536_CET\BrinoTo\WMIMethods.cpp", 0x56, LogLevel.Error, result.ToString(), args);
                            return result;
                        }
                    }
                }
            }
            finally
            {
                // Disposing in finally releases the enumerator on the early error return as well.
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            return new WMIResult(0, null, null);
        }

        /// <summary>
        /// Returns true at the first instance whose TPUID matches. It reads all instances of the
        /// class, not only those with IsValid true as GetInstances does, so an instance with
        /// IsValid false still counts here.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool InstanceExists(uint TPUID)
        {
            this.m_path.ClassName = "ActiveSessions";
            this.m_class = new ManagementClass(this.m_path);
            ManagementObjectCollection.ManagementObjectEnumerator enumerator = this.m_class.GetInstances().GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    if (Convert.ToUInt32(((ManagementObject) enumerator.Current).GetPropertyValue("TPUID")) == TPUID)
                    {
                        return true;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            return false;
        }

        /// <summary>
        /// Only the first matching instance is changed: AuthKey is set locally, Put writes it back,
        /// and success is returned. A Put that throws gives code -1 with the exception text.
        /// Running out of instances gives code -1 with the cause "Could not update data!", which
        /// IsSuccess reports as failure.
        /// </summary>
        public WMIResult EditInstance(uint TPUID, uint AuthKey)
        {
            this.m_path.ClassName = "ActiveSessions";
            this.m_class = new ManagementClass(this.m_path);
            ManagementObjectCollection.ManagementObjectEnumerator enumerator = this.m_class.GetInstances().GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    ManagementObject current = (ManagementObject) enumerator.Current;
                    if (Convert.ToUInt32(current.GetPropertyValue("TPUID")) == TPUID)
                    {
                        current.SetPropertyValue("AuthKey", AuthKey);
                        try
                        {
                            current.Put();
                        }
                        catch (Exception exception)
                        {
                            WMIResult result = new WMIResult(-1, "Error EditInstance", exception.Message);
                            object[] args = new object[0];
                            CDbgLog.GetInstance().Log(@"W:\ws\BrinoTo_20230223_154536_CET\BrinoTo\WMIMethods.cpp", 0x81, LogLevel.Error, result.ToString(), args);
                            return result;
                        }
                        return WMIResult.Succeeded();
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            return new WMIResult(-1, "EditInstance", "Could not update data!");
        }

        /// <summary>
        /// Connects the scope, builds the WQL query for ActiveSessions with IsValid TRUE, wraps
        /// both in a searcher and runs it. Each stage catches its own exception, logs it with a
        /// stage-specific message and returns null. An empty result also returns null and is logged
        /// at Error, so a null return means either a failure or no valid sessions.
        /// </summary>
        public ManagementObjectCollection GetInstances()
        {
            try
            {
                this.m_scope.Connect();
            }
            catch (Exception exception)
            {
                string message = string.Format("Connect failed : \"{0}\"", exception.Message);
                object[] args = new object[0];
                CDbgLog.GetInstance().Log(@"W:\ws\BrinoTo_20230223_154536_CET\BrinoTo\WMIMethods.cpp", 150, LogLevel.Error, message, args);
                return null;
            }
            ObjectQuery query = null;
            try
            {
                query = new ObjectQuery("SELECT * FROM ActiveSessions WHERE IsValid=TRUE");
            }
            catch (Exception exception2)
            {
                string str2 = string.Format("ObjectQuery initialization Failed : \"{0}\"", exception2.Message);
                object[] objArray2 = new object[0];
                CDbgLog.GetInstance().Log(@"W:\ws\BrinoTo_20230223_154536_CET\BrinoTo\WMIMethods.cpp", 0xa3, LogLevel.Error, str2, objArray2);
                return null;
            }
            ManagementObjectSearcher searcher = null;
            try
            {
                searcher = new ManagementObjectSearcher(this.m_scope, query);
            }
            catch (Exception exception3)
            {
                string str3 = string.Format("Building Query failed : \"{0}\"", exception3.Message);
                object[] objArray3 = new object[0];
                CDbgLog.GetInstance().Log(@"W:\ws\BrinoTo_20230223_154536_CET\BrinoTo\WMIMethods.cpp", 0xb0, LogLevel.Error, str3, objArray3);
                return null;
            }
            try
            {
                this.m_retCollection = searcher.Get();
                if (this.m_retCollection.Count == 0)
                {
                    object[] objArray4 = new object[0];
                    CDbgLog.GetInstance().Log(@"W:\ws\BrinoTo_20230223_154536_CET\BrinoTo\WMIMethods.cpp", 0xbb, LogLevel.Error, "Query returned 0 results", objArray4);
                    return null;
                }
            }
            catch (Exception exception4)
            {
                string str4 = "Error retrieving results. Exception: " + exception4.Message;
                object[] objArray5 = new object[0];
                CDbgLog.GetInstance().Log(@"W:\ws\BrinoTo_20230223_154536_CET\BrinoTo\WMIMethods.cpp", 0xc3, LogLevel.Error, str4, objArray5);
                return null;
            }
            return this.m_retCollection;
        }

        /// <summary>
        /// Uses the same staged pattern as GetInstances, but over every TPConnect instance. It
        /// first checks TPConnectionService and calls Start when IsRunning reports false. Unlike
        /// GetInstances, an empty result returns null without any log entry.
        /// </summary>
        public ManagementObjectCollection GetSetupData()
        {
            TPConnectionService service = new TPConnectionService(this.m_server);
            if (!service.IsRunning())
            {
                service.Start();
            }
            try
            {
                this.m_scope.Connect();
            }
            catch (Exception exception)
            {
                string message = string.Format("Connect failed : \"{0}\"", exception.Message);
                object[] args = new object[0];
                CDbgLog.GetInstance().Log(@"W:\ws\BrinoTo_20230223_154536_CET\BrinoTo\WMIMethods.cpp", 220, LogLevel.Error, message, args);
                return null;
            }
            ObjectQuery query = null;
            try
            {
                query = new ObjectQuery("SELECT * FROM TPConnect");
            }
            catch (Exception exception2)
            {
                string str2 = string.Format("ObjectQuery initialization Failed : \"{0}\"", exception2.Message);
                object[] objArray2 = new object[0];
                CDbgLog.GetInstance().Log(@"W:\ws\BrinoTo_20230223_154536_CET\BrinoTo\WMIMethods.cpp", 0xe9, LogLevel.Error, str2, objArray2);
                return null;
            }
            ManagementObjectSearcher searcher = null;
            try
            {
                searcher = new ManagementObjectSearcher(this.m_scope, query);
            }
            catch (Exception exception3)
            {
                string str3 = string.Format("Building Query failed : \"{0}\"", exception3.Message);
                object[] objArray3 = new object[0];
                CDbgLog.GetInstance().Log(@"W:\ws\BrinoTo_20230223_154536_CET\BrinoTo\WMIMethods.cpp", 0xf6, LogLevel.Error, str3, objArray3);
                return null;
            }
            try
            {
                this.m_retCollection = searcher.Get();
                if (this.m_retCollection.Count == 0)
                {
                    return null;
                }
            }
            catch (Exception exception4)
            {
                string str4 = "Error retrieving results. Exception: " + exception4.Message;
                object[] objArray4 = new object[0];
                CDbgLog.GetInstance().Log(@"W:\ws\BrinoTo_20230223_154536_CET\BrinoTo\WMIMethods.cpp", 0x108, LogLevel.Error, str4, objArray4);
                return null;
            }
            return this.m_retCollection;
        }

        /// <summary>
        /// Updates existing TPConnect instances rather than creating one: each instance gets the
        /// four SetupData values and is written with Put. The first Put that throws returns code
        /// -1, and instances already written keep their new values. With no instances, nothing is
        /// written and success is returned.
        /// </summary>
        public WMIResult InsertSetupData(Dalroto.VelmeBex.BrinoTo.SetupData setupData)
        {
            this.m_path.ClassName = "TPConnect";
            this.m_class = new ManagementClass(this.m_path);
            ManagementObjectCollection.ManagementObjectEnumerator enumerator = this.m_class.GetInstances().GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    ManagementObject current = (ManagementObject) enumerator.Current;
                    current.SetPropertyValue("ServerPort", setupData.ServerPort);
                    current.SetPropertyValue("ClientPort", setupData.ClientPort);
                    current.SetPropertyValue("DisableIPList", setupData.DisableIPList);
                    // The array is passed as it stands, null included.
                    current.SetPropertyValue("IPList", setupData.IPList);
                    try
                    {
                        current.Put();
                        continue;
                    }
                    catch (Exception exception)
                    {
                        WMIResult result = new WMIResult(-1, "Error InsertSetupData", exception.Message);
                        object[] args = new object[0];
                        CDbgLog.GetInstance().Log(@"W:\ws\BrinoTo_20230223_154536_CET\BrinoTo\WMIMethods.cpp", 290, LogLevel.Error, result.ToString(), args);
                        return result;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            return new WMIResult(0, null, null);
        }

        /// <summary>
        /// Sets one named property to the string array on every TPConnect instance, stopping at the
        /// first failed Put as InsertSetupData does. Its error label matches the one in
        /// InsertStringSetupData, so the log text alone does not tell the two apart.
        /// </summary>
        public WMIResult InsertStringArraySetupData(string name, string[] value)
        {
            this.m_path.ClassName = "TPConnect";
            this.m_class = new ManagementClass(this.m_path);
            ManagementObjectCollection.ManagementObjectEnumerator enumerator = this.m_class.GetInstances().GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    ManagementObject current = (ManagementObject) enumerator.Current;
                    current.SetPropertyValue(name, value);
                    try
                    {
                        current.Put();
                        continue;
                    }
                    catch (Exception exception)
                    {
                        WMIResult result = new WMIResult(-1, "Error InsertStringSetupData", exception.Message);
                        object[] args = new object[0];
                        CDbgLog.GetInstance().Log(@"W:\ws\BrinoTo_20230223_154536_CET\BrinoTo\WMIMethods.cpp", 0x139, LogLevel.Error, result.ToString(), args);
                        return result;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            return new WMIResult(0, null, null);
        }

        /// <summary>
        /// Integer version: writes value to the property called name on every TPConnect instance.
        /// An exception from SetPropertyValue is outside the try, so it leaves this method instead
        /// of becoming a WMIResult.
        /// </summary>
        public WMIResult InsertIntSetupData(string name, int value)
        {
            this.m_path.ClassName = "TPConnect";
            this.m_class = new ManagementClass(this.m_path);
            ManagementObjectCollection.ManagementObjectEnumerator enumerator = this.m_class.GetInstances().GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    ManagementObject current = (ManagementObject) enumerator.Current;
                    current.SetPropertyValue(name, value);
                    try
                    {
                        current.Put();
                        continue;
                    }
                    catch (Exception exception)
                    {
                        WMIResult result = new WMIResult(-1, "Error InsertIntSetupData", exception.Message);
                        object[] args = new object[0];
                        CDbgLog.GetInstance().Log(@"W:\ws\BrinoTo_20230223_154536_CET\BrinoTo\WMIMethods.cpp", 0x150, LogLevel.Error, result.ToString(), args);
                        return result;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            return new WMIResult(0, null, null);
        }

        /// <summary>
        /// String version of InsertIntSetupData, with the same loop, Put and error handling.
        /// </summary>
        public WMIResult InsertStringSetupData(string name, string value)
        {
            this.m_path.ClassName = "TPConnect";
            this.m_class = new ManagementClass(this.m_path);
            ManagementObjectCollection.ManagementObjectEnumerator enumerator = this.m_class.GetInstances().GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    ManagementObject current = (ManagementObject) enumerator.Current;
                    current.SetPropertyValue(name, value);
                    try
                    {
                        current.Put();
                        continue;
                    }
                    catch (Exception exception)
                    {
                        WMIResult result = new WMIResult(-1, "Error InsertStringSetupData", exception.Message);
                        object[] args = new object[0];
                        CDbgLog.GetInstance().Log(@"W:\ws\BrinoTo_20230223_154536_CET\BrinoTo\WMIMethods.cpp", 0x167, LogLevel.Error, result.ToString(), args);
                        return result;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            return new WMIResult(0, null, null);
        }
    }
}
