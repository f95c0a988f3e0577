using System;
using System.Management;
using DalroTo.VelmeBex.Printing;

namespace DalroTo.VelmeBex.WMI
{
	/// <summary>The licence of V-Layer on a server, asked of its TPLicense class (root\dalroto).</summary>
	public class SnapInActivation
	{
		readonly string server;

		public SnapInActivation(string server) { this.server = server; }

		/// <summary>True only when the server answers that the licence is granted.</summary>
		public bool IsActivatable()
		{
			try
			{
				var license = Wmi.Class(server, Wmi.DalroTo, "TPLicense");
				var input = license.GetMethodParameters("CheckLicense");
				input["Feature"] = "V-Layer";
				var output = license.InvokeMethod("CheckLicense", input, null);
				return Convert.ToUInt32(output["ReturnValue"]) == 0 && output["Granted"] as bool? == true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
