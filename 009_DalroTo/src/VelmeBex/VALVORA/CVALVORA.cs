/*
 * An MMC namespace extension that attaches to computer nodes and adds a child node for the managed
 * machine when that machine has the gateway service. The constructor sets up logging, the UI
 * culture and the snap-in icons. OnInitialize then reads the target machine name from the parent
 * node's shared data and checks that machine's services before adding the node.
 */
using System;

using System.Drawing;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.ManagementConsole;
using System.Diagnostics;
using System.Text;
using System.Security.Principal;
using Microsoft.ManagementConsole.Advanced;
using DalroTo.Common;
using DalroTo.Common.Localization;

namespace DalroTo.VelmeBex.VALVORA
{
	#region Class CVALVORA

	[SnapInSettings("{FFEEDD03-390E-4911-924D-3866CF161DFF}", DisplayName = "Virtual Channel Gateway", Vendor = "DalroTo GmbH")]

	[SnapInAbout("VALVORA.dll", IconId = 111, LargeFolderBitmapId = 108, SmallFolderBitmapId = 109, SmallFolderSelectedBitmapId = 109, FolderBitmapsColorMask = 0xFF00FF, ApplicationBaseRelative = true)]

	// Extend the well known system node types
	[ExtendsNodeType("{C9296E3E-F649-4d14-A1FA-E22A34D5865C}")] // extend the local system node type
	[ExtendsNodeType("{FEC6fB23-6685-11D7-908A-0003476A1D2A}")] // extend the unknown computer node type
	public class CVALVORA : NamespaceExtension
	{
		public CVALVORA()
		{
			CDbgLog.GetInstance().Initialize();
			CDbgLog.GetInstance().Log("VALVORA.cpp", 63, LogLevel.Trace, "VALVORA initialize");
			// Initialize Language
			TPLocal.SetCurrentUICulture(false);
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Localization));

			// initialize images of treeview
			// "extend" small and large MMC icons as well for snap-in nodes
			base.LargeImages.Add((Icon)resources.GetObject("TPVC2"));
			base.SmallImages.Add((Icon)resources.GetObject("TPVC2"));
		}

		/// <summary>
		/// No node is added when the service is missing or the service list cannot be read.
		/// </summary>
		protected override void OnInitialize()
		{
			String server = ReadServer();
			if ( CheckService(server )) base.PrimaryNode.Children.Add( new CTPVCNode(server) );
		}

		/// <summary>
		/// The machine name arrives as UTF-16 bytes and may carry trailing NUL characters, so it is
		/// cut at the first NUL; 'SRV1' followed by zeros becomes 'SRV1'.
		/// </summary>
		private String ReadServer()
		{
			// Registers the item and then reads it back; a missing item or missing data yields an
			// empty name.
			base.PrimaryNode.SharedData.Add(new SharedDataItem("MMC_SNAPIN_MACHINE_NAME"));
			SharedDataItem name = base.PrimaryNode.SharedData.GetItem("MMC_SNAPIN_MACHINE_NAME");
			byte[] nameContent = name != null ? name.GetData() : null;

			String serverName = nameContent != null ?
				System.Text.Encoding.Unicode.GetString(nameContent) : String.Empty;

			String retServer = serverName;
			int pos = serverName.IndexOf("\0");
			if ( pos >= 0 )
				retServer = serverName.Substring(0, pos);

			// An empty name or "localhost" is swapped for the real computer name so the node shows
			// a concrete machine.
			if (String.IsNullOrEmpty(retServer) || String.Compare(retServer, "localhost", true) == 0)
			{
				retServer = SystemInformation.ComputerName;
			}

			return retServer;
		}

		/// <summary>
		/// Service names are compared case-insensitively. If the machine cannot be reached or
		/// access is refused, GetServices throws, and that is logged and treated as a missing
		/// service.
		/// </summary>
		private bool CheckService(String server)
		{
			try
			{
				ServiceController[] cs = ServiceController.GetServices( server );
				for (int i = 0; i < cs.Length; i++)
				{
					if ( String.Compare(cs[i].ServiceName, "TPVCGateway", true) == 0)
						return true;
				}
			}
			catch ( Exception exce )
			{
				CDbgLog.GetInstance().Log("VALVORA.cpp", 130, LogLevel.Error, "TPVCGateway service not installed" + exce.Message);
				return false;
			}
			CDbgLog.GetInstance().Log("VALVORA.cpp", 133, LogLevel.Error, "TPVCGateway service not found");
			return false;
		}

		[DllImport("comctl32.dll", EntryPoint = "InitCommonControls")]
		public static extern void InitCommonControls();
	}

	#endregion Class CVALVORA
}
