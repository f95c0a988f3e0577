/*
 * Registers an MMC namespace extension that adds one child node for a computer, and only if the
 * VelvaVel service can be found on it. The constructor sets up logging and the UI culture before
 * it loads the icon, so the icon resource is read under the configured culture. When MMC
 * initializes the extension, OnInitialize first calls ReadServer to get the target computer from
 * the console's shared machine-name data. It then calls CheckService. If that check fails, no node
 * is added and the extension shows nothing under its parent.
 */
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using System;
using System.Management;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text;
using System.Windows.Forms;
using DalroTo.Common;

namespace DalroTo.VelmeBex.VelvaVelMMC
{
    /// <summary>
    /// The extension attaches under nodes of either of these two node types.
    /// </summary>
    [ExtendsNodeType("{FEC6fB23-6685-11D7-908A-0003476A1D2A}")]
    [ExtendsNodeType("{C9296E3E-F649-4d14-A1FA-E22A34D5865C}")]
    [SnapInSettings("{DE058B0F-9AA5-403B-9B64-7A7DA3B89402}",
    DisplayName = "DalroTo LPD",
    Vendor = "DalroTo GmbH")]
    [SnapInAbout("VelvaVelMMC.dll"
    , ApplicationBaseRelative = true // resolve relative to the application base
        , IconId = 111
        , LargeFolderBitmapId = 108
        , SmallFolderBitmapId = 109
        , SmallFolderSelectedBitmapId = 109
        , FolderBitmapsColorMask = 0xff00ff)]
    public class CVelvaVelMMC : NamespaceExtension
    {
        [DllImport("comctl32.dll")]
        public static extern void InitCommonControls();

        public CVelvaVelMMC()
        {
            DalroTo.Common.CDbgLog.GetInstance().Initialize();
            DalroTo.Common.CDbgLog.GetInstance().Log("VelvaVelMMC.cpp", 55, LogLevel.debug, "VelvaVelMMC initialize");

            TPLocal.SetCurrentUICulture(false);

            System.ComponentModel.ComponentResourceManager Res = new System.ComponentModel.ComponentResourceManager(typeof(Localization));

            // The same resource icon goes into both the large and the small image list.
            LargeImages.Add((System.Drawing.Icon)Res.GetObject("VelvaVelIcon"));
            SmallImages.Add((System.Drawing.Icon)Res.GetObject("VelvaVelIcon"));
        }

        protected override void OnInitialize()
        {
            string server = ReadServer();

            if (CheckService(server))
            {
                PrimaryNode.Children.Add(new CVelvaVelNode(server));
            }
        }

        string ReadServer()
        {
            // The machine-name data format has to be added to SharedData before GetItem can hand
            // back its bytes, so it is requested right before it is read.
            this.PrimaryNode.SharedData.Add(new SharedDataItem("MMC_SNAPIN_MACHINE_NAME"));
            SharedDataItem itemServer = (SharedDataItem)this.PrimaryNode.SharedData.GetItem("MMC_SNAPIN_MACHINE_NAME");
            byte[] strData = (itemServer != null) ? itemServer.GetData() : null;
            // The bytes are decoded as UTF-16 and cut at the first NUL character, if there is one,
            // so "SRV01\0\0" becomes "SRV01".
            string str = (strData != null) ? System.Text.Encoding.Unicode.GetString(strData) : string.Empty;
            string strServer = str;
            int idx = str.IndexOf("\0");

            if (idx >= 0)
                strServer = str.Substring(0, idx);

            // An empty name (the local computer) and "localhost" are not supported by the service
            // lookup, so both become the computer's name.
            if (string.IsNullOrEmpty(strServer) || 0 == string.Compare(strServer, "localhost", true))
                strServer = System.Windows.Forms.SystemInformation.ComputerName;

            return strServer;
        }

        /// <summary>
        /// Returns false both when the lookup finds no service and when it throws, logging each
        /// case; any exception type counts as not installed.
        /// </summary>
        static bool CheckService(string server)
        {
            // check VelvaVel service
            try
            {
                if (service_control.find_service(server, "VelvaVel", false) == null)
                {
                    CDbgLog.GetInstance().Log("VelvaVelMMC.cpp", 122, LogLevel.error, "VelvaVel service not found");
                    return false;
                }
            }
            catch (Exception e)
            {
                CDbgLog.GetInstance().Log("VelvaVelMMC.cpp", 118, LogLevel.error, "VelvaVel service not installed" + e.Message);
                return false;
            }

            return true;
        }
    }
}
