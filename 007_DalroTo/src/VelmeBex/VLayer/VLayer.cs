using System;
using System.Management;
using System.Runtime.InteropServices;
using DalroTo.Common.Localization;
using DalroTo.VelmeBex.Printing;

namespace DalroTo.VelmeBex.VLayer
{
	/// <summary>What went wrong in a V-Layer operation, beside the system's error code.</summary>
	public enum VLayerError
	{
		Ok,
		PortNameAlreadyExists,
		PrinterNameAlreadyExists,
		PrinterSettingsFailed,
		IsCopyPrinterMemberOfAnotherGroup,
		GenericError
	}

	public class VLayerErrorInfo
	{
		public PrinterError LastError { get; protected set; } = new PrinterError();
		public VLayerError LastVLayerError { get; protected set; }
	}

	/// <summary>Starts and stops V-Layer on a server's printers through its TPVLayer class (root\dalroto).</summary>
	public class VLayerWMI : VLayerErrorInfo
	{
		readonly string server;

		public VLayerWMI(string server) { this.server = server; }

		ManagementBaseObject Call(string method, params object[] arguments)
		{
			PrinterError error;
			try
			{
				var output = Wmi.Call(Wmi.Class(server, Wmi.DalroTo, "TPVLayer"), method, out error, arguments);
				LastError = error;
				LastVLayerError = error.OsErrorCode == 0 ? VLayerError.Ok : (VLayerError)Convert.ToInt32(output["VLayerError"]);
				return output;
			}
			catch (Exception e) when (e is ManagementException || e is COMException)
			{
				LastError = PrinterError.From(e);
				LastVLayerError = VLayerError.GenericError;
				return null;
			}
		}

		/// <summary>Puts V-Layer in front of the printer: it keeps its name and gets a native printer with its driver and port, whose name comes back ("" on failure).</summary>
		public string EnableVLayer(Printer printer, bool isCluster)
		{
			var output = Call("Enable", "PrinterName", printer.Name, "IsCluster", isCluster);
			return LastVLayerError == VLayerError.Ok ? (string)output["NativePrinterName"] : string.Empty;
		}

		/// <summary>Gives the printer its native driver back and removes the native printer; transferSettings takes over its comment and location.</summary>
		public bool DisableVLayer(Printer printer, bool transferSettings, bool isCluster)
		{
			Call("Disable", "PrinterName", printer.Name, "TransferSettings", transferSettings, "IsCluster", isCluster);
			return LastVLayerError == VLayerError.Ok;
		}

		public bool SetPrinterSharingStatus(string server, string printerName, bool share)
		{
			try
			{
				var printer = Wmi.Find(server, Wmi.Cimv2, "Win32_Printer", printerName);
				if (printer == null)
					return false;
				printer["Shared"] = share;
				if (share && string.IsNullOrEmpty((string)printer["ShareName"]))
					printer["ShareName"] = printerName.Length > 80 ? printerName.Substring(0, 80) : printerName;
				printer.Put();
				return true;
			}
			catch (Exception e) when (e is ManagementException || e is COMException)
			{
				return false;
			}
		}
	}

	public static class ErrorCodeToText
	{
		/// <summary>The message of an error: {0} the system's text, {1} its code.</summary>
		public static string Convert(VLayerErrorInfo info)
		{
			string key;
			switch (info.LastVLayerError)
			{
				case VLayerError.PortNameAlreadyExists: key = "ERROR_CREATEPORTFAILED"; break;
				case VLayerError.PrinterNameAlreadyExists: key = "ERROR_GENERATEPRINTERNAMEFAILED"; break;
				case VLayerError.PrinterSettingsFailed: key = "ERROR_APPLYPRINTERPROPERTIESFAILED"; break;
				case VLayerError.IsCopyPrinterMemberOfAnotherGroup: key = "WARN_PRINTER_USED_FOR_VC"; break;
				case VLayerError.GenericError: key = "ERROR_GENERICERROR"; break;
				default: key = "ERROR_UNKNOWN"; break;
			}
			return string.Format(LocalizedResources.GetString(key), info.LastError.OsErrorText, info.LastError.OsErrorCode);
		}
	}
}
