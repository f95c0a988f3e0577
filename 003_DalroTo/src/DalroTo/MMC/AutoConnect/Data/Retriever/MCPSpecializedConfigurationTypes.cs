/*
 * Enums used by IDataSource: the access kind IsWritable tests, the data class that calls target,
 * and where data is located.
 */
using System;
using System.ServiceModel.Channels;

namespace DalroTo.MMC.AutoConnect.Data.Retriever
{
	public enum AccessType
	{
		Settings = 0,
		Tables = 1
	}

	public enum ClassType
	{
		Default				= 0,
		DataSource			= 1,
		HighAvailability3Groups		= 2,
		DalroToServiceActiveConnections	= 3,
		DalroToPrinterInformation		= 4,
		DalroToServerGlobalExtension	= 5,
		Custom				= 6,
		WindowsRegistry			= 7
	}

	/// <summary>
	/// Power-of-two bits combine, e.g. Network | NotWriteable = 68.
	/// </summary>
	[Flags]
	public enum LocationType
	{
		NotConfigured		= 1,
		Local				= 2,
		Network				= 4,
		GPO					= 8,
		WMI					= 16,
		NotAccessible		= 32,
		NotWriteable		= 64
	}
}
