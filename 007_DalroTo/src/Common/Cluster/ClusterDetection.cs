using System;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DalroTo.Common.Localization;
using DalroTo.VelmeBex.Printing;
using Microsoft.ManagementConsole.Advanced;
using Console = Microsoft.ManagementConsole.Advanced.Console;

namespace DalroTo.Common.Cluster
{
	public class ClusterDetectionResult
	{
		public bool WasHostFound { get; set; }
		public bool IsSpoolerResource { get; set; }
		public string NetworkName { get; set; }
	}

	/// <summary>Whether a server answers, and whether its spooler is a resource of a failover cluster (root\MSCluster).</summary>
	public class ClusterDetectionProcessor
	{
		public ClusterDetectionResult ProcessClusterDetection(string server, Console console)
		{
			var result = new ClusterDetectionResult { NetworkName = server };
			try
			{
				Wmi.Class(server, Wmi.Cimv2, "Win32_Printer").Scope.Connect();
				result.WasHostFound = true;
				var spooler = Wmi.Instances(server, @"root\MSCluster", "MSCluster_Resource").FirstOrDefault(r => (string)r["Type"] == "Print Spooler");
				result.IsSpoolerResource = spooler != null;
				if (spooler != null)
					result.NetworkName = (string)spooler["NetworkName"];
			}
			catch (Exception e) when (e is ManagementException || e is COMException)
			{
				// root\MSCluster is missing on a server that is no cluster node.
			}
			return result;
		}

		/// <summary>True when the server can be used; otherwise the console shows why.</summary>
		public bool ProcessDetectionResults(ClusterDetectionResult result, string server, Console console, object settings)
		{
			if (result != null && result.WasHostFound)
				return true;
			console.ShowDialog(new MessageBoxParameters
			{
				Caption = LocalizedResources.GetString("MSG_CAPTION"),
				Text = string.Format(LocalizedResources.GetString("MSG_NOSPOOLERCONFIG"), server),
				Buttons = MessageBoxButtons.OK,
				Icon = MessageBoxIcon.Error
			});
			return false;
		}
	}
}
