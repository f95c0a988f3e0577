/*
 * Keeps the database structure in files. A gzip-compressed copy goes to the configured location
 * with ".2" appended. When downward compatibility is on, a plain copy is also written through a
 * native library at the location itself. GetInstance hands out one shared instance. Every read or
 * write first sorts the location into LocationType flags (not configured, not writable, missing,
 * group-policy share, network or local), and whether tables are writable depends on those flags.
 * Reading prefers the compressed file and falls back to the native library, while the settings
 * members do nothing here.
 */
using Native = DalroTo.MMC.AutoConnect.Data.Retriever.Native;

using System;
using System.Linq;
using System.Text;

using System.IO;
using DalroTo.MMC.AutoConnect.Data.Tools;
using System.Management;

namespace DalroTo.MMC.AutoConnect.Data.Retriever
{
    public class XmlDataSource : IDataSource
    {
        private string databaseLocation;

        static private object monitor_ = new object();
        /// <summary>
        /// Runs once before the type's first use; a failure to query the native library is only
        /// logged, so type initialization does not fail.
        /// </summary>
        static XmlDataSource()
        {
            // trace registered library versions 
            try
            {
                Log.Info($"--- Version of (local) TPSvc.dll: {Native.TPSvc.ReadFileVersion(null)}, version of (global) TPSvc.dll: {Native.TPSvc.ReadFileVersion(Native.TPSvc.GlobalLibraryPath)}, InterfaceVersion of used library: {Native.TPSvc.TPADLLGetVersion()} ---");
            }
            catch (Exception e)
            {
                Log.Err(e, "Could not print/read file version of (local/global) TPSvc.dll or it's InterfaceVersion.");
            }
        }

        static private XmlDataSource instance_ = null;
        /// <summary>
        /// Creates the single shared instance lazily under the lock; every later call gets the same
        /// object.
        /// </summary>
        static public IDataSource GetInstance()
        {
            lock (monitor_)
            {
                if (instance_ == null)
                    instance_ = new XmlDataSource();
            }

            return instance_;
        }

        private static void AssertLibraryVersion()
        {
            // Any interface version other than the one fixed here raises
            // InvalidLibraryVersionException, which callers turn into DllNotFoundException.
            if (Native.TPSvc.TPADLLGetVersion() != 38)
                throw new InvalidLibraryVersionException("TPSvc.dll interface version wrong");
        }

        public string ServerName { private get; set; }

        /// <summary>
        /// if DatabaseLocation is changed it also updates LocationType to determine database location properties
        /// as defined in LocationType enum
        /// </summary>
        public string DatabaseLocation { get { return databaseLocation; }
            // Setting the location sorts it into flags at once and stores it with environment
            // variables expanded, so %ProgramData%\db.xml becomes a full path.
            set
            {
                databaseLocation = value;
                DetermineDatabaseLocationType();
            }
        }

        public virtual LocationType LocationType { get; private set; }
        public bool IsDownwardCompatible { get; set; }

        public bool IsWritable(AccessType accessType)
        {
            // Tables are writable only when a fresh check sets none of NotWriteable, NotConfigured
            // and NotAccessible. Settings are never writable here, and any other access type
            // throws.
            if (accessType == AccessType.Tables)
            {
                DetermineDatabaseLocationType();

                return !HasFlagExtention.HasFlag(this.LocationType, LocationType.NotWriteable)
                    && !HasFlagExtention.HasFlag(this.LocationType, LocationType.NotConfigured) && !HasFlagExtention.HasFlag(this.LocationType, LocationType.NotAccessible);
            }

            if (accessType == AccessType.Settings)
                return false;

            throw new InvalidOperationException($"{nameof(accessType)} == {accessType} is unhandeled!");
        }

        private static string LoadFromMetaFormatFile(string path)
        {
            try
            {
                // A missing file, an empty file, or any read or decompression error gives null;
                // errors are logged as warnings.
                if (!File.Exists($"{path}"))
                {
                    return null;
                }

                using (var fs = File.OpenRead($"{path}"))
                using (var ms = new MemoryStream())
                {
                    var read = 0;
                    var buffer = new byte[8196];
                    while ((read = fs.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        ms.Write(buffer, 0, read);
                    }

                    // The content is decompressed as gzip and read back as UTF-16 text.
                    return ms.Length > 0
                        ? Compressed.FromCompressed(ms.GetBuffer())?.ToString()
                        : null;
                }
            }
            catch (Exception e)
            {
                 Log.Warn($"Could not load metaformat file: {path}: {e}");
            }

            return null;
        }

        public string RetrieveDatabaseStructure()
        {
            int datalen = 0;
            try
            {
                DetermineDatabaseLocationType();

                // The order is the compressed .2 file first, then the location itself read as
                // compressed data, then the native library. A plain, uncompressed file at the
                // location fails gzip decoding, is only logged, and so falls through to the
                // library.
                var maybeCompressed = LoadFromMetaFormatFile($"{DatabaseLocation}.2");
                if (string.IsNullOrEmpty(maybeCompressed))
                {
                    maybeCompressed = LoadFromMetaFormatFile($"{DatabaseLocation}");
                }

                if (string.IsNullOrEmpty(maybeCompressed)) // little compat with crappy tpac.dll
                {
                    AssertLibraryVersion();
                    
                    // The first call passes no buffer and only reports the needed length in
                    // datalen; the second call fills a StringBuilder of that capacity. A length of
                    // 0 skips the second call and yields an empty string.
                    var result = Retriever.Native.TPSvc.TPADLLReadDatabase(null, ref datalen, DatabaseLocation);
                    Log.Info($"First call to TPADLLReadDatabase returned {result}");

                    var db = new StringBuilder(datalen);
                    
                    if (datalen > 0)
                    {
                        result = Retriever.Native.TPSvc.TPADLLReadDatabase(db, ref datalen, DatabaseLocation);
                        Log.Info($"Second call to TPADLLReadDatabase returned {result}");
                    }
                    
                    maybeCompressed = db.ToString();
                }

                return maybeCompressed;
               
            }
            catch (InvalidLibraryVersionException ex)
            {
                Log.Err(ex, "Interface version is wrong");
                // A wrong interface version is reported as DllNotFoundException, just like a
                // missing library, and both propagate; any other error is logged and gives an
                // empty string.
                throw new DllNotFoundException("InterfaceVersion", ex);
            }
            catch (DllNotFoundException ex)
            {
                Log.Err(ex, "Unable to load TPSvc.dll!");
                throw;
            }
            catch (Exception ex)
            {
                Log.Err(ex, "Executing TPSvc functions/retrieving database structure via TPAC.");
            }

            return string.Empty;
        }

        /// <summary>
        /// This source holds no settings: Commit always succeeds, reads give null and writes report
        /// failure.
        /// </summary>
        public bool Commit(ClassType classType = ClassType.Default)
        {
            return true;
        }

        public object GetValue(string property, ClassType classType = ClassType.Default)
        {
            return null;
        }

        public bool SetValue(string property, object value, bool commit, ClassType classType = ClassType.Default)
        {
            return false;
        }

        public void WriteDatabaseStructure(string structure)
        {
            try
            {
                DetermineDatabaseLocationType();

                Log.Trace($"DetermineDatabaseLocationType: {this.LocationType}");
                
                // The version is checked even when no native write follows, so a missing or
                // mismatched library stops the whole write before the .2 file is written.
                try { AssertLibraryVersion(); } catch (InvalidLibraryVersionException ex)
                {
                    Log.Err(ex, "Interface version is wrong");
                    throw new DllNotFoundException("InterfaceVersion", ex);
                }

                Log.Trace($"IsDownwardCompatible: {IsDownwardCompatible}");
                
                // Seeds a placeholder document through the library when the location flags call
                // for it, then sorts the location again so the flags match the new file. A
                // non-zero return code becomes DatabaseFileException.
                if (IsDownwardCompatible && this.LocationType.HasFlag(LocationType.NotConfigured, LocationType.NotAccessible ))
                {
                    Log.Trace($"Creating database since no existing found: {DatabaseLocation}");
                    var r = Retriever.Native.TPSvc.TPADLLWriteDatabase(new StringBuilder("<Empty/>"), DatabaseLocation);

                    if (r != 0)
                        throw new DatabaseFileException(r);

                    DetermineDatabaseLocationType();
                }
                
                // File.Create replaces any existing .2 file with the gzip of the structure's
                // UTF-16 bytes.
                using (var fs = File.Create($"{DatabaseLocation}.2"))
                {
                    Log.Trace($"Creating database file: {$"{DatabaseLocation}.2"} with content: {structure}");
                    var bytes = Compressed.FromUncompressed(structure).AsBytes();
                    fs.Write(bytes, 0, bytes.Length);
                }

                if (!IsDownwardCompatible)
                    return;

                Log.Trace($"Creating database file: {DatabaseLocation} for downward compatibility");
                // Passes the uncompressed structure to the library's write for the location
                // itself; a non-zero return code becomes DatabaseFileException.
                var result = Retriever.Native.TPSvc.TPADLLWriteDatabase(new StringBuilder(structure), DatabaseLocation);

                if (result != 0)
                    throw new DatabaseFileException(result);
            }
            catch (Exception ex)
            {
                // Every failure is logged and rethrown unchanged.
                Log.Err(ex, "Writing database");
                throw;
            }
        }

        public void Invalidate(ClassType classType = ClassType.Default)
        {
            // does nothing
        }
        
        private void DetermineDatabaseLocationType()
        {
            // An empty location gives NotConfigured alone and returns at once, leaving the stored
            // value as it is.
            if (String.IsNullOrEmpty(this.DatabaseLocation))
            {
                this.LocationType = LocationType.NotConfigured;
                return;
            }
                
            // Assigned to the field, not the property, so the setter does not call back into this
            // method.
            databaseLocation = Environment.ExpandEnvironmentVariables(DatabaseLocation);

            // Reset so that flags from an earlier check do not carry over.
            this.LocationType = 0;
            
            try
            {
                // File.OpenWrite opens or creates the file, so when the folder allows writing,
                // this probe leaves an empty file and the existence check below passes.
                using (File.OpenWrite(DatabaseLocation)){}
            }
            catch (Exception e)
            {
                this.LocationType |= LocationType.NotWriteable;
                Log.Warn($"Database file at {DatabaseLocation} is not writable: {e}");
            }

            if (!File.Exists(DatabaseLocation))
            {
                this.LocationType |= LocationType.NotAccessible;
                Log.Warn($"Database file at {DatabaseLocation} does not exist");
            }

            // Lower-casing makes the match case-insensitive, so \\dom\SYSVOL\pol\db.xml is flagged
            // as GPO.
            if (DatabaseLocation.ToLower().Contains($@"\sysvol\"))
            {
                this.LocationType |= LocationType.GPO;
                Log.Warn($"Database file at {DatabaseLocation} is GPO related");
            }

            try
            {
                // A UNC path such as \\srv\share\db.xml has host srv and counts as Network. A
                // drive path such as C:\db.xml parses with an empty host and counts as Local. A
                // relative path makes the Uri constructor throw and is treated as Local below.
                if (!String.IsNullOrEmpty(new Uri(DatabaseLocation).Host))
                    this.LocationType |= LocationType.Network;
                else
                    this.LocationType |= LocationType.Local;
            }
			catch (Exception e)
            {
                this.LocationType |= LocationType.Local;

                Log.Info($"Database file at {DatabaseLocation} is not on a network location: {e}");
            }
        }
    }

    /// <summary>
    /// Signals an unexpected native interface version; the data source converts it to
    /// DllNotFoundException before it leaves.
    /// </summary>
    public class InvalidLibraryVersionException : Exception
    {
        public InvalidLibraryVersionException(string m) : base(m) { }
    }
}
