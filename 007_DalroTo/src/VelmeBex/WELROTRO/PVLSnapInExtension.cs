/*
 * Adds V-Layer view nodes under the node types it extends in MMC. The constructor requests a
 * shared data item whose content ReadServer decodes into the target machine name. OnInitialize
 * checks activation for that host and then takes one of two paths. If the fixed other snap-in key
 * has a Version value, it adds a single child node directly. Otherwise it opens an IPC channel,
 * publishes a TPSnapInExtNET object and registers itself through a remoting object in the same
 * process. Nodes added through AddMachineImpl carry a numeric handle in Tag, and RemoveMachine
 * uses that handle to match them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Text;

using DalroTo.Common.Localization;
using DalroTo.VelmeBex.WELROTRO.Gui;
using DalroTo.VelmeBex.WELROTRO.Properties;

using DalroTo.VelmeBex.INC;
using DalroTo.VelmeBex.WMI;

using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using Action = Microsoft.ManagementConsole.Action;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels.Tcp;

using Microsoft.Win32;

using DalroTo.Common.Logging;

namespace DalroTo.VelmeBex.WELROTRO
{
	[SnapInSettings("{E94333D9-CAFA-4565-85B8-BE91C25386C4}", DisplayName = "V-Layer", Vendor = "DalroTo GmbH", ConfigurationFile = "WELROTRO.dll.config")]
	[SnapInAbout("WELROTRO.dll", 
		ApplicationBaseRelative = true,
		IconId = 120, 
		LargeFolderBitmapId = 108, 
		SmallFolderBitmapId = 107, 
		SmallFolderSelectedBitmapId = 107,
		FolderBitmapsColorMask = 0x00FC02FC)]
	[SnapInHelpTopic("WELROTRO.chm", ApplicationBaseRelative = true)]
	[SnapInLinkedHelpTopic("WELROTRO.chm", ApplicationBaseRelative = true)]
	[ExtendsNodeType("{FEC6fB23-6685-11D7-908A-0003476A1D2A}")]
	[ExtendsNodeType("{C9296E3E-F649-4d14-A1FA-E22A34D5865C}")]
	[ExtendsNodeType("{53F21A59-11E5-4ee3-8ED2-3D4337FC854A}")]
	public class PVLSnapInExtension : NamespaceExtension
	{
		private Logger logger = new Logger("SnapInExt");

		/// <summary>
		/// Has the same signature as AddMachineImpl so it can be passed to Invoke; the out value
		/// comes back through the argument array.
		/// </summary>
		public delegate void AddMachine(string strMachineName, out UInt64 hNode);

		/// <summary>
		/// This is the shared data format requested in the constructor; ReadServer reads its bytes
		/// as the host name.
		/// </summary>
		private const string clipboardKey = "MMC_SNAPIN_MACHINE_NAME";

		/// <summary>
		/// Takes the next handle from the static counter (for example 5 gives 6), stores it in Tag
		/// and adds a node whose name ends with the machine name in parentheses.
		/// </summary>
		public void AddMachineImpl(string strMachineName, out UInt64 hNode)
		{
			UInt64 newTpExtId = (PVLViewNode._tpExtId + 1);
			PVLViewNode._tpExtId = newTpExtId;
			hNode = newTpExtId;
			if (string.IsNullOrEmpty(strMachineName))
			{
				// With no name given, the local computer name is used in upper case.
				strMachineName = SystemInformation.ComputerName.ToUpper();
			}
			PVLViewNode child = new PVLViewNode(strMachineName);
			child.Tag = hNode;
			child.Server = strMachineName;
			// Add SnapInAction
			Action removeAction = new Action(DalroTo.Common.Localization.LocalizedResources.GetString("ACTION_REMOVE"), "");
			// Removal is not done here; RemoveMachine passes the handle to the remoting object
			// instead.
			removeAction.Triggered += new Action.ActionEventHandler(RemoveMachine);
			child.ActionsPaneItems.Insert(0, removeAction);
			child.DisplayName = DalroTo.Common.Localization.LocalizedResources.GetString("MMCModulBasic") + " (" + strMachineName + ")";
			SmallImages.AddStrip(DalroTo.VelmeBex.WELROTRO.Properties.Resources.SmallImages);
			LargeImages.AddStrip(DalroTo.VelmeBex.WELROTRO.Properties.Resources.BigImages);
			PrimaryNode.Children.Add(child);
		}

		public PVLSnapInExtension()
		{
			DbgLog.GetInstance().Initialize();

			logger.Trace("SnapInExt: Loading.");

			// set culture
			TPLocal.SetCurrentUICulture(false);
			if (!DalroTo.Common.Localization.LocalizedResources.Initialize("DalroTo.VelmeBex.WELROTRO.Localization"))
			{
				logger.Error("Snapin: Localization failed!");
			}

			// The format is registered here, before OnInitialize, so ReadServer can fetch its data
			// there.
			PrimaryNode.SharedData.Add(new SharedDataItem(clipboardKey));
		}

		/// <summary>
		/// Override OnInitialize to set up display name, and to load images.
		/// </summary>
		protected override void OnInitialize()
		{
			logger.Trace("SnapInExt: Initializing.");

			PVLViewNode child = null;

			// Pixels of this colour in the image strips are drawn transparent.
			Color MagicColor = Color.FromArgb(255, 255, 0, 210);
			SmallImages.AddStrip(DalroTo.VelmeBex.WELROTRO.Properties.Resources.SmallImages);
			SmallImages.TransparentColor = MagicColor;
			LargeImages.AddStrip(DalroTo.VelmeBex.WELROTRO.Properties.Resources.BigImages);
			LargeImages.TransparentColor = MagicColor;

			string strHost = ReadServer();

			bool active = true;
			try
			{
				// Any exception leaves active as true, so a failed check still shows the snap-in.
				active = new SnapInActivation(strHost).IsActivatable();
			}
			catch
			{
				// ignore
			}
			if (active == true)
			{
				child = new PVLViewNode(strHost);
				logger.Trace("SnapInExt: Received server '{0}'.", child.Server);

				SnapInSettingsAttribute snapInInfo = (SnapInSettingsAttribute)
					(Assembly.GetExecutingAssembly().GetType("DalroTo.VelmeBex.WELROTRO.PVLSnapInExtension")).GetCustomAttributes(typeof(SnapInSettingsAttribute), false)[0];
				string guid = snapInInfo.Guid.ToString();

				// When the other snap-in is not registered, nodes come from the remoting side
				// through AddMachine. Otherwise one node is added here, but only for a named
				// server; a null result from ReadServer ("localhost" or empty data) adds nothing.
				if (ExistTPPrintNodeMMC() == false)
				{
					child.IsCluster = false;
					SnapInSettingsAttribute snapinfo = (SnapInSettingsAttribute)GetType().GetCustomAttributes(typeof(SnapInSettingsAttribute), false)[0];
					EnableRemoting(snapinfo.Guid.ToString());
					ITPMMCRegisterNET remoteObject = ConnectToRemotingObject();

					// register extension:
					Icon icon = DalroTo.VelmeBex.WELROTRO.Properties.Resources.pvl_icon_Node;
					System.IO.MemoryStream stream = new System.IO.MemoryStream();
					// The icon is written to the stream as icon-format bytes; GetBuffer still
					// works after Close on a MemoryStream.
					icon.Save(stream);
					stream.Close();

					remoteObject.RegisterExtension(DalroTo.Common.Localization.LocalizedResources.GetString("MMCModulBasic"), 0, snapinfo.Guid.ToString(), 2, stream.GetBuffer());
				}
				else
				{
					if (string.IsNullOrEmpty(child.Server) == false)
					{
						PrimaryNode.Children.Add(child);
					}
				}
			}
			else
			{
				logger.Warn("Not showing VLayer MMC SnapIn, because no valid license found on server {0}!", strHost);
			}
		}

		private string ReadServer()
		{
			byte[] byteArr = PrimaryNode.SharedData.GetItem(clipboardKey)?.GetData();

			// Decodes the data as UTF-16 and cuts it at the first NUL, so @"\\SRV01" followed by
			// NUL padding becomes @"\\SRV01".
			string strHost = ((byteArr == null) ? string.Empty : Encoding.Unicode.GetString(byteArr));

			int i = strHost.IndexOf("\0");
			if (i >= 0)
			{
				strHost = strHost.Substring(0, i);
			}
			// The comparison ignores case, so "LOCALHOST" also yields null.
			if (string.Compare(strHost, "localhost", true) == 0)
			{
				strHost = null;
			}

			if (!string.IsNullOrEmpty(strHost))
			{
				// Strips leading backslashes but keeps at least one character: @"\\SRV01" becomes
				// "SRV01", and @"\\" becomes @"\".
				while (strHost.StartsWith(@"\") && strHost.Length > 1)
				{
					strHost = strHost.Substring(1);
				}
			}

			return strHost;
		}

		private void EnableRemoting(string strGUID)
		{
			// The channel name defaults to "ipc", so later calls in the same process skip setup.
			if (ChannelServices.GetChannel("ipc") == null)
			{
				IDictionary props = new Hashtable();
				// The port name carries the process id and snap-in GUID, so the companion can find
				// this process, for example "LORLATIA-1234-e94333d9-...".
				props["portName"] = String.Format("{0}-{1}-{2}", "LORLATIA".ToString(),
			   System.Diagnostics.Process.GetCurrentProcess().Id, strGUID);
				props["exclusiveAddressUse"] = false;

				try
				{
					ChannelServices.RegisterChannel(new IpcChannel(props, null, null), false);
				}
				catch (Exception ex)
				{
					throw ex;
				}

				try
				{
					TPSnapInExtNET snapFunc = new TPSnapInExtNET();
					snapFunc.MMCExtension = this;
					// Publishes under the URI "TPSnapInExtNET" on the port above, so callers reach
					// this extension through the static reference.
					RemotingServices.Marshal(snapFunc, "TPSnapInExtNET");
				}
				catch (Exception ex)
				{
					throw ex;
				}
			}
		}

		private ITPMMCRegisterNET ConnectToRemotingObject()
		{
			// This port name has no GUID, so it addresses a different endpoint from the one
			// EnableRemoting registers. Connect only builds a proxy; connection errors show up on
			// the first call.
			string strId = String.Format("{0}-{1}", "LORLATIA".ToString(), System.Diagnostics.Process.GetCurrentProcess().Id);

			ITPMMCRegisterNET remoteObject = null;

			try
			{
				remoteObject = (ITPMMCRegisterNET)RemotingServices.Connect(typeof(ITPMMCRegisterNET), "ipc://" + strId + "/EVTERIARegisterNET");
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return remoteObject;
		}

		public bool ExistTPPrintNodeMMC()
		{
			if (Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:{39C6C983-6A4A-4714-9185-45B7F5D7EC1A}", "Version", null) == null)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		private void RemoveMachine(object sender, ActionEventArgs e)
		{
			PVLViewNode node = (PVLViewNode)sender;

			ITPMMCRegisterNET obj = ConnectToRemotingObject();

			SnapInSettingsAttribute settings = (SnapInSettingsAttribute)GetType().GetCustomAttributes(typeof(SnapInSettingsAttribute), false)[0];

			// The cast works because the remove action exists only on nodes from AddMachineImpl,
			// which store a UInt64 here.
			UInt64 hNode = (UInt64)node.Tag;

			obj.RemoveMachine(settings.Guid.ToString(), hNode);
		}
	}

	class TPSnapInExtNET : MarshalByRefObject, ITPSnapInExtNET
	{
		/// <summary>
		/// The field is static, so every instance, including ones created by remoting, uses the
		/// extension set last.
		/// </summary>
		private static PVLSnapInExtension _mmcExtension;

		public PVLSnapInExtension MMCExtension
		{
			set { _mmcExtension = value; }
		}

		public virtual void RemoveMachine(UInt64 hNode)
		{
			ScopeNode node = null;
			foreach (ScopeNode child in _mmcExtension.PrimaryNode.Children)
			{
				// Tags are compared as strings; an unknown handle leaves the children unchanged.
				if (child.Tag.ToString() == hNode.ToString())
				{
					node = child;
					break;
				}
			}
			if (node != null)
			{
				_mmcExtension.PrimaryNode.Children.Remove(node);
			}
		}

		public virtual void AddMachine(string strMachineName, out UInt64 hNode)
		{
			PVLSnapInExtension.AddMachine method = new PVLSnapInExtension.AddMachine(_mmcExtension.AddMachineImpl);
			UInt64 tmpNode = 0;
			object[] parms = { (object)strMachineName, (object)tmpNode };
			// Invoke runs AddMachineImpl on the snap-in's thread and writes the out value back
			// into parms[1].
			_mmcExtension.Invoke(method, parms);
			hNode = (UInt64)parms[1];
		}

		/// <summary>
		/// A null lease keeps the published object alive for the whole app domain, so remote
		/// proxies do not expire.
		/// </summary>
		public override Object InitializeLifetimeService()
		{
			// indicate an infinite lease 
			return null;
		}
	}
}
