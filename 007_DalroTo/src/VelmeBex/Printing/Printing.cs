/*
 * Reads and changes the print queues of a local or remote server through WMI. The static Wmi
 * helper builds scopes, finds instances by name and calls methods. PrinterWMI and PrinterListWMI
 * read Win32_Printer instances and pair each with a TPVLayer instance of the same name.
 * TPOGPrinterWMI applies renames and share changes to a pair of printers and reads each one back
 * with Refresh. Failures are caught as ManagementException or COMException and kept in LastError
 * instead of thrown, apart from ApplyVirtualCopyTargets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;

namespace DalroTo.VelmeBex.Printing
{
	/// <summary>The error of the last call that failed: the system's code and text.</summary>
	public class PrinterError
	{
		public int OsErrorCode { get; set; }
		public string OsErrorText { get; set; }

		internal static PrinterError From(Exception e)
		{
			// The code comes from ManagementException.ErrorCode or COMException.ErrorCode; any
			// other exception, or a zero code, is stored as 1 so a failure never shows the success
			// code 0.
			var code = e is ManagementException ? (int)((ManagementException)e).ErrorCode : e is COMException ? ((COMException)e).ErrorCode : 0;
			return new PrinterError { OsErrorCode = code != 0 ? code : 1, OsErrorText = e.Message };
		}
	}

	/// <summary>A print queue of a server; a V-Layer printer sends its jobs on to its native printer (VLDestinationPrinter).</summary>
	public abstract class Printer
	{
		public string Name { get; set; }
		public string Server { get; protected set; }
		public bool IsVLPrinter { get; protected set; }
		public string VLDestinationPrinter { get; protected set; }
		public string Driver { get; protected set; }
		public string ShareName { get; protected set; }
		public bool IsShared { get; protected set; }
		public string Comment { get; protected set; }
		public string Location { get; protected set; }
		public string[] VirtualCopyTargets { get; set; }
		/// <summary>
		/// A fresh PrinterError has code 0 and no text, which stands for no error; ResetLastError
		/// restores that.
		/// </summary>
		public PrinterError LastError { get; protected set; } = new PrinterError();

		public void ResetLastError() { LastError = new PrinterError(); }

		/// <summary>Reads the printer again by its name; false (with LastError) when that fails.</summary>
		public abstract bool Refresh();
	}

	/// <summary>The printers of a server and the names that V-Layer printers copy their jobs to.</summary>
	public abstract class PrinterList
	{
		public IList<Printer> Printers { get; } = new List<Printer>();
		public ICollection<string> VirtualCopyPrinters { get; } = new List<string>();
		public PrinterError LastError { get; protected set; } = new PrinterError();

		public abstract bool Load();
	}

	/// <summary>A V-Layer printer and its native printer: names and shares, each applied at once and read back.</summary>
	public abstract class TPOGPrinter
	{
		public PrinterError LastError { get; protected set; }
		public abstract string NativeName { get; set; }
		public abstract string NativeShareName { get; set; }
		public abstract bool NativeNetworkSharing { get; set; }
		public abstract string VirtualName { get; set; }
		public abstract string VirtualShareName { get; set; }
		public abstract bool VirtualNetworkSharing { get; set; }
	}

	/// <summary>The WMI of a server: Win32_Printer and Win32_PrinterDriver in root\CIMV2, the V-Layer state in root\dalroto (TPVLayer).</summary>
	internal static class Wmi
	{
		internal const string Cimv2 = @"root\CIMV2", DalroTo = @"root\dalroto";

		internal static ManagementClass Class(string server, string ns, string className)
		{
			// A null or empty server becomes ".", the local machine; server "PS1" with root\CIMV2
			// gives the scope \\PS1\root\CIMV2.
			return new ManagementClass(new ManagementScope(@"\\" + (string.IsNullOrEmpty(server) ? "." : server) + @"\" + ns), new ManagementPath(className), null);
		}

		internal static IEnumerable<ManagementObject> Instances(string server, string ns, string className)
		{
			return Class(server, ns, className).GetInstances().Cast<ManagementObject>();
		}

		internal static ManagementObject Find(string server, string ns, string className, string name)
		{
			// Enumerates every instance and compares Name ignoring case; returns null when none
			// matches.
			return Instances(server, ns, className).FirstOrDefault(o => string.Equals((string)o["Name"], name, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Calls a method with its arguments as name/value pairs; a non-zero ReturnValue becomes the error.</summary>
		internal static ManagementBaseObject Call(ManagementObject target, string method, out PrinterError error, params object[] arguments)
		{
			var input = target.GetMethodParameters(method);
			// Arguments alternate name and value, so their count must be even: ("NewPrinterName",
			// "Q2") sets input["NewPrinterName"] to "Q2".
			for (int i = 0; i < arguments.Length; i += 2)
				input[(string)arguments[i]] = arguments[i + 1];
			var output = target.InvokeMethod(method, input, null);
			var code = Convert.ToInt32(output["ReturnValue"]);
			// The error is filled from ReturnValue even on success, where code 0 leaves the text
			// null; a failed call does not throw, so callers must test OsErrorCode.
			error = new PrinterError { OsErrorCode = code, OsErrorText = code == 0 ? null : new System.ComponentModel.Win32Exception(code).Message };
			return output;
		}
	}

	public class PrinterWMI : Printer
	{
		public PrinterWMI(string server) { Server = server; }

		internal void Read(ManagementObject printer, ManagementObject vlayer)
		{
			Name = (string)printer["Name"];
			Driver = (string)printer["DriverName"];
			ShareName = (string)printer["ShareName"];
			// A missing or non-bool Shared value reads as false.
			IsShared = printer["Shared"] as bool? == true;
			Comment = (string)printer["Comment"];
			Location = (string)printer["Location"];
			IsVLPrinter = vlayer != null;
			// Without a matching TPVLayer instance the printer is not a V-Layer printer and both
			// V-Layer fields are null.
			VLDestinationPrinter = (string)vlayer?["DestinationPrinter"];
			VirtualCopyTargets = (string[])vlayer?["VirtualCopyTargets"];
		}

		public override bool Refresh()
		{
			try
			{
				var printer = Wmi.Find(Server, Wmi.Cimv2, "Win32_Printer", Name);
				if (printer == null)
				{
					// A printer no longer found under its Name gets a fixed Win32 code whose text
					// comes from Win32Exception.
					LastError = new PrinterError { OsErrorCode = 1801, OsErrorText = new System.ComponentModel.Win32Exception(1801).Message };
					return false;
				}
				Read(printer, Wmi.Find(Server, Wmi.DalroTo, "TPVLayer", Name));
				return true;
			}
			catch (Exception e) when (e is ManagementException || e is COMException)
			{
				LastError = PrinterError.From(e);
				return false;
			}
		}

		/// <summary>Stores VirtualCopyTargets on the server's V-Layer printer.</summary>
		public void ApplyVirtualCopyTargets()
		{
			var vlayer = Wmi.Find(Server, Wmi.DalroTo, "TPVLayer", Name);
			vlayer["VirtualCopyTargets"] = VirtualCopyTargets;
			// Put writes the change to the server; unlike Refresh, WMI errors here are not caught
			// and reach the caller.
			vlayer.Put();
		}
	}

	public class PrinterListWMI : PrinterList
	{
		readonly string server;

		public PrinterListWMI(string server) { this.server = server; }

		public override bool Load()
		{
			try
			{
				// The TPVLayer instances are read once into a list, so each printer is matched in
				// memory against the same set.
				var vlayers = Wmi.Instances(server, Wmi.DalroTo, "TPVLayer").ToList();
				foreach (var instance in Wmi.Instances(server, Wmi.Cimv2, "Win32_Printer"))
				{
					var printer = new PrinterWMI(server);
					// Pairs by name ignoring case; a printer with no TPVLayer instance is read as
					// a plain printer.
					printer.Read(instance, vlayers.FirstOrDefault(v => string.Equals((string)v["Name"], (string)instance["Name"], StringComparison.OrdinalIgnoreCase)));
					Printers.Add(printer);
				}
				// Targets are stored as "P1" or, on a cluster, "\\server\P1".
				foreach (var target in vlayers.SelectMany(v => (string[])v["VirtualCopyTargets"] ?? new string[0]))
					VirtualCopyPrinters.Add(target.Substring(target.LastIndexOf('\\') + 1));
				return true;
			}
			catch (Exception e) when (e is ManagementException || e is COMException)
			{
				LastError = PrinterError.From(e);
				return false;
			}
		}
	}

	public class TPOGPrinterWMI : TPOGPrinter
	{
		readonly Printer virt, native;

		public TPOGPrinterWMI(Printer virt, Printer native, bool isCluster)
		{
			this.virt = virt;
			this.native = native;
		}

		/// <summary>Runs a change on the printer's Win32_Printer and reads the printer back.</summary>
		void Change(Printer printer, Action<ManagementObject> change)
		{
			try
			{
				// A WMI failure inside the change is stored in this object's LastError, not the
				// printer's.
				change(Wmi.Find(printer.Server, Wmi.Cimv2, "Win32_Printer", printer.Name));
			}
			catch (Exception e) when (e is ManagementException || e is COMException)
			{
				LastError = PrinterError.From(e);
			}
			// The printer is read back whether or not the change worked, so the getters show the
			// server's state; a failed read sets the printer's LastError, not this one.
			printer.Refresh();
		}

		void Rename(Printer printer, string name)
		{
			// Renaming to the current name makes no WMI call and no read-back.
			if (name == printer.Name)
				return;
			Change(printer, p =>
			{
				PrinterError error;
				Wmi.Call(p, "RenamePrinter", out error, "NewPrinterName", name);
				// Name changes only on success, so the following Refresh finds the printer under
				// its new name; on failure it rereads the old one.
				if (error.OsErrorCode == 0)
					printer.Name = name;
				else
					LastError = error;
			});
		}

		void Share(Printer printer, bool? shared, string shareName)
		{
			Change(printer, p =>
			{
				// A null shared or shareName leaves that property as it is; each setter passes
				// exactly one of them.
				if (shared.HasValue)
					p["Shared"] = shared.Value;
				if (shareName != null)
					p["ShareName"] = shareName;
				p.Put();
			});
		}

		public override string NativeName { get { return native.Name; } set { Rename(native, value); } }
		/// <summary>
		/// A printer without a share name reads as an empty string.
		/// </summary>
		public override string NativeShareName { get { return native.ShareName ?? string.Empty; } set { Share(native, null, value); } }
		public override bool NativeNetworkSharing { get { return native.IsShared; } set { Share(native, value, null); } }
		public override string VirtualName { get { return virt.Name; } set { Rename(virt, value); } }
		public override string VirtualShareName { get { return virt.ShareName ?? string.Empty; } set { Share(virt, null, value); } }
		public override bool VirtualNetworkSharing { get { return virt.IsShared; } set { Share(virt, value, null); } }
	}

	/// <summary>Which printer drivers a server holds for the processor architecture of this system.</summary>
	public class PrintDriverInfo
	{
		const string TPOGDriver = "TP Output Gateway";
		readonly string server;
		/// <summary>
		/// Null until the first successful read; a failed read leaves it null, so the next call
		/// queries again.
		/// </summary>
		string[][] drivers;

		public PrintDriverInfo(string server) { this.server = server; }

		/// <summary>Win32_PrinterDriver names read "driver,version,environment"; the server's list is read once.</summary>
		public bool IsDriverAvailForCurrentArch(string driver)
		{
			var environment = Environment.Is64BitOperatingSystem ? "Windows x64" : "Windows NT x86";
			try
			{
				// A Name such as "X,3,Windows x64" splits into three parts: driver, version and
				// environment.
				drivers = drivers ?? Wmi.Instances(server, Wmi.Cimv2, "Win32_PrinterDriver").Select(d => ((string)d["Name"]).Split(',')).ToArray();
			}
			catch (Exception e) when (e is ManagementException || e is COMException)
			{
				return false;
			}
			// Only names of exactly three parts count; the driver matches ignoring case, and the
			// environment must match exactly.
			return drivers.Any(n => n.Length == 3 && string.Equals(n[0], driver, StringComparison.OrdinalIgnoreCase) && n[2] == environment);
		}

		public bool TPOGAvailForCurrentArch() { return IsDriverAvailForCurrentArch(TPOGDriver); }
	}
}
