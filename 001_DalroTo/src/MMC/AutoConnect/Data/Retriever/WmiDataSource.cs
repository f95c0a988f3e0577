/*
 * Reads and writes configuration values as properties of WMI class instances on a remote or local
 * machine, and keeps a gzip-compressed database structure in one such property. Most calls go
 * through GetFirstWmiClassInstance. It takes the first instance returned by a SELECT * query for
 * the class and keeps only the Default class's instance in a lock-guarded cache. Changes made with
 * SetValue stay pending on that object until Commit, or a SetValue with bCommit, writes them back
 * with Put. Invalidate drops the cached instance so the next access queries again. Custom queries,
 * method calls and new instances use the same server name and class-to-namespace mapping.
 */
#pragma warning disable IDE1006 // Benennungsstile

using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using DalroTo.MMC.AutoConnect.Data.Tools;

namespace DalroTo.MMC.AutoConnect.Data.Retriever
{
    /// <summary>
    /// Data source that reads and writes configuration through WMI on ServerName, using instances
    /// of classes in the ROOT\DalroTo namespace and StdRegProv in ROOT\default.
    /// </summary>
    public class WmiDataSource : IDataSource
    {
        /// <summary>
        /// Cache entry that pairs a fetched instance with the time it was stored.
        /// </summary>
        private struct WmiConnection
        {
            public ManagementObject Connection;
            public DateTime CreationTime;
        }

        /// <summary>
        /// Guards connections_ so that two concurrent first accesses cannot both add the Default
        /// entry, which would make Dictionary.Add throw.
        /// </summary>
        private object monitor_ = new object();
        private IDictionary<ClassType, WmiConnection> connections_;
        public string GpoGuid { get; set; }
        /// <summary>
        /// Write-only from outside; an empty value becomes "localhost" on the first query.
        /// </summary>
        public string ServerName { private get; set; }
        public string DatabaseLocation { get; set; }

        // GLOBALE DATA...................................................
        public virtual LocationType LocationType { get { return LocationType.WMI; } }
        public virtual bool IsDownwardCompatible { get; set; }
        /// <summary>
        /// accessType is not consulted. The test writes the cached Default instance back with Put,
        /// so any values set earlier without a commit are persisted by this check as well. A
        /// missing instance, a denied write or any other failure yields false.
        /// </summary>
        public virtual bool IsWritable(AccessType accessType)
        {
            try
            {
                Log.Trace($"Checking if WMI is writable for server {ServerName}...");
                var path = GetFirstWmiClassInstance(ClassType.Default).Put();
                Log.Trace($"Put instance returned with following result: {path?.Path}, {path?.ClassName}, {path?.IsClass}, {path?.IsInstance}, {path?.IsSingleton}, {path?.NamespacePath}, {path?.RelativePath}, {path?.Server}");

                return true;
            }
            catch (UnauthorizedAccessException e)
            {
                Log.Err(e, $"Cannot write to WMI datasource. ServerName: {ServerName}. Insufficient rights:");
            }
            catch(Exception e)
            {
                Log.Err(e, $"Cannot write to WMI datasource (ServerName: {ServerName}):");
            }

            return false;
        }

        private WmiDataSource()
        {
            connections_ = new Dictionary<ClassType, WmiConnection>();
        }

        public WmiDataSource(string serverName)
            : this()
        {
            ServerName = serverName;
        }

        // PRIVATE...................................................
        private ManagementObject GetFirstWmiClassInstance(ClassType classType)
        {
            lock (monitor_)
            {
                if (connections_.ContainsKey(classType))
                {
                    var conn = connections_[classType];
                    Log.Debug($"Returning cached connection for: {classType}, {ServerName}");

                    return conn.Connection;
                }
                else
                {
                    Log.Debug($"Creating new connection for: {classType}, {ServerName}...");
                    // Takes the first query result; this is null when the query failed or found
                    // nothing. For Default a null result is cached too and stays until Invalidate
                    // removes it.
                    var newConn = GetMultipleWmiClassInstances(classType, null)?.FirstOrDefault();

                    // always store the default connection
                    // the others will be requested more time so this could improve performance
                    if (classType == ClassType.Default)
                        connections_.Add(classType, new WmiConnection { Connection = newConn, CreationTime = DateTime.Now });

                    return newConn;
                }
            }
        }

        private IEnumerable<ManagementObject> GetMultipleWmiClassInstances(ClassType classType, string query, string customNameSpace = null)
        {
            // Setting the property here also makes GetWmiClass use this name instead of "." from
            // then on.
            if (string.IsNullOrEmpty(ServerName))
                ServerName = "localhost";

            // Mapped classes use their own namespace; customNameSpace applies only when the class
            // has no mapping, as with Custom.
            var nameSpace = ClassToNamespace(classType) ?? customNameSpace;

            // For Default on server "srv", this selects all instances of the mapped class in
            // \\srv\ROOT plus the mapped namespace; for Custom the caller's query text replaces
            // it.
            var q = $"SELECT * FROM {ClassToString(classType)}";
            if (classType == ClassType.Custom)
                q = query;

            try
            {
                var searcher = new ManagementObjectSearcher(new ManagementScope($@"\\{ServerName}\ROOT\{nameSpace}"), new ObjectQuery(q));
                // ToList runs the enumeration here, so WMI errors raised while fetching results
                // are caught below instead of surfacing later in the caller.
                return searcher.Get().Cast<ManagementObject>().ToList();
            }
            catch (ManagementException ex)
            {
                // Only ManagementException is turned into a null return; other exceptions reach
                // the caller.
                Log.Fatal($"Could not contact WMI provider {classType}, namespace: {nameSpace}, query: {query} due to: {ex}");
            }

            return null;
        }

        /// <summary>
        /// Maps each class type to its WMI class name; unmapped types such as Custom give null.
        /// </summary>
        private string ClassToString(ClassType classType)
        {
            switch (classType)
            {
                case ClassType.Default:
                    return "TPAutoConnect";
                case ClassType.DataSource:
                    return "TPACDataSource";
                case ClassType.HighAvailability3Groups:
                    return "HA3Groups";
                case ClassType.DalroToServiceActiveConnections:
                    return "TPPrintSvc_ActiveStatusConnections";
                case ClassType.DalroToPrinterInformation:
                    return "GetPrintersInfo";
                case ClassType.DalroToServerGlobalExtension:
                    return "TPSrvGlobalEx";
                case ClassType.WindowsRegistry:
                    return "StdRegProv";
            }

            return null;
        }

        /// <summary>
        /// Registry access lives in ROOT\default and every other mapped type shares one namespace.
        /// Unmapped types give null, so callers can fall back to a custom namespace.
        /// </summary>
        private string ClassToNamespace(ClassType classType)
        {
            switch (classType)
            {
                case ClassType.Default:
                case ClassType.DataSource:
                case ClassType.HighAvailability3Groups:
                case ClassType.DalroToServiceActiveConnections:
                case ClassType.DalroToPrinterInformation:
                case ClassType.DalroToServerGlobalExtension:
                    return "DalroTo";
                case ClassType.WindowsRegistry:
                    return "default";
            }

            return null;
        }

        private ManagementClass GetWmiClass(ClassType classType)
        {
            // Uses "." for the local machine (no or an empty name) when no server has been queried yet.
            return new ManagementClass(new ManagementPath($@"\\{(string.IsNullOrEmpty(ServerName) ? "." : ServerName)}\ROOT\{ClassToNamespace(classType)}:{ClassToString(classType)}"));
        }

        public virtual string RetrieveDatabaseStructure()
        {
            // The value is expected as a gzip byte array; when the property is missing or is not a
            // byte array, the result is an empty string.
            return Compressed.FromCompressed(GetValue("DatabaseStructure", ClassType.DataSource), Compressed.DecompressType.GZip).ToString();
        }

        public virtual void WriteDatabaseStructure(string structure)
        {
            // Stored as gzip of the text's UTF-16 bytes and committed immediately.
            if (!string.IsNullOrEmpty(structure))
            {
                SetValue("DatabaseStructure", Compressed.FromUncompressed(structure).AsBytes(), true, ClassType.DataSource);
                Log.Debug("Persisting DatabaseStructure: {0}", structure);
            }
            else
            {
                Log.Err($"Could not persist data structure because it's empty or null. {(structure == null ? "<null>" : "<empty>")}");
            }
        }

        // READ/WRITE..................................................
        public object GetValue(string property, ClassType classType = ClassType.Default)
        {
            var instance = GetFirstWmiClassInstance(classType);

            if (instance == null)
                return null;

            // Property names must match exactly, including case. Null means there is no instance
            // or no such property, and a property that holds null looks the same.
            return instance.Properties.Cast<PropertyData>().FirstOrDefault(x => x.Name == property)?.Value;
        }

        // Returns default value for given type or null for reference types
        private object GetDefaultValue(Type t)
        {
            // For example, int gives 0 and bool gives false; a reference type or a null type gives
            // null.
            return t?.IsValueType == true ? Activator.CreateInstance(t) : null;
        }

        public bool IsControlledViaGroupPolicy(string property, ClassType classType = ClassType.Default)
        {
            var instance = GetFirstWmiClassInstance(classType);

            // Group policy control is marked by a companion property named isgp_ plus the property
            // name, so Timeout is checked through isgp_Timeout. Convert.ToBoolean treats a null
            // value as false.
            var gpProperty = $"isgp_{property}";
            if (instance != null && instance.Properties.Cast<PropertyData>().Any(p => p.Name == gpProperty) && Convert.ToBoolean(instance[gpProperty]))
                return true;

            return false;
        }

        // write value to mgmtobject property and persist it in wmi service
        public bool SetValue(string property, object value, bool bCommit = true, ClassType classType = ClassType.Default)
        {
            var success = true;
            var instance = GetFirstWmiClassInstance(classType);
            try
            {
                // WMI converts value to the property's type; a value it cannot convert raises
                // FormatException.
                instance[property] = value;
            }
            catch (FormatException e)
            {
                Log.Err($"could not SetValue prop '{property}' => '{value}'");
                Log.Err(e);

                // Resets the property to the default of its current value's type, for example 0
                // for an int, and reports false. When bCommit is set, Put below still writes that
                // reset value.
                instance[property] = GetDefaultValue(instance[property]?.GetType());
                success = false;
            }
            
            // Put writes every pending property change of the instance, not only this one.
            if (bCommit)
                instance.Put();
            
            return success;
        }

        public ManagementObject CreateInstance(ClassType classType)
        {
            // Creates a new instance of the mapped class that is not stored until the caller calls
            // Put on it.
            return GetWmiClass(classType)?.CreateInstance();
        }

        public IEnumerable<Dictionary<string, T>> QueryInstances<T>(ClassType classType, string nameSpace, string query, params string[] propertyNames)
        {
            // A failed query gives an empty sequence. The Select runs lazily, so each dictionary
            // is built only when it is enumerated. The (T) cast unboxes and throws
            // InvalidCastException if a selected value has a different type. Requested names that
            // an object lacks are simply absent from its dictionary.
            return (QueryInstances(classType, nameSpace, query) ?? Enumerable.Empty<ManagementObject>()).Select(o =>
            {
                if (o == null)
                    return null;

                return o.Properties.Cast<PropertyData>().Where(x => propertyNames.Contains(x.Name)).ToDictionary(x => x.Name, x => (T)x.Value);
            });
        }

        public IEnumerable<ManagementObject> QueryInstances(ClassType classType, string nameSpace, string query)
        {
            // nameSpace takes effect only for class types without a mapped namespace.
            return GetMultipleWmiClassInstances(classType, query, nameSpace);
        }

        public IDictionary<string, object> InvokeMethod(ClassType classType, string name, IDictionary<string, object> parameters, bool bInstanceMethod = true, TimeSpan? wmiCallTimeOut = null)
        {
            // Instance methods run on the cached first instance; static methods run on the class
            // object itself.
            var instance = bInstanceMethod ? GetFirstWmiClassInstance(classType) : GetWmiClass(classType);
            var methodParameters = instance.GetMethodParameters(name);
            foreach (var kvp in parameters)
                methodParameters[kvp.Key] = kvp.Value;

            var options = new InvokeMethodOptions();
            // Without a given timeout the call may wait up to TimeSpan.MaxValue.
            options.Timeout = (TimeSpan)(wmiCallTimeOut == null ? TimeSpan.MaxValue : wmiCallTimeOut);

            var obj = instance.InvokeMethod(name, methodParameters, options);
            // Returns the output object's properties by name, or null when the call returns no
            // object.
            return obj?.Properties.Cast<PropertyData>().ToDictionary(e => e.Name, e => e.Value);
        }

        // commit properties to wmi object
        public bool Commit(ClassType classType = ClassType.Default)
        {
            var success = false;

            // Only the Default class can be committed; any other type throws
            // NotImplementedException rather than returning false.
            switch (classType)
            {
                case ClassType.Default:
                    var instance = GetFirstWmiClassInstance(classType);
                    try
                    {
                        // A null instance yields false without calling Put.
                        success = instance?.Put() != null;
                    }
                    catch (Exception e)
                    {
                        Log.Err(e, $"Unable to commit data via WMI. {nameof(classType)}: {classType}");
                        success = false;
                    }
                    break;
                default:
                    throw new NotImplementedException($"{nameof(Commit)} for parameter {nameof(classType)} == {classType}");
            }

            return success;
        }

        public void Invalidate(ClassType classType = ClassType.Default)
        {
            lock (monitor_)
            {
                // Removing an absent key does nothing; after a removal, the next access queries
                // WMI again.
                connections_.Remove(classType);
            }
        }
    }
}
#pragma warning restore IDE1006 // Benennungsstile
