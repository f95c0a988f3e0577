/*
 * Reads and writes fail-over settings and group records in the WMI namespace
 * \\server\ROOT\DalroTo. The constructor fixes the server name, and each method joins it with
 * WMI_SCOPE_DALROTO to build the scope. ServerHasEVTERIAEx probes for the groups and settings
 * classes. GetHAGlobalSettings and GetAllGroupInstances run SELECT queries through
 * GetWMIQueryResult and keep the results in fields. WriteModeToDatabase reloads the settings
 * before updating the mode, and WriteGroupToDatabase updates or creates a group keyed by its name.
 * Query failures are logged and returned as null, while a failed group write throws.
 */
using System;
using System.Linq;
using System.Management;
using System.Reflection;
using DalroTo.MMC.CoreUI.Tools;

namespace DalroTo.FailOver.MMC.Data.Retriever
{
    /// <summary>
    /// See <see cref="DalroTo.MMC.AutoConnect.Data.Retriever.WmiDataSource"/>.
    /// </summary>
    [Obsolete("Use DalroTo.MMC.AutoConnect.Data.Retriever.WmiDataSource instead.")]
    public class WmiDataSource
    {

        public const string WMI_GROUPS_CLASS = "HA3Groups";
        public const string WMI_GROUPS_CLASS_NAME = "Name";
        public const string WMI_GROUPS_CLASS_MEMBERS = "Members";
        public const string WMI_SETTINGS_CLASS = "TPSrvGlobalEx";
        public const string WMI_SETTINGS_CLASS_ENABLED = "HA3Enabled";
        public const string WMI_SETTINGS_CLASS_MODE = "HA3Mode";
        public const string WMI_SETTINGS_CLASS_GP_MODE = "isgp_HA3Mode";
        public const string WMI_SETTINGS_CLASS_GP_GROUPS = "isgp_HA3Groups";
        public const string WMI_SETTINGS_CLASS_VERSION = "Version";
        public const string WMI_SETTINGS_CLASS_SERVERNAME = "ServerName";
        /// <summary>
        /// Selects every property of every instance of the class; the same applies to the settings
        /// query below.
        /// </summary>
        private const string WMI_GROUPS_QUERY = "SELECT * FROM " + WMI_GROUPS_CLASS;
        private const string WMI_TPSRVGLOBALEX_QUERY = "SELECT * FROM " + WMI_SETTINGS_CLASS;
        /// <summary>
        /// Appended to "\\" plus the server name, so server "srv01" gives the scope
        /// \\srv01\ROOT\DalroTo.
        /// </summary>
        public const string WMI_SCOPE_DALROTO = "\\ROOT\\DalroTo";
        private static object _monitor = new Object();
        public string ServerName { get; private set; }

        /// <summary>  Singleton-Instance  </summary>
        private static WmiDataSource _instance;

        /// <summary>Contains the result of the last global servery settings query.</summary>
        private ManagementObject _haSettings;

        /// <summary>Contains the result of the last groupInstances query.</summary>
        private ManagementObjectCollection _haGroups;

        private DateTime _nextUpdate;

        /// <summary>
        /// Defalt ctor.
        /// </summary>
        /// <param name="serverName">Name of the server that runs fail over.</param>
        public WmiDataSource(string serverName)
        {
            // A null or empty name falls back to "localhost", so scopes never start with a bare
            // "\\".
            ServerName = string.IsNullOrEmpty(serverName) ? "localhost" : serverName;
        }

        /// <summary>
        /// Checks whether the server provides the EVTERIAEx WMI classes.
        /// </summary>
        public bool ServerHasEVTERIAEx()
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "ServerHasEVTERIAEx");
            // Starts as true; only the NotFound and InvalidNamespace WMI errors turn it false, and
            // any other failure is logged but still reports the classes as present.
            bool hasMMCEx = true;

            try
            {
                ManagementClass haGroups = new ManagementClass("\\\\" + ServerName + WMI_SCOPE_DALROTO, WMI_GROUPS_CLASS, null);
                ManagementClass haSettings = new ManagementClass("\\\\" + ServerName + WMI_SCOPE_DALROTO, WMI_SETTINGS_CLASS, null);
                // CreateInstance fetches the class definition, so a missing class or namespace
                // surfaces here as a ManagementException; the spawned instances are discarded and
                // nothing is written to the server.
                haGroups.CreateInstance();
                haSettings.CreateInstance();
                Log.Info("EVTERIAEx.dll found!", "ServerHasEVTERIAEx");
            }
            catch (ManagementException me)
            {
                if (me.ErrorCode == ManagementStatus.NotFound || me.ErrorCode == ManagementStatus.InvalidNamespace)
                {
                    Log.Warn("EVTERIAEx.dll is missing on " + ServerName + ".", "ServerHasEVTERIAEx");
                    hasMMCEx = false;
                }
                else
                {
                    Log.Err(me, "Exception during EVTERIAEx.dll check.", "ServerHasEVTERIAEx");
                }
            }
            catch (Exception ex)
            {
                Log.Err(ex, "Exception during EVTERIAEx.dll check.", "ServerHasEVTERIAEx");
            }
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "ServerHasEVTERIAEx");
            return hasMMCEx;
        }

        /// <summary>
        /// Returns the global servery settings.
        /// </summary>
        public ManagementObject GetHAGlobalSettings()
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "GetHAGlobalSettings");
            // Re-applies the localhost default before building the scope.
            if (string.IsNullOrEmpty(ServerName))
            {
                ServerName = "localhost";
            }
            try
            {
                var rowsInfos = GetWMIQueryResult("\\\\" + ServerName + WMI_SCOPE_DALROTO, WMI_TPSRVGLOBALEX_QUERY);
                // Only the first settings instance is kept, and an empty result gives null. If the
                // query failed, GetWMIQueryResult returned null, so Cast throws and the catch
                // below handles it.
                _haSettings = rowsInfos.Cast<ManagementObject>().FirstOrDefault();
            }
            catch (Exception ex)
            {
                // Clears the cached settings so a failed read never returns the result of an
                // earlier call.
                _haSettings = null;
                Log.Err(MethodBase.GetCurrentMethod().Name + " " + ex.Message, "GetHAGlobalSettings");
            }
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "GetHAGlobalSettings");
            return _haSettings;
        }

        /// <summary>
        /// Returns all failover group instances.
        /// </summary>
        public ManagementObjectCollection GetAllGroupInstances()
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "GetAllGroupInstances");
            if (string.IsNullOrEmpty(ServerName))
            {
                ServerName = "localhost";
            }
            // There is no try block here because GetWMIQueryResult already logs errors and returns
            // null, which this method passes on to the caller.
            _haGroups = GetWMIQueryResult("\\\\" + ServerName + WMI_SCOPE_DALROTO, WMI_GROUPS_QUERY);
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "GetAllGroupInstances");
            return _haGroups;
        }

        /// <summary>
        /// Writes the current mode into the WMI database.
        /// </summary>
        /// <param name="mode">Current mode(s).</param>
        public void WriteModeToDatabase(uint mode)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "WriteModeToDatabase");

            // Reads fresh settings on every call rather than reusing _haSettings.
            var haSettings = GetHAGlobalSettings();
            // When the settings could not be read, both null-conditional calls do nothing, so the
            // mode is dropped without an error.
            haSettings?.SetPropertyValue(WMI_SETTINGS_CLASS_MODE, mode);

            // UpdateOnly modifies the existing settings instance and will not create one.
            haSettings?.Put(new PutOptions { Type = PutType.UpdateOnly });

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "WriteModeToDatabase");
        }

        /// <summary>
        /// Write group data to the WMI database.
        /// </summary>
        /// <param name="grName">Name of the group that should be written.</param>
        /// <param name="grMembers">Members to be written.</param>
        public void WriteGroupToDatabase(string grName, string grMembers)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "WriteGroupToDatabase");

            try
            {
                // UpdateOrCreate lets the same Put serve both an existing group and a newly
                // created one.
                PutOptions poHaGroups = new PutOptions { Type = PutType.UpdateOrCreate };

                // Backslashes are doubled before quotes are escaped, because the reverse order
                // would double the backslash that was just added in front of each quote. For
                // example, a'b\c becomes a\'b\\c. A null name leaves the key as ''.
                string escapedName = grName?.Replace("\\", "\\\\").Replace("'", "\\'");
                var haGroups = new ManagementObject
                {
                    Scope = new ManagementScope("\\\\" + ServerName + WMI_SCOPE_DALROTO),
                    Path = new ManagementPath(WMI_GROUPS_CLASS + "."+WMI_GROUPS_CLASS_NAME+"='" + escapedName + "'")
                };
                try
                {
                    // Loads the existing group. Any failure, including a missing instance, is
                    // treated as "not found" by the catch below.
                    haGroups.Get();
                }
                catch
                {
                    using (ManagementClass mc = new ManagementClass("\\\\" + ServerName + WMI_SCOPE_DALROTO, WMI_GROUPS_CLASS, null))
                    {
                        haGroups = mc.CreateInstance();
                        // The raw, unescaped name is used here because it is a property value, not
                        // part of an object path.
                        haGroups[WMI_GROUPS_CLASS_NAME] = grName;
                    }
                }
                // Members is overwritten in both branches, so an existing group's member list is
                // replaced rather than merged.
                haGroups[WMI_GROUPS_CLASS_MEMBERS] = grMembers;
                haGroups.Put(poHaGroups);
            }
            catch (ManagementException ex)
            {
                // Only ManagementException is logged; it propagates after the finally block like
                // any other exception.
                Log.Err(ex);
                throw;
            }
            finally
            {
                // Set whether the write succeeded or threw.
                _nextUpdate = DateTime.Now;
            }
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "WriteGroupToDatabase");
        }

        /// <summary>
        /// Executes the given queryString in the given scope.
        /// </summary>
        /// <param name="scope">Current WMI scope.</param>
        /// <param name="query">Query to be executed.</param>
        private ManagementObjectCollection GetWMIQueryResult(string scope, string query)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "GetWMIQueryResult");
            ManagementObjectCollection result = null;
            try
            {
                ManagementScope ms = new ManagementScope(scope);
                // Connecting explicitly makes connection errors throw inside this try block, so
                // they are logged here.
                ms.Connect();
                using (var mos = new ManagementObjectSearcher(ms, new ObjectQuery(query)))
                {
                    // The search runs inside the using block because the searcher is disposed
                    // afterwards.
                    result = mos.Get();
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged and null is returned, so callers must handle a null
                // collection.
                Log.Err(MethodBase.GetCurrentMethod().Name + " ..." + ex.Message, "GetWMIQueryResult");
            }
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "GetWMIQueryResult");
            return result;
        }
    }

}
