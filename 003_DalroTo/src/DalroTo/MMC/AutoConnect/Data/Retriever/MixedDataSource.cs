/*
 * Combines two sources behind one IDataSource. Settings members such as GetValue, SetValue, Commit
 * and Invalidate go to a WMI source on the server. Database members such as the location,
 * structure, compatibility flag and location type go to an XML file source. Both sources hold the
 * server name, so the ServerName setter updates both to keep them on the same machine.
 */
namespace DalroTo.MMC.AutoConnect.Data.Retriever
{
	/// <summary>
	/// Settings over WMI on the server, tables from the database file at the given path.
	/// </summary>
	public class MixedDataSource : IDataSource
	{
		private readonly WmiDataSource settings_;
		private readonly XmlDataSource tables_ = new XmlDataSource();

		public MixedDataSource(string serverName, string databaseLocation)
		{
			// The WMI source gets the server name at construction, while the file source receives
			// it and the path through properties.
			settings_ = new WmiDataSource(serverName);
			tables_.ServerName = serverName;
			tables_.DatabaseLocation = databaseLocation;
		}

		public string ServerName { set { settings_.ServerName = value; tables_.ServerName = value; } }
		public string DatabaseLocation { get { return tables_.DatabaseLocation; } set { tables_.DatabaseLocation = value; } }
		public LocationType LocationType { get { return tables_.LocationType; } }
		public bool IsDownwardCompatible { get { return tables_.IsDownwardCompatible; } set { tables_.IsDownwardCompatible = value; } }
		public string RetrieveDatabaseStructure() { return tables_.RetrieveDatabaseStructure(); }
		public void WriteDatabaseStructure(string structure) { tables_.WriteDatabaseStructure(structure); }
		public bool Commit(ClassType classType = ClassType.Default) { return settings_.Commit(classType); }
		public object GetValue(string property, ClassType classType = ClassType.Default) { return settings_.GetValue(property, classType); }
		public bool SetValue(string property, object value, bool commit, ClassType classType = ClassType.Default) { return settings_.SetValue(property, value, commit, classType); }
		public void Invalidate(ClassType classType = ClassType.Default) { settings_.Invalidate(classType); }
		/// <summary>
		/// Only AccessType.Tables is answered by the file source, and every other access type by
		/// the WMI source.
		/// </summary>
		public bool IsWritable(AccessType accessType) { return accessType == AccessType.Tables ? tables_.IsWritable(accessType) : settings_.IsWritable(accessType); }
	}
}
