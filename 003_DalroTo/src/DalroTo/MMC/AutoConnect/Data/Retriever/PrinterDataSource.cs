using System;
using System.Linq;
using DalroTo.MMC.AutoConnect.Data.Models;

namespace DalroTo.MMC.AutoConnect.Data.Retriever
{
	/// <summary>
	/// The printers of a server, from its printer information class (GetPrintersInfo).
	/// </summary>
	public class PrinterDataSource
	{
		private readonly WmiDataSource dataSource_;

		public PrinterDataSource(string serverName)
		{
			dataSource_ = new WmiDataSource(serverName);
		}

		/// <summary>
		/// Null when the server can't be read or has no printer of that name.
		/// </summary>
		public Printer GetPrinter(string name)
		{
			var info = dataSource_.QueryInstances(ClassType.DalroToPrinterInformation, null, null)?
				.FirstOrDefault(p => string.Equals((string)p["Name"], name, StringComparison.OrdinalIgnoreCase));
			if (info == null)
				return null;
			return new Printer
			{
				Name = (string)info["Name"],
				Comment = (string)info["Comment"],
				Location = (string)info["Location"],
				Driver = (string)info["DriverName"],
				Color = Convert.ToBoolean(info["Color"]),
				Duplex = Convert.ToBoolean(info["Duplex"])
			};
		}
	}

	public static class ServerNameExtractor
	{
		/// <summary>
		/// The server of a target string such as \\server\printer; null when it names none.
		/// </summary>
		public static string FromTargetString(string target)
		{
			if (target == null || !target.StartsWith(@"\\"))
				return null;
			var end = target.IndexOf('\\', 2);
			return end < 0 ? target.Substring(2) : target.Substring(2, end - 2);
		}
	}
}
