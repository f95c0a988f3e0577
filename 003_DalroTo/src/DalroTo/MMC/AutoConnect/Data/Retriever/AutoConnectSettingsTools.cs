namespace DalroTo.MMC.AutoConnect.Data.Retriever
{
	public static class AutoConnectSettingsTools
	{
		/// <summary>
		/// The configured database file (setting DatabaseLocation), or the data source's own.
		/// </summary>
		public static string GetAutoConnectConfigurationFilePath(IDataSource dataSource)
		{
			return dataSource.GetValue("DatabaseLocation") as string ?? dataSource.DatabaseLocation;
		}

		/// <summary>
		/// False when the database file lies on a network share (a UNC path).
		/// </summary>
		public static bool IsConfigurationFileOnLocalMachine(IDataSource dataSource)
		{
			var path = GetAutoConnectConfigurationFilePath(dataSource);
			return string.IsNullOrEmpty(path) || !path.StartsWith(@"\\");
		}
	}

	public static class HasFlagExtention
	{
		/// <summary>
		/// True when the value holds any of the given flags.
		/// </summary>
		public static bool HasFlag(this LocationType value, params LocationType[] any)
		{
			foreach (var flag in any)
			{
				if ((value & flag) == flag)
					return true;
			}
			return false;
		}
	}

	public class DatabaseFileException : System.Exception
	{
		public int ErrorCode { get; private set; }

		public DatabaseFileException(int errorCode)
			: base("The database file could not be written (error " + errorCode + ").")
		{
			ErrorCode = errorCode;
		}
	}
}
