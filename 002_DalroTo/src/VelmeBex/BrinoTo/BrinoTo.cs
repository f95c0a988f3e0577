using System;
using System.Resources;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Text;
using System.Management;
using Microsoft.Win32;
using Microsoft.ManagementConsole;
using DalroTo.Common;

namespace Dalroto.VelmeBex.BrinoTo
{
	/// <summary>
	/// Lets InstallUtil run this installer. OnAfterInstall adds the extra registry values under the
	/// snap-in's key.
	/// </summary>
	[System.ComponentModel.RunInstaller(true)]
	public class InstallUtilSupport : Microsoft.ManagementConsole.SnapInInstaller
	{
		protected override void OnAfterInstall(System.Collections.IDictionary savedState)
		{
			// The key is built from the SnapInSettings GUID of the BrinoTo type. Renaming
			// that type makes GetType return null, so installation fails.
			Guid guid = ((SnapInSettingsAttribute)Assembly.GetExecutingAssembly().GetType("Dalroto.VelmeBex.BrinoTo.BrinoTo").GetCustomAttributes(typeof(SnapInSettingsAttribute), false)[0]).Guid;
			string guidAsString = guid.ToString();

			// Localization
			DalroTo.Common.Localization.TPLocal.SetCurrentUICulture(false);
			// Localization must be ready before the localized description is read below.
			if (!DalroTo.Common.Localization.LocalizedResources.Initialize(
				"DalroTo.VelmeBex.BrinoTo.BrinoTo"))
				throw new Exception("Localization failed!");

			// Write Version
			string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			// Registry.SetValue creates the key if it is missing. The values are written under
			// HKEY_LOCAL_MACHINE.
			Registry.SetValue(
				"HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\MMC\\SnapIns\\FX:{" + guidAsString + "}", 
				"Version",
				version,
				RegistryValueKind.String);

			// Write Primary SnapIn Information
			Registry.SetValue(
				"HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\MMC\\SnapIns\\FX:{" + guidAsString + "}", 
				"SuppressActionsPane",
				"1",
				RegistryValueKind.String);

			Registry.SetValue(
				"HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\MMC\\SnapIns\\FX:{" + guidAsString + "}", 
				"Description",
				DalroTo.Common.Localization.LocalizedResources.GetString("MMCModulDescription"),
				RegistryValueKind.String);
		}
	}

	/// <summary>
	/// Extends two existing console node types and adds its node beneath them instead of standing
	/// alone.
	/// </summary>
	[
	Microsoft.ManagementConsole.Advanced.ExtendsNodeType("{FEC6fB23-6685-11D7-908A-0003476A1D2A}")
	]
	[SnapInSettings("{5B5D04AE-0F62-436d-B28F-3403DBCCECFC}",
		DisplayName="Connection Service",
		Vendor="DalroTo GmbH")]
	[SnapInAbout("BrinoTo.dll",
		ApplicationBaseRelative = true,
		IconId = 103,
		LargeFolderBitmapId = 105, SmallFolderBitmapId = 104, SmallFolderSelectedBitmapId = 104,
		FolderBitmapsColorMask = 0xFC02FC)]
	[Microsoft.ManagementConsole.Advanced.ExtendsNodeType("{C9296E3E-F649-4d14-A1FA-E22A34D5865C}")]
	public class BrinoTo : Microsoft.ManagementConsole.Advanced.NamespaceExtension
	{
		public BrinoTo()
		{
			// Localization
			DalroTo.Common.Localization.TPLocal.SetCurrentUICulture(false);
			if (!DalroTo.Common.Localization.LocalizedResources.Initialize(
				"DalroTo.VelmeBex.BrinoTo.BrinoTo"))
				throw new Exception("Localization failed!");
		}

		protected override void OnInitialize()
		{
			// The log must be initialized before any other call logs.
			CDbgLog.GetInstance().Initialize();
			CDbgLog.GetInstance().Log("W:\\ws\\BrinoTo_20230223_154536_CET\\BrinoTo\\BrinoTo.cpp", 61, LogLevel.Info, "BrinoTo initialize", new object[0]);

			ResourceManager rm = new ResourceManager("Dalroto.VelmeBex.BrinoTo.BrinoTo",
				System.Reflection.Assembly.GetExecutingAssembly());

			// The same icon serves as both the large and small image, at index 0.
			this.LargeImages.Add((Icon)rm.GetObject("Connection_SnapIn"));
			this.SmallImages.Add((Icon)rm.GetObject("Connection_SnapIn"));

			// No node is added when a machine name is given and the TPConnect service is not
			// found there.
			string server = ReadServer();
			// if the snapins has to be used on an other machine check the TPConnect service
			if (string.IsNullOrEmpty(server) || CheckService(server))
				this.PrimaryNode.Children.Add(new TPConnectNode(server));
		}

		/// <summary>
		/// Method returns the Server on with the MMC is running.
		/// </summary>
		/// <returns>Server where the MMC is running</returns>
		private string ReadServer()
		{
			// read target machine name from the console
			this.PrimaryNode.SharedData.Add(new SharedDataItem("MMC_SNAPIN_MACHINE_NAME"));
			// The console provides the target machine name as UTF-16 bytes. It may end in a NUL
			// and is empty when no data is present.
			SharedDataItem item = this.PrimaryNode.SharedData.GetItem("MMC_SNAPIN_MACHINE_NAME");
			byte [] data = null;
			if (item != null)
				data = item.GetData();
			string server = (data!=null ? Encoding.Unicode.GetString(data) : string.Empty);
			string strTargetMachine = server;

			// remove possible terminating NULL
			int nPos = server.IndexOf("\0");
			if (nPos >= 0)
				strTargetMachine = server.Substring(0, nPos);
			// Any casing of "localhost" is normalized to lower case.
			if (string.Compare(strTargetMachine, "localhost", true) == 0)
				strTargetMachine = "localhost";

			return strTargetMachine;
		}

		/// <summary>
		/// Method checks if the TPConnect service is installed.
		/// </summary>
		/// <param name="server">Server where the service is running.</param> 
		/// <returns>true if the service is installed - false otherwise</returns>
		private bool CheckService(string server)
		{
			// The service name is compared case-insensitively. An unreachable host or access error
			// counts as not installed.
			try {
				ServiceController[] services = ServiceController.GetServices(server);
				for(int i = 0; i < services.Length; i++)
					if(string.Compare(services[i].ServiceName, "TPConnect", true) == 0)
						return true;
			} catch (System.Exception e) {
				CDbgLog.GetInstance().Log("W:\\ws\\BrinoTo_20230223_154536_CET\\BrinoTo\\BrinoTo.cpp", 146, LogLevel.Error, "TPConnect service not installed" + e.Message, new object[0]);
				return false;
			}

			CDbgLog.GetInstance().Log("W:\\ws\\BrinoTo_20230223_154536_CET\\BrinoTo\\BrinoTo.cpp", 150, LogLevel.Error, "TPConnect service not found", new object[0]);
			return false;
		}
	}
}
