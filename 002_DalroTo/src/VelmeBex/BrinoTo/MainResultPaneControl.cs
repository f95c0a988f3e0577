/*
 * Shows an MMC form-view result pane for one server. It has two collapsible panels: a list of
 * clients and a list of settings. When the scope node is a TPConnectNode, Initialize stores it and
 * calls RefreshAll; its server name is then used by every registry, service and WMI call.
 * ViewContent makes sure the connection service is running, then fills both lists from a new
 * WMI-backed content generator through GenerateContent. Panel tasks, context-menu items and F5
 * lead to shared handlers that open the client edit dialog or property sheet, send the
 * configuration, restart the service or refresh. The collapse state of both panels is stored per
 * server under HKEY_CURRENT_USER as a small bit mask.
 */
namespace Dalroto.VelmeBex.BrinoTo
{
	using System;
	using System.Collections.Generic;
	using Microsoft.ManagementConsole;
	using System.ComponentModel;
	using System.Drawing;
	using System.Runtime.CompilerServices;
	using System.Diagnostics;
	using System.Reflection;
	using System.Resources;
	using System.Windows.Forms;
	using DalroTo.Common.Localization;
	using Microsoft.Win32;
	using DalroTo.Common.UIComponents;

	public partial class MainResultPaneControl : UserControl, Microsoft.ManagementConsole.IFormViewControl
	{
		#region control

		#region control globals

		private Panel panel1;
		private Label lDesc;
		private Label lCompName;
		private Label lCaption;
		private TableLayoutPanel tableLayoutPanel;
		private CollapsiblePanel collapsibleClients;
		private ListView lvTPClients;
		private ColumnHeader hdrAddress;
		private ColumnHeader hdrTPUID;
		private ColumnHeader hdrLastConnect;
		private ColumnHeader hdrLastConnectEnd;
		private ColumnHeader hdrConnected;
		private CollapsiblePanel collapsibleSettings;
		private ListView lvSettings;
		private ColumnHeader hdrName;
		private ColumnHeader hdrValue;
		private Panel panel2;

		private Microsoft.ManagementConsole.FormView m_TPPrintFormView;
		/// <summary>
		/// Set in Initialize only when the view's scope node is a TPConnectNode. Most methods call
		/// GetServerName on it, so they depend on Initialize having run first.
		/// </summary>
		private TPConnectNode m_scopeNode;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Mirror the panels' collapse state; set by LoadCollPanelStatus and kept current by the
		/// Collapsed handlers.
		/// </summary>
		private bool m_IsClientsPanelCollapsed;
		private bool m_IsSettingsPanelCollapsed;
		/// <summary>
		/// DWORD value holding a bit mask: bit 1 set means the clients panel is expanded, bit 2 set
		/// means the settings panel is expanded.
		/// </summary>
		const string REGVAL_COLLPANELSTATUS = "CollPanelStatus";
		/// <summary>
		/// Key prefix under HKEY_CURRENT_USER; the server name is appended, so each managed server
		/// keeps its own panel state.
		/// </summary>
		const string REGKEY_BRINOTO = "Software\\DalroTo\\BrinoTo\\";

		/// <summary>
		/// Builds the mask from the panels' current state, e.g. clients collapsed and settings
		/// expanded gives 0 | 2 = 2. CreateSubKey opens or creates the key, and any exception is
		/// swallowed, leaving the stored value as it was.
		/// </summary>
		public void SaveCollPanelStatus()
		{
			int collPanelStatus = 0;

			if (!collapsibleClients.IsCollapsed)
				collPanelStatus = 1;

			if (!collapsibleSettings.IsCollapsed)
				collPanelStatus = collPanelStatus | 2;

			try
			{
				RegistryKey regPath = Registry.CurrentUser.CreateSubKey(REGKEY_BRINOTO + m_scopeNode.GetServerName());
				regPath.SetValue(REGVAL_COLLPANELSTATUS, collPanelStatus, RegistryValueKind.DWord);
			}
			catch (Exception)
			{}

		}

		/// <summary>
		/// Uses three paths: no key yet, key without the value, or a stored mask. Both panels are
		/// expanded in the first two, and in the catch block when reading or converting throws.
		/// </summary>
		public void LoadCollPanelStatus()
		{
			byte[] aByteArray = null;

			try
			{
				RegistryKey collPanelKey = Registry.CurrentUser.OpenSubKey(REGKEY_BRINOTO + m_scopeNode.GetServerName());
				if (collPanelKey == null)
				{
					// Creating the key here means later calls take the second branch until
					// SaveCollPanelStatus writes a value.
					collPanelKey = Registry.CurrentUser.CreateSubKey(REGKEY_BRINOTO + m_scopeNode.GetServerName());

					collapsibleClients.Expand();
					collapsibleSettings.Expand();
					m_IsClientsPanelCollapsed = false;
					m_IsSettingsPanelCollapsed = false;
				}
				else if (collPanelKey.GetValue(REGVAL_COLLPANELSTATUS, null) == null)
				{
					collapsibleClients.Expand();
					collapsibleSettings.Expand();
					m_IsClientsPanelCollapsed = false;
					m_IsSettingsPanelCollapsed = false;
				}
				else
				{
					// Only the first byte of the converted UInt32 is tested, which is the
					// low-order byte on little-endian machines. For example, a stored 2 gives byte
					// 0x02, so clients collapse and settings expand.
					aByteArray = BitConverter.GetBytes(Convert.ToUInt32(collPanelKey.GetValue(REGVAL_COLLPANELSTATUS)));
					if ((aByteArray[0] & 1) != 0)
					{
						collapsibleClients.Expand();
						m_IsClientsPanelCollapsed = false;
					}
					else
					{
						// --> panel in collapsed state --> toggle button 
						collapsibleClients.Collapse();
						m_IsClientsPanelCollapsed = true;

					}
					if ((aByteArray[0] & 2) != 0)
					{
						collapsibleSettings.Expand();
						m_IsSettingsPanelCollapsed = false;
					}
					else
					{
						// --> panel in collapsed state --> toggle button 
						collapsibleSettings.Collapse();
						m_IsSettingsPanelCollapsed = true;

					}
				}
			}
			catch (Exception)
			{
				collapsibleClients.Expand();
				collapsibleSettings.Expand();
				m_IsClientsPanelCollapsed = false;
				m_IsSettingsPanelCollapsed = false;
			}
		}

		/// <summary>
		/// Keeps the flag equal to the panel's real state after the user collapses or expands it.
		/// </summary>
		private void collapsibleClients_Collapsed(DalroTo.Common.UIComponents.CollapsiblePanel sender)
		{
			m_IsClientsPanelCollapsed = collapsibleClients.IsCollapsed;
		}

		private void collapsibleSettings_Collapsed(DalroTo.Common.UIComponents.CollapsiblePanel sender)
		{
			m_IsSettingsPanelCollapsed = collapsibleSettings.IsCollapsed;
		}

		/// <summary>
		/// An expanded panel fills its cell, while a collapsed one docks to the left.
		/// </summary>
		private void collapsiblePanel_CollapseExpand(DalroTo.Common.UIComponents.CollapsiblePanel sender)
        {
            if (!sender.IsCollapsed)
                sender.Dock = DockStyle.Fill;
            else
                sender.Dock = DockStyle.Left;
        }

		/// <summary>
		/// Opens the general-settings property sheet for the selected settings row. If the service
		/// is not running, ViewContent first tries to start it and throws
		/// TargetHostNotAccessibleException when it cannot, which is shown as a message.
		/// </summary>
		private void lvSettings_DoubleClick(System.Object sender, System.EventArgs e)
		{
			m_scopeNode.MainControl = this;

			try
			{
				TPConnectionService tpService = new TPConnectionService(m_scopeNode.GetServerName());
				if (!tpService.IsRunning())
				{
					ViewContent(ContentGenerator);
				}
				if (ContentGenerator == null)
				{
					return;
				}
			}
			catch(TargetHostNotAccessibleException)
			{
				MessageBox.Show(String.Format(LocalizedResources.GetString("MESSAGE_ERROR_NoConnection"), m_scopeNode.GetServerName()), LocalizedResources.GetString("TITLE_ERROR_Error"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}
			// Localization is set up again before strings are read, since paths such as
			// collapsibles_TaskClicked call LocalizedResources.Cleanup.
			TPLocal.SetCurrentUICulture(false);
			if (LocalizedResources.Initialize("DalroTo.VelmeBex.BrinoTo.BrinoTo") == false)
			{
				throw (new Exception("Localization failed!"));
			}

			// With no selection the index stays 0.
			int nSelectedIndex = 0;
			if (lvSettings.SelectedItems.Count > 0)
			{
				nSelectedIndex = lvSettings.SelectedItems[0].Index;
			}
			m_scopeNode.ShowPropertySheet(LocalizedResources.GetString("TITLE_DIALOG_GeneralSettings"), nSelectedIndex);
		}

		/// <summary>
		/// DrawDefault is left false here; in Details view the cells are painted through
		/// lvTPClients_DrawSubItem.
		/// </summary>
		private void lvTPClients_DrawItem(System.Object sender, DrawListViewItemEventArgs e)
		{
		}
        
		private void lvTPClients_DrawColumnHeader(System.Object sender, DrawListViewColumnHeaderEventArgs e)
		{
			// lvTPClients has OwnerDraw set, so headers and subitems are handed back to default
			// system drawing.
			e.DrawDefault = true;
		}

		private void lvTPClients_DrawSubItem(System.Object sender, DrawListViewSubItemEventArgs e)
		{
			e.DrawDefault = true;
		}

		/// <summary>
		/// Task ids come from the AddTask calls in the constructor: 0 edits (settings panel opens
		/// the property sheet, clients panel the client dialog), 1 sends the configuration, 2
		/// restarts the service, 3 refreshes. task.Tag must hold a boxed int for the cast.
		/// </summary>
		private void collapsibles_TaskClicked(DalroTo.Common.UIComponents.CollapsiblePanel sender, DalroTo.Common.UIComponents.CollapsiblePanel.Task task)
		{
			TPLocal.SetCurrentUICulture(false);
			if (LocalizedResources.Initialize("DalroTo.VelmeBex.BrinoTo.BrinoTo") == false)
			{
				throw (new Exception("Localization failed!"));
			}

			switch ((int)task.Tag)
			{
				case 0:
					if (sender == collapsibleSettings)
					{
						lvSettings_DoubleClick(sender, null);
					}
					else if (sender == collapsibleClients)
					{
						lvTPClients_DoubleClick(sender, null);
					}
					break;
				case 1:
					// SelectComputers returns null when nothing is picked, and SendConfigurationTo
					// then returns false without messages.
					SendConfigurationTo(SelectComputers());
					break;
				case 2:
					RestartTPConnectService();
					break;
				case 3:
					try
					{
						ViewContent(ContentGenerator);
						Enabled = true;
					}
					catch (TargetHostNotAccessibleException)
					{
						MessageBox.Show(String.Format(LocalizedResources.GetString("MESSAGE_ERROR_NoConnection"), m_scopeNode.GetServerName()), LocalizedResources.GetString("TITLE_ERROR_Error"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
					}
					break;

			}
			
			// Localization is released after every task, so each entry point that reads strings
			// initializes it again.
			LocalizedResources.Cleanup();
		}

		/// <summary>
		/// Returns false if either the restart or the following refresh fails. Only the restart
		/// failure is reported to the user here. The finally block restores the cursor and
		/// re-enables the control even when the refresh throws.
		/// </summary>
		private bool RestartTPConnectService()
		{
			bool result = true;

			//cursor setzen & panel disablen
				
			Enabled = false;
			Cursor old = Cursor;
			Cursor = Cursors.WaitCursor;
			TPConnectionService ctlService = new TPConnectionService(m_scopeNode.GetServerName());

			//service restarten
			if (ctlService.Restart()== false)
			{
				MessageBox.Show(this, LocalizedResources.GetString("MESSAGE_ERROR_SrvNoRestart") + " " + ctlService.GetLastErrorMessage(), LocalizedResources.GetString("TITLE_ERROR_Error"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
				result = false;
			}
			//panel content refreshen
			try
			{
				// The lists are refreshed even after a failed restart, so they show the service's
				// current state.
				ViewContent(ContentGenerator);
			}
			catch (TargetHostNotAccessibleException)
			{
				result = false;
			}
			finally
			{
				// Cursor zurücksetzen & Panel enablen
				Enabled = true;
				Cursor = old;
			}

			return result;
		}

		/// <summary>
		/// The id passed to the dialog is parsed from the second column (the TPUID column). It
		/// stays 0 when nothing is selected or the text is not a number. The lists are refreshed
		/// before the dialog opens, and the delegate lets the dialog obtain new content generators
		/// itself.
		/// </summary>
		private void lvTPClients_DoubleClick(System.Object sender, System.EventArgs e)
		{
			int nAuthId = 0;
			if (lvTPClients.Items.Count > 0 && lvTPClients.SelectedIndices.Count > 0)
			{
				int.TryParse(lvTPClients.SelectedItems[0].SubItems[1].Text, out nAuthId);
			}

			try
			{
				TPConnectionService tpService = new TPConnectionService(m_scopeNode.GetServerName());

				ViewContent(ContentGenerator);

				EditClientListDialog editDialog = new EditClientListDialog(this, new CreateNewContentGeneratorDelegate(CreateNewContentGenerator), m_scopeNode.GetServerName(), nAuthId);
				if (editDialog.ShowDialog() == DialogResult.OK)
				{
					try
					{
						Enabled = true;
					}
					catch (TargetHostNotAccessibleException)
					{
						MessageBox.Show(String.Format(LocalizedResources.GetString("MESSAGE_ERROR_NoConnection"), m_scopeNode.GetServerName()), LocalizedResources.GetString("TITLE_ERROR_Error"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
					}
				}
			}
			catch (TargetHostNotAccessibleException)
			{
				MessageBox.Show(String.Format(LocalizedResources.GetString("MESSAGE_ERROR_NoConnection"), m_scopeNode.GetServerName()), LocalizedResources.GetString("TITLE_ERROR_Error"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}

		/// <summary>
		/// The AD computer picker is parented to the process main window. Returns the picked names,
		/// or null when the picker returns nothing.
		/// </summary>
		private IEnumerable<string> SelectComputers()
		{
			DalroTo.Common.UIComponents.ObjectPicker.ComputerPicker cpPicker = new DalroTo.Common.UIComponents.ObjectPicker.ComputerPicker(false);

			IntPtr temp = Process.GetCurrentProcess().MainWindowHandle;
			DalroTo.Common.UIComponents.ObjectPicker.ObjectPicker.ADItem[] adItem = cpPicker.ShowComputerPickerAD(temp);
			if (adItem != null && adItem.Length > 0)
			{
				IList<string> selectedComputers = new List<string>();
				for (int i = 0; i < adItem.Length; i++)
				{
					selectedComputers.Add(adItem[i].Name);
				}

				return selectedComputers;
			}
			return null;
		}

		/// <summary>
		/// Setup data and instances are read once from the current server's WMIMethods. The cast
		/// assumes the generator's DataSource is that WMIMethods object. For each target,
		/// constructing ChangeServerData is the whole per-target step. Each unreachable host gets
		/// its own message and clears the result; the success message appears only when every
		/// target succeeded.
		/// </summary>
		private bool SendConfigurationTo(IEnumerable<string> targets)
		{
			if (targets == null)
				return false;


			bool sucecss = true;
			WMIMethods settingData = (WMIMethods)ContentGenerator.DataSource;
			foreach (string target in targets)
			{
				try
				{
					ChangeServerData csd = new ChangeServerData(target, settingData.GetSetupData(), settingData.GetInstances());
				}
				catch (TargetHostNotAccessibleException)
				{
					sucecss = false;
					MessageBox.Show(String.Format(LocalizedResources.GetString("MESSAGE_ERROR_NoConnection"), target), LocalizedResources.GetString("TITLE_ERROR_Error"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}
			}
			if (sucecss)
			{
				MessageBox.Show(String.Format(LocalizedResources.GetString("MESSAGE_INFO_SuccessfullySent")), LocalizedResources.GetString("TITLE_INFO_Info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			return sucecss;
		}

		#endregion
		#region additional control functions

		/// <summary>
		/// Lookup table for the fixed settings rows. ContentType.Clients has no entry, so the
		/// Get*For helpers below return null data for it and must not be called with it.
		/// </summary>
		private static ListViewMapElement[] s_listViewMapping = 
		{
			// ContentType, ListViewItem.Name, ListViewItem caption, ListViewGroup.Header, image index
			new ListViewMapElement(ContentType.TCPPortClient, "TCPPortClient", "LABEL_LV_ClientPort", "LABEL_LV_GRP_TCPPORTS", 0),
			new ListViewMapElement(ContentType.TCPPortServer, "TCPPortServer", "LABEL_LV_ServerPort", "LABEL_LV_GRP_TCPPORTS", 0),
            new ListViewMapElement(ContentType.AuthPrnSrvEnabled, "AuthPrnSrvEnabled", "LABEL_LV_SrvAuthEnabled", "LABEL_LV_GRP_AUTHPRNSRV", 0),
			new ListViewMapElement(ContentType.AuthPrnSrvList, "AuthPrnSrvList", "LABEL_LV_EnabledFor", "LABEL_LV_GRP_AUTHPRNSRV", 0)
							   };

		/// <summary>
		/// Every read builds a new WMIContentGenerator around a new WMIMethods for the scope node's
		/// server, so two reads never share an instance.
		/// </summary>
		public IContentGenerator ContentGenerator
		{
			get
			{
				return new WMIContentGenerator(new WMIMethods(m_scopeNode.GetServerName()));
			}
		}

		/// <summary>
		/// Entries of type None become separator lines.
		/// </summary>
		private static ContextMenuMapElement[] s_contextMenuGeneral = {
			new ContextMenuMapElement(ContextMenuType.ConfigureConn, "STRING_ConfigConnections"),
			new ContextMenuMapElement(ContextMenuType.None, "-"),
			new ContextMenuMapElement(ContextMenuType.Settings, "STRING_Settings"),
			new ContextMenuMapElement(ContextMenuType.RestartSrv, "STRING_RestartService"),
			new ContextMenuMapElement(ContextMenuType.None, "-"),
			new ContextMenuMapElement(ContextMenuType.Refresh, "STRING_Refresh") };
		private static ContextMenuMapElement[] s_contextMenuClients = {
			new ContextMenuMapElement(ContextMenuType.ConfigureConn, "STRING_ConfigConnections"),
			new ContextMenuMapElement(ContextMenuType.None, "-"),
			new ContextMenuMapElement(ContextMenuType.Refresh, "STRING_Refresh") };
		private static ContextMenuMapElement[] s_contextMenuSettings = {
			new ContextMenuMapElement(ContextMenuType.Settings, "STRING_Settings"),
			new ContextMenuMapElement(ContextMenuType.RestartSrv, "STRING_RestartService"),
			new ContextMenuMapElement(ContextMenuType.None, "-"),
			new ContextMenuMapElement(ContextMenuType.Refresh, "STRING_Refresh") };
		/// <summary>
		/// Replaces the target's context menu with a new one. Captions are localized, so
		/// localization must be initialized first. Each item's Tag holds its ContextMenuType, which
		/// ContextMenu_EventHandler switches on; separators also get the handler but match no case.
		/// </summary>
		private void ApplyContextMenu(ContextMenuMapElement[] source, Control target)
		{
			ContextMenu contML = new ContextMenu();
			target.ContextMenu = contML;

			string sCurrItemText;
			for (int i = 0; i < source.Length; i++)
			{
				ContextMenuMapElement currElem = source[i];

				if (currElem.eItemType != ContextMenuType.None)
				{
					sCurrItemText = LocalizedResources.GetString(currElem.sItemCaption);
				}
				else
				{
					sCurrItemText = "-";
				}
				MenuItem item = contML.MenuItems.Add(sCurrItemText, new EventHandler(ContextMenu_EventHandler));
				item.Tag = currElem.eItemType;

			}
		}

		/// <summary>
		/// One settings row: content type, item Name used as lookup key, caption and group resource
		/// names, and image index.
		/// </summary>
		private class ListViewMapElement
		{
			public ContentType eType;
			public string sItemName;
			public string sItemCaption;
			public string sGroupName;
			public int nImageIndex;

			public ListViewMapElement(ContentType t, string n, string c, string g, int ii)
			{
				eType = t;
				sItemName = n;
				sItemCaption = c;
				sGroupName = g;
				nImageIndex = ii;
			}

			/// <summary>
			/// -1 is the WinForms ImageIndex value for no image.
			/// </summary>
			public ListViewMapElement(ContentType t, string n, string c, string g)
			{
				eType = t;
				sItemName = n;
				sItemCaption = c;
				sGroupName = g;
				nImageIndex = -1;
			}

			/// <summary>
			/// Linear search returning the first element of that type, or null when none matches.
			/// </summary>
			public static ListViewMapElement GetElement(ListViewMapElement[] arr, ContentType eType)
			{
				for (int i = 0; i < arr.Length; i++)
				{
					if (arr[i].eType == eType)
						return arr[i];
				}
				return null;

			}

		}

		private class ContextMenuMapElement
		{
			public ContextMenuType eItemType;
			public string sItemCaption;

			public ContextMenuMapElement(ContextMenuType t, string c)
			{
				eItemType = t;
				sItemCaption = c;
			}
		}

		private enum ContextMenuType
		{
			None,
			ConfigureConn,
			Settings,
			RestartSrv,
			Refresh,
		}
		#endregion
		#endregion


		#region general stuff, opening&closing main pane

		/// <summary>
		/// Called by MMC with the hosting FormView. When the scope node is not a TPConnectNode,
		/// nothing is loaded and m_scopeNode stays unset. The single icon added here is image index
		/// 0, which all mapping entries use.
		/// </summary>
		public virtual void Initialize(FormView view)
		{

			Dock = DockStyle.Fill;

			TPConnectNode curScopeNode = view.ScopeNode as TPConnectNode;
			if (curScopeNode != null)
			{
				m_scopeNode = curScopeNode;
				m_scopeNode.MainControl = this;

				// The handler is added to a static event and removed again in Dispose, so the
				// event keeps a reference to this control until then.
				TPConnectNode.OnRefreshEvent += new System.EventHandler(RefreshAll);

				lCompName.Text = m_scopeNode.GetServerName();
				RefreshAll(null, null);
			}

			collapsibleClients.TaskClicked += collapsibles_TaskClicked;
			collapsibleSettings.TaskClicked += collapsibles_TaskClicked;
			ResourceManager res_man = new ResourceManager("Dalroto.VelmeBex.BrinoTo.BrinoTo", Assembly.GetExecutingAssembly());
			ImageList imgs = new ImageList();
			imgs.Images.Add((Icon)res_man.GetObject("ListViewProperty"));
			lvSettings.SmallImageList = imgs;
		}

		/// <summary>
		/// Callers catch TargetHostNotAccessibleException and show a connection error. Items are
		/// cleared but groups are kept, and GetGroupFor reuses them by header. The settings calls
		/// run in a fixed order, so the server port row is created before the client port row.
		/// </summary>
		public void ViewContent(IContentGenerator content) 
        {
			LocalizedResources.Cleanup();
            TPLocal.SetCurrentUICulture(false);
			if (LocalizedResources.Initialize("DalroTo.VelmeBex.BrinoTo.BrinoTo") == false)
			{
				throw (new Exception("Localization failed!"));
			}

			SetDoubleBuffered(this.lvTPClients);
			SetDoubleBuffered(this.lvSettings);
			// clear all listviews
			lvTPClients.Items.Clear();
			lvSettings.Items.Clear();


			// check if the connection service is running, otherwise try start it
			TPConnectionService ctlService = new TPConnectionService(m_scopeNode.GetServerName());
			// Start is only attempted when the service is not running. If it fails, the pane shows
			// a single "not available" row and is disabled before the exception is thrown.
			if (ctlService.IsRunning() == false && !ctlService.Start())
			{
				ListViewItem tmpItem = new ListViewItem();
				tmpItem.Text = "not available";
				lvSettings.Items.Clear();
				lvSettings.Items.Add(tmpItem);
				tableLayoutPanel.Enabled = false;

				throw (new TargetHostNotAccessibleException("Could not start connection service!"));
			}
			else
			{
				// Re-enables the layout, which an earlier failed start may have disabled.
				tableLayoutPanel.Enabled = true;
				
				IClient[] clients = content.Clients;

				GenerateContent(ContentType.Clients, content, lvTPClients);
				GenerateContent(ContentType.TCPPortServer, content, lvSettings);
				GenerateContent(ContentType.TCPPortClient, content, lvSettings);
				GenerateContent(ContentType.AuthPrnSrvEnabled, content, lvSettings);
				GenerateContent(ContentType.AuthPrnSrvList, content, lvSettings);


			}
		}
		
		/// <summary>
		/// Resource names are built from prefixes: for AddTask(collapsibleSettings, "Settings",
		/// null, 0) the icon is ICON_Settings and the caption STRING_Settings, with task id 0. A
		/// null icon name falls back to the string name.
		/// </summary>
		private void AddTask(CollapsiblePanel cpTarget, string sResName, string sIcoResName, int dTaskId)
		{
			ResourceManager res_man = new ResourceManager("Dalroto.VelmeBex.BrinoTo.BrinoTo", Assembly.GetExecutingAssembly());

			if (sIcoResName == null)
			{
				sIcoResName = sResName;
			}

			CollapsiblePanel.Task tmpTask = new CollapsiblePanel.Task(((Icon)res_man.GetObject("ICON_" + sIcoResName)).ToBitmap(), LocalizedResources.GetString("STRING_" + sResName), dTaskId);
			cpTarget.AddTask(tmpTask);
		}

		/// <summary>
		/// The result is true only when the server list is disabled; the other paths, including
		/// normal completion, end with false. Callers ignore it.
		/// </summary>
		private bool GenerateContent(ContentType ctType, IContentGenerator cfData, Control ctrlTarget)
		{
			switch (ctType)
			{
				case ContentType.Clients:
				{
						ListView lvTarget = ctrlTarget as ListView;
						if (lvTarget == null)
						{
							return false;
						}

						//  get clients
						IClient[] clients = cfData.Clients; 
                        if (clients != null)
                        {
                            int count = clients.Length;
                            if (count > 0)
                            {
                                foreach (IClient client in clients)
                                {
                                    // Trims the address and AuthId on the client objects
                                    // themselves before they are displayed.
                                    if (!String.IsNullOrEmpty(client.Address))
                                    {
                                        // trim trailing white space in the client address
                                        client.Address = client.Address.Trim();
                                    }

                                    if (!String.IsNullOrEmpty(client.AuthId))
                                    {
                                        client.AuthId = client.AuthId.Trim();
                                    }

                                    //create a new item
                                    ListViewItem clientItem = lvTarget.Items.Add(client.Address);

                                    ApplyClientPorperties(clientItem, client);
                                }

                                // Sorts with the ListViewColumnSorter set in the constructor,
                                // using the column and order last chosen by the user.
                                lvTarget.Sort();
                            }
                        }
				}
					break;
				case ContentType.TCPPortClient:
				case ContentType.TCPPortServer:
				case ContentType.AuthPrnSrvEnabled:
				{
						ListView lvTarget = ctrlTarget as ListView;
						if (lvTarget == null)
						{
							return false;
						}

						// Makes sure the captioned row exists in its group; the next call finds
						// the same row by Name.
						GetListViewItemFor(lvTarget, ctType);
						// Subitem 0 maps to SubItems[1], the Value column.
						GetListViewSubItemFor(lvTarget, ctType, 0).Text = GenerateViewableCaption(ctType, cfData);
                    
				}
					break;
				case ContentType.AuthPrnSrvList:
				{
						ListView lvTarget = ctrlTarget as ListView;
						if (lvTarget == null)
						{
							return false;
						}

						// When the list is disabled no server rows are added, and the
						// AuthPrnSrvEnabled row shows the False label.
						if (cfData.ServerListDisabled)
						{
							// do not show servers
							return true;
						}                        

						IServer[] serverList = cfData.Servers;
                        if (serverList != null)
                        {
                            int count = serverList.Length;
                            if (count > 0)
                            {
                                for (int i = 0; i < serverList.Length; ++i)
                                {
                                    IServer server = serverList[i];
                                    // The first server shares the captioned row, and each further
                                    // server gets a row with an empty caption. For three servers
                                    // the rows are named AuthPrnSrvList_0 to AuthPrnSrvList_2.
                                    if (i == 0)
                                    {
                                        // create a new item identifier with our caption
                                        ListViewItem serverItem = GetListViewItemFor(lvTarget, ContentType.AuthPrnSrvList);
                                        serverItem.Group = GetGroupFor(lvTarget, ContentType.AuthPrnSrvList);
                                        serverItem.Name = "AuthPrnSrvList_" + Convert.ToString(i);
                                        serverItem.SubItems.Add(server.Address);
                                    }
                                    else
                                    {
                                        ListViewItem serverItem = lvTarget.Items.Add("");
                                        serverItem.Group = GetGroupFor(lvTarget, ContentType.AuthPrnSrvList);
                                        serverItem.Name = "AuthPrnSrvList_" + Convert.ToString(i);
                                        serverItem.SubItems.Add(server.Address);
                                    }
                                }
                            }
                        }
                    
				}
				break;
			}

			return false;
		}

		/// <summary>
		/// Finds the row by the Name from the mapping table, or else adds it with a
		/// two-space-indented localized caption, its group and its image. The group is looked up or
		/// created before the search.
		/// </summary>
		private ListViewItem GetListViewItemFor(ListView lvTarget, ContentType ctType)
		{
			ListViewGroup gTarget = GetGroupFor(lvTarget, ctType);
            
			foreach( ListViewItem itm in lvTarget.Items)
			{
				if (itm.Name == GetListViewItemNameFor(ctType))
					return itm;
			}
			ListViewItem lvi = lvTarget.Items.Add("  " + GetListViewItemCaptionFor(ctType));
			lvi.Name = GetListViewItemNameFor(ctType);

			lvi.Group = gTarget;
			lvi.ImageIndex = GetImageIndexFor(ctType);


			return lvi;
		}
		/// <summary>
		/// Groups are matched by their localized header text. A missing group is created with the
		/// header plus "_key" as its key.
		/// </summary>
		private ListViewGroup GetGroupFor(ListView lvTarget, ContentType ctType)
		{
			foreach (ListViewGroup group in lvTarget.Groups)
			{
				if (group.Header == GetGroupNameFor(ctType))
					return group;
			}

			return lvTarget.Groups.Add(GetGroupNameFor(ctType) + "_key", GetGroupNameFor(ctType));
		}

		private string GetGroupNameFor(ContentType ctType)
		{
			return LocalizedResources.GetString(ListViewMapElement.GetElement(s_listViewMapping, ctType).sGroupName);
		}

		private string GetListViewItemNameFor(ContentType ctType)
		{
			return ListViewMapElement.GetElement(s_listViewMapping, ctType).sItemName;
		}

		private string GetListViewItemCaptionFor(ContentType ctType)
		{
			return LocalizedResources.GetString(ListViewMapElement.GetElement(s_listViewMapping, ctType).sItemCaption);
		}

		private int GetImageIndexFor(ContentType ctType)
		{
			return ListViewMapElement.GetElement(s_listViewMapping, ctType).nImageIndex;
		}

		/// <summary>
		/// Shifts the index by one because SubItems[0] is the item's own text, then pads with "-"
		/// placeholders. For index 0 on a new row (Count 1), 1 - 1 + 1 = 1 subitem is added and
		/// SubItems[1] is returned. Index 2 would add three, giving Count 4.
		/// </summary>
		private ListViewItem.ListViewSubItem GetListViewSubItemFor(ListView lvTarget, ContentType ctType, int subitemIndex)
		{
			subitemIndex += 1;

			ContentType currentItemType;
			currentItemType = ctType;

            ListViewItem lvi = GetListViewItemFor(lvTarget, currentItemType);
            if (lvi.SubItems.Count <= subitemIndex)
            {
                int nAdditionSubitems = subitemIndex - lvi.SubItems.Count;
                nAdditionSubitems += 1;
                if (nAdditionSubitems > 0)
                {
                    do
                    {
                        lvi.SubItems.Add("-");
                        nAdditionSubitems--;
                    } while (nAdditionSubitems > 0);
                }
            }

            return lvi.SubItems[subitemIndex];
		}
		/// <summary>
		/// Returns null for types without a single displayed value.
		/// </summary>
		private string GenerateViewableCaption(ContentType ctType, IContentGenerator dataSource)
		{
			switch (ctType)
			{
				case ContentType.TCPPortServer:
					return Convert.ToString(dataSource.ServerPort);
				case ContentType.TCPPortClient:
					return Convert.ToString(dataSource.ClientPort);
				case ContentType.AuthPrnSrvEnabled:
					return LocalizedResources.GetString(dataSource.ServerListDisabled ? "LABEL_VALUE_False" : "LABEL_VALUE_True");
			}
			return null;
		}

		/// <summary>
		/// Fills the columns in header order: address, TPUID, last connection start, last
		/// connection end, connected. The text is written again after the subitems are cleared.
		/// Tags record each cell's value type, except the last cell, whose Tag is the boolean
		/// itself.
		/// </summary>
		private void ApplyClientPorperties(ListViewItem p, IClient c)
		{
			p.SubItems.Clear();


			if (!String.IsNullOrEmpty(c.Address))
			{
				p.Text = c.Address;
			}
			else
			{
				p.Text = "";
			}
			p.Tag = typeof(String);
			ListViewItem.ListViewSubItem itmTPUID =  p.SubItems.Add(Convert.ToString(c.TPUID));
			itmTPUID.Tag = typeof(int);

			DateTime lastConnectionStartTime = c.LastConnectionStartTime;
			ListViewItem.ListViewSubItem itmLastConnectionStartTime = p.SubItems.Add(Convert.ToString(lastConnectionStartTime));
			itmLastConnectionStartTime.Tag = typeof(DateTime);

			DateTime lastConnectionEndTime = c.LastConnectionEndTime;
			ListViewItem.ListViewSubItem itmLastConnectionEndTime = p.SubItems.Add(Convert.ToString(lastConnectionEndTime));
			itmLastConnectionEndTime.Tag = typeof(DateTime);

			// Connected is true when the Connected bit is set in StatusFlags.
			bool bAlive = ((c.StatusFlags & ClientStatus.Connected) != 0);
			ListViewItem.ListViewSubItem itmAlive = p.SubItems.Add(Convert.ToString(bAlive));
			itmAlive.Tag = bAlive;
		}


		/// <summary>
		/// Handles the static TPConnectNode.OnRefreshEvent and the first fill in Initialize.
		/// </summary>
		private void RefreshAll(System.Object sender, System.EventArgs e)
		{
			try
			{
				ViewContent(ContentGenerator);
				Enabled = true;
			}
			catch (TargetHostNotAccessibleException)
			{
				MessageBox.Show(String.Format(LocalizedResources.GetString("MESSAGE_ERROR_NoConnection"), m_scopeNode.GetServerName()), LocalizedResources.GetString("TITLE_ERROR_Error"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}

		private static void SetDoubleBuffered(Control c)
		{
			if (c != null)
			{
				// DoubleBuffered is protected on Control, so it is set through reflection to
				// reduce flicker while the lists are repopulated.
				typeof(Control).GetProperty("DoubleBuffered", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(c, true, null);
			}
		}

		#region general stuff, needed for code Initialize/Dispose/InitializeComponent

		public MainResultPaneControl()
		{
			// Localization must be ready before AddTask and ApplyContextMenu, which read localized
			// strings.
			TPLocal.SetCurrentUICulture(false);
			if (LocalizedResources.Initialize("DalroTo.VelmeBex.BrinoTo.BrinoTo") == false)
			{
				throw (new Exception("Localization failed!"));
			}

			try
			{
				// Designer failures are shown in a message box rather than rethrown.
				InitializeComponent();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}

			// The client panel's task reuses the "Settings" icon.
			AddTask(collapsibleClients, "ConfigConnections", "Settings", 0);
			AddTask(collapsibleSettings, "Settings", null, 0);
			AddTask(collapsibleSettings, "SendConfiguration", null, 1);
			AddTask(collapsibleSettings, "RestartService", null, 2);
			AddTask(collapsibleSettings, "Refresh", null, 3);

			// Required by lvTPClients_ColumnClick, which returns early for any other sorter type.
			lvTPClients.ListViewItemSorter = new ListViewColumnSorter();

			ApplyContextMenu(s_contextMenuGeneral, tableLayoutPanel);
			ApplyContextMenu(s_contextMenuClients, lvTPClients);
			ApplyContextMenu(s_contextMenuSettings, lvSettings);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The new delegate has the same target and method as the one added in Initialize,
				// so it compares equal and removes that subscription.
				TPConnectNode.OnRefreshEvent -= new System.EventHandler(RefreshAll);
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainResultPaneControl));
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.lDesc = new System.Windows.Forms.Label();
			this.lCompName = new System.Windows.Forms.Label();
			this.lCaption = new System.Windows.Forms.Label();
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.collapsibleClients = new DalroTo.Common.UIComponents.CollapsiblePanel();
			this.lvTPClients = new System.Windows.Forms.ListView();
			this.hdrAddress = new System.Windows.Forms.ColumnHeader();
			this.hdrTPUID = new System.Windows.Forms.ColumnHeader();
			this.hdrLastConnect = new System.Windows.Forms.ColumnHeader();
			this.hdrLastConnectEnd = new System.Windows.Forms.ColumnHeader();
			this.hdrConnected = new System.Windows.Forms.ColumnHeader();
			this.collapsibleSettings = new DalroTo.Common.UIComponents.CollapsiblePanel();
			this.lvSettings = new System.Windows.Forms.ListView();
			this.hdrName = new System.Windows.Forms.ColumnHeader();
			this.hdrValue = new System.Windows.Forms.ColumnHeader();
			this.panel1.SuspendLayout();
			this.tableLayoutPanel.SuspendLayout();
			this.collapsibleClients.SuspendLayout();
			this.collapsibleSettings.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.panel2);
			this.panel1.Controls.Add(this.lDesc);
			this.panel1.Controls.Add(this.lCompName);
			this.panel1.Controls.Add(this.lCaption);
			this.panel1.Name = "panel1";
			// 
			// panel2
			// 
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// lDesc
			// 
			resources.ApplyResources(this.lDesc, "lDesc");
			this.lDesc.Name = "lDesc";
			// 
			// lCompName
			// 
			resources.ApplyResources(this.lCompName, "lCompName");
			this.lCompName.Name = "lCompName";
			// 
			// lCaption
			// 
			resources.ApplyResources(this.lCaption, "lCaption");
			this.lCaption.Name = "lCaption";
			// 
			// tableLayoutPanel
			// 
			resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
			this.tableLayoutPanel.Controls.Add(this.collapsibleClients, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.collapsibleSettings, 0, 1);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			// 
			// collapsibleClients
			// 
			this.collapsibleClients.AdditionalGlyphImage = null;
			this.collapsibleClients.AnimationDelay = 30;
			this.collapsibleClients.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.collapsibleClients, "collapsibleClients");
			this.collapsibleClients.Controls.Add(this.lvTPClients);
			this.collapsibleClients.CustomTaskListWidth = 200;
			this.collapsibleClients.GradientEnabled = false;
			this.collapsibleClients.HelpGlyphImage = ((System.Drawing.Image)(resources.GetObject("collapsibleClients.HelpGlyphImage")));
			this.collapsibleClients.HelpText = "";
			this.collapsibleClients.MinimumSize = new System.Drawing.Size(532, 42);
			this.collapsibleClients.Name = "collapsibleClients";
			this.collapsibleClients.NormalText = "";
			this.collapsibleClients.PanelBorder = DalroTo.Common.UIComponents.CollapsiblePanel.PanelBorderStyle.NoBorder;
			this.collapsibleClients.ShowHelpGlyph = false;
			this.collapsibleClients.Collapsed += new DalroTo.Common.UIComponents.CollapsiblePanel.PanelCollapsedEventHandler(this.collapsibleClients_Collapsed);
			// 
			// lvTPClients
			// 
			resources.ApplyResources(this.lvTPClients, "lvTPClients");
			this.lvTPClients.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.hdrAddress,
            this.hdrTPUID,
            this.hdrLastConnect,
            this.hdrLastConnectEnd,
            this.hdrConnected});
			this.lvTPClients.FullRowSelect = true;
			this.lvTPClients.MultiSelect = false;
			this.lvTPClients.Name = "lvTPClients";
			this.lvTPClients.OwnerDraw = true;
			this.lvTPClients.UseCompatibleStateImageBehavior = false;
			this.lvTPClients.View = System.Windows.Forms.View.Details;
			this.lvTPClients.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.lvTPClients_DrawColumnHeader);
			this.lvTPClients.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.lvTPClients_DrawItem);
			this.lvTPClients.DoubleClick += new System.EventHandler(this.lvTPClients_DoubleClick);
			this.lvTPClients.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvTPClients_ColumnClick);
			this.lvTPClients.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.lvTPClients_DrawSubItem);
			// 
			// hdrAddress
			// 
			resources.ApplyResources(this.hdrAddress, "hdrAddress");
			// 
			// hdrTPUID
			// 
			resources.ApplyResources(this.hdrTPUID, "hdrTPUID");
			// 
			// hdrLastConnect
			// 
			resources.ApplyResources(this.hdrLastConnect, "hdrLastConnect");
			// 
			// hdrLastConnectEnd
			// 
			resources.ApplyResources(this.hdrLastConnectEnd, "hdrLastConnectEnd");
			// 
			// hdrConnected
			// 
			resources.ApplyResources(this.hdrConnected, "hdrConnected");
			// 
			// collapsibleSettings
			// 
			this.collapsibleSettings.AdditionalGlyphImage = null;
			this.collapsibleSettings.AnimationDelay = 30;
			this.collapsibleSettings.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.collapsibleSettings, "collapsibleSettings");
			this.collapsibleSettings.Controls.Add(this.lvSettings);
			this.collapsibleSettings.CustomTaskListWidth = 200;
			this.collapsibleSettings.GradientEnabled = false;
			this.collapsibleSettings.HelpGlyphImage = ((System.Drawing.Image)(resources.GetObject("collapsibleSettings.HelpGlyphImage")));
			this.collapsibleSettings.HelpText = "";
			this.collapsibleSettings.MinimumSize = new System.Drawing.Size(532, 42);
			this.collapsibleSettings.Name = "collapsibleSettings";
			this.collapsibleSettings.NormalText = "";
			this.collapsibleSettings.PanelBorder = DalroTo.Common.UIComponents.CollapsiblePanel.PanelBorderStyle.NoBorder;
			this.collapsibleSettings.ShowHelpGlyph = false;
			// 
			// lvSettings
			// 
			resources.ApplyResources(this.lvSettings, "lvSettings");
			this.lvSettings.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.hdrName,
            this.hdrValue});
			this.lvSettings.FullRowSelect = true;
			this.lvSettings.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
			((System.Windows.Forms.ListViewGroup)(resources.GetObject("lvSettings.Groups"))),
			((System.Windows.Forms.ListViewGroup)(resources.GetObject("lvSettings.Groups1")))});
			this.lvSettings.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lvSettings.MultiSelect = false;
			this.lvSettings.Name = "lvSettings";
			this.lvSettings.UseCompatibleStateImageBehavior = false;
			this.lvSettings.View = System.Windows.Forms.View.Details;
			this.lvSettings.DoubleClick += new System.EventHandler(this.lvSettings_DoubleClick);
			// 
			// hdrName
			// 
			resources.ApplyResources(this.hdrName, "hdrName");
			// 
			// hdrValue
			// 
			resources.ApplyResources(this.hdrValue, "hdrValue");
			// 
			// MainResultPaneControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.tableLayoutPanel);
			this.Controls.Add(this.panel1);
			this.Name = "MainResultPaneControl";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainResultPaneControl_KeyDown);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.tableLayoutPanel.ResumeLayout(false);
			this.collapsibleClients.ResumeLayout(false);
			this.collapsibleSettings.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#endregion
		#endregion

		/// <summary>
		/// Context menu event handler
		/// </summary>
		void ContextMenu_EventHandler(object sender, EventArgs e)
		{
			// Tag was set by ApplyContextMenu. None (separators) matches no case.
			switch ((ContextMenuType)(sender as MenuItem).Tag)
			{
				case (ContextMenuType.ConfigureConn):
					lvTPClients_DoubleClick(sender, null);
					break;
				case (ContextMenuType.Settings):
					lvSettings_DoubleClick(sender, null);
					break;
				case (ContextMenuType.RestartSrv):
					RestartTPConnectService();
					break;
				case (ContextMenuType.Refresh):
					try
					{
						ViewContent(ContentGenerator);
						Enabled = true;
					}
					catch (TargetHostNotAccessibleException)
					{
						MessageBox.Show(String.Format(LocalizedResources.GetString("MESSAGE_ERROR_NoConnection"), m_scopeNode.GetServerName()), LocalizedResources.GetString("TITLE_ERROR_Error"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
					}
					break;
			}
		}

		private void collapsibleClients_MouseClick(object sender, MouseEventArgs e)
		{
			// Writes the current collapse state of both panels to the registry.
			SaveCollPanelStatus();
		}

		/// <summary>
		/// Passed to EditClientListDialog as a CreateNewContentGeneratorDelegate; each call returns
		/// a new generator.
		/// </summary>
		private IContentGenerator CreateNewContentGenerator()
		{
			return ContentGenerator;
		}

		#region Keypress handling

		private void MainResultPaneControl_KeyDown(object sender, KeyEventArgs e)
		{
			// F5 refreshes both lists, as the Refresh task and menu item do.
			if (e.KeyCode == Keys.F5)
			{
				try
				{
					ViewContent(ContentGenerator);
					Enabled = true;
				}
				catch (TargetHostNotAccessibleException)
				{
					MessageBox.Show(String.Format(LocalizedResources.GetString("MESSAGE_ERROR_NoConnection"), m_scopeNode.GetServerName()), LocalizedResources.GetString("TITLE_ERROR_Error"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}
			}
		}
		#endregion

		/// <summary>
		/// Clicking a new column sorts it ascending, and clicking the sorter's LastSort column
		/// again switches between ascending and descending. For example, clicking column 2 twice
		/// gives ascending, then descending.
		/// </summary>
		private void lvTPClients_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			ListView tgtView = sender as ListView;
			if (tgtView.ListViewItemSorter.GetType() != typeof(ListViewColumnSorter))
				return;
			ListViewColumnSorter tgtSorter = (ListViewColumnSorter)tgtView.ListViewItemSorter;


			// Look for filter/sorter settings
			if (tgtSorter.LastSort != e.Column)
			{
				tgtView.Sorting = SortOrder.Ascending;
				tgtSorter.ByColumn = e.Column;
			}
			else
			{
				tgtView.Sorting = (tgtView.Sorting == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending);
			}


			tgtView.Sort();
		}
	}

}
