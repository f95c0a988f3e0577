/*
 * Wraps a chosen IDataSource so callers read and write the whole target structure as a RootEntity,
 * converting through XML text in both directions. The constructor picks a WMI or XML source, swaps
 * in a MixedDataSource when the configuration file is not local, and then sets its compatibility
 * flag. The Value property round-trips through the two static serialize helpers.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using DalroTo.MMC.AutoConnect.Data.Models;
using DalroTo.MMC.AutoConnect.Data.Retriever;
using DalroTo.MMC.AutoConnect.Data.Tools;

namespace DalroTo.MMC.AutoConnect.Data
{
    public class AutoConnectDataModel
    {
        private IDataSource _dataSource;
        private string _serverName;

        public IDataSource DataSource => this._dataSource;
		public string ServerName => this._serverName;

		public AutoConnectDataModel(string serverName, bool bUseWmiDataSource = true, bool bIsDownwardCompatible = true)
        {
            this.InitializeDataSource(serverName, bUseWmiDataSource, bIsDownwardCompatible);
        }

        // reads db content, deserializes it and returns the result
        public RootEntity Value
        {
            get
            {
                // A null source text makes Deserialize return null, so callers of this getter must
                // handle a null RootEntity.
                return (_dataSource != null) ? Deserialize<RootEntity>(_dataSource.RetrieveDatabaseStructure()) : null;
            }

            set
            {
                // Serialization uses the runtime type of value, so a null value throws here before
                // anything is written.
                string targets = SerializeDeep(value);
                Log.Trace($"Merged target list: {targets}");
                _dataSource?.WriteDatabaseStructure(targets);
            }
        }

        /* Initializes the data source to use when processing target list and load-balancing information */
        protected void InitializeDataSource(string serverName, bool bUseWmiDataSource, bool bIsDownwardCompatible = true)
        {
            Log.Trace($"Type={this.GetType().Name}");
            _dataSource = bUseWmiDataSource
                ? (IDataSource)new WmiDataSource(serverName)
                : new XmlDataSource();

            _serverName = serverName;

            // The locality check queries the source picked just above, so the WMI or XML choice
            // decides where the configuration path is looked up.
            if (!AutoConnectSettingsTools.IsConfigurationFileOnLocalMachine(_dataSource))
            {
                Log.Warn("Detected the usage of a network location for the configuration file. Bypassing WMI data source for XML data.");
                this._dataSource = new MixedDataSource(serverName, AutoConnectSettingsTools.GetAutoConnectConfigurationFilePath(_dataSource));
            }

            // This is set last so it lands on whichever source survived the swap above.
            this._dataSource.IsDownwardCompatible = bIsDownwardCompatible;
        }

        // returns serialized copy of the passed object
        public static string SerializeDeep<T>(T obj)
        {
            MemoryStream memoryStream = new MemoryStream();
            XmlSerializer xmlSerializer = new XmlSerializer(obj.GetType());
            xmlSerializer.Serialize(memoryStream, obj);
            memoryStream.Flush();
            // Rewinding is needed; without it the reader starts at the end of the stream and
            // returns an empty string.
            memoryStream.Position = 0;
            return new StreamReader(memoryStream).ReadToEnd();
        }

        // returns a deserialized string by the given type
        public static T Deserialize<T>(string source)
        {
            if (source == null)
                return default(T);
            var stream = new MemoryStream(Encoding.UTF8.GetBytes(source));
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            return (T)xmlSerializer.Deserialize(stream);
        }
    }
}
