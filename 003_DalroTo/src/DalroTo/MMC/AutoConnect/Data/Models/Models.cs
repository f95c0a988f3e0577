using System.Collections.Generic;

namespace DalroTo.MMC.AutoConnect.Data.Models
{
	/// <summary>
	/// The stored database: the target groups.
	/// </summary>
	public class RootEntity
	{
		public List<TargetGroup> TargetList { get; set; } = new List<TargetGroup>();
	}

	/// <summary>
	/// A named group of printer targets.
	/// </summary>
	public class TargetGroup
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public List<Target> Targets { get; set; }
	}

	/// <summary>
	/// A printer connection (TargetString, such as \\server\printer) under the name the session
	/// sees, with the printer's details.
	/// </summary>
	public class Target
	{
		public string Id { get; set; }
		public string SessionPrinterName { get; set; }
		public string TargetString { get; set; }
		public string PrinterComment { get; set; }
		public string PrinterLocation { get; set; }
		public string PrinterModel { get; set; }
		public int Color { get; set; }
		public int Duplex { get; set; }
	}

	/// <summary>
	/// A printer of a server as WMI describes it.
	/// </summary>
	public class Printer
	{
		public string Name { get; set; }
		public string Comment { get; set; }
		public string Location { get; set; }
		public string Driver { get; set; }
		public bool Color { get; set; }
		public bool Duplex { get; set; }
	}
}
