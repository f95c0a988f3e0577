/*
 * Shows one server's service settings in a list inside a collapsible panel of an MMC form view,
 * with panel tasks and context menus to edit settings, send the configuration, restart the service
 * and reload. Initialize must run first: it stores the form view that most actions use and
 * subscribes to the nodes' static refresh event. A reload starts a BackgroundWorker whose DoWork
 * calls RefreshData, which loads printers and configuration off the UI thread and hands them to
 * the UI thread, while a modal progress form is shown. RefreshListView then rebuilds the rows from
 * the cached configuration. The list's Tag holds a bool that is true only after data has been
 * applied, and the edit and selection handlers do nothing while it is false. The panel's collapsed
 * state is kept per server under HKCU, loaded when SelectedComputer is set and saved on Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using DalroTo.Common;
using DalroTo.Common.UIComponents;

namespace DalroTo.VelmeBex.VelvaVelMMC
{
    /// <summary>
    /// The tasks of the settings panel.
    /// </summary>
    public enum TaskTag
    {
        /// <summary>
        /// Each value is the Tag of one panel task, and COLLPANEL_EditSettings_TaskClicked casts it
        /// back to choose the action.
        /// </summary>
        EditSettings,
        SendConfig,
        RestartService,
        RefreshData
    }

	/// <summary>
	/// Implements IFormViewControl so the MMC form view can host it and pass itself to Initialize.
	/// </summary>
	public class CVelvaVelControl : UserControl, IFormViewControl
	{
        /// <summary>
        /// Assigned in Initialize and null until then; edit, send, restart and refresh paths all
        /// dereference it.
        /// </summary>
        public CVelvaVelFormView m_TPFormView =  null;
		/// <summary>
		/// Set only through SelectedComputer; used for the WMI printer query, the configuration
		/// load, the service status query and the per-server registry key.
		/// </summary>
		private string m_ServerName = null;
		/// <summary>
		/// Value-column text of the selected row, or empty when the selection has no value; passed
		/// to the scope node before the property sheet opens.
		/// </summary>
		private string m_SelectedItem = null;
		/// <summary>
		/// Printer list from the last RefreshData, handed to the property sheet through the scope
		/// node.
		/// </summary>
		private List<string> m_InstalledPrinters = null;

		/// <summary>
		/// Replaced on every RefreshData, even when loading failed; the getters and RefreshListView
		/// read it, so a refresh must have run before they are called.
		/// </summary>
		private VelvaVelConfiguration m_garvinix_config;
        private const string REGVAL_COLLPANELSTATUS = "CollPanelStatus";
        /// <summary>
        /// The server name is appended to form a per-server subkey, e.g.
        /// Software\DalroTo\VelvaVelMMC\SRV1.
        /// </summary>
        private const string REGKEY_VelvaVelMMC = (@"Software\"+
                                                     @"DalroTo\"+
                                                     @"VelvaVelMMC\");
        /// <summary>
        /// Mirrors the panel state in the Collapsed/Expanded handler; ControlRefresh skips the list
        /// rebuild while it is true, and expanding rebuilds it.
        /// </summary>
        private bool m_IsEditSettingsCollapsed = false;
        /// <summary>
        /// Set when a worker run completes as cancelled and reset each time a new worker is
        /// created.
        /// </summary>
        private bool m_DataRefreshCancelled = false;
        /// <summary>
        /// A new worker and a new progress form are created for every refresh, so neither is reused
        /// between runs.
        /// </summary>
        private BackgroundWorker m_RefreshDataWorker = null;
        private FormProgress m_RefreshDataProgress = null;

        private ListView listView;
        /// <summary>
        /// Created in the constructor with a localized header; every row in the list is put in this
        /// one group.
        /// </summary>
        private ListViewGroup GarviNixSettingsListGroup;
        private ColumnHeader Header_Icon;
        private ColumnHeader Header_Name;
        private ColumnHeader Header_Values;
        private CollapsiblePanel COLLPANEL_EditSettings;
        private CollapsiblePanel.Task TASK_ShowSettings;
        private CollapsiblePanel.Task TASK_SendConfig;
        private CollapsiblePanel.Task TASK_RefreshAll;
        private CollapsiblePanel.Task TASK_RestartService;
        private ImageList imageList1;
        private Button BTN_Focus;
        private Panel PANEL_Header;
        private Panel PANEL_Body;
        private Label DescriptionLBL;
        private Label ComputerNameLBL;
        private Label HeaderTextLBL;
        private Label EditSettingsLBL;
        private IContainer components;

        public CVelvaVelControl()
        {
            // Runs before the tasks are added because COLLPANEL_EditSettings only exists once
            // InitializeComponent has created it.
            InitializeComponent();

            GarviNixSettingsListGroup = new ListViewGroup(Localization.GetInstance().GetResourceString("GROUP_NAME"));
            // Each task carries a TaskTag as its Tag, which the TaskClicked handler switches on.
            TASK_ShowSettings = new CollapsiblePanel.Task(null, Localization.GetInstance().GetResourceString("EDIT_SETTINGS"), TaskTag.EditSettings);
            TASK_SendConfig = new CollapsiblePanel.Task(null, Localization.GetInstance().GetResourceString("SEND_CONF"), TaskTag.SendConfig);
            TASK_RestartService = new CollapsiblePanel.Task(null, Localization.GetInstance().GetResourceString("RESTART_SERVICE"), TaskTag.RestartService);
            TASK_RefreshAll = new CollapsiblePanel.Task(null, Localization.GetInstance().GetResourceString("CONTEXTMENU_ResultPaneRefresh"), TaskTag.RefreshData);
            COLLPANEL_EditSettings.AddTask(TASK_ShowSettings);
            COLLPANEL_EditSettings.AddTask(TASK_SendConfig);
            COLLPANEL_EditSettings.AddTask(TASK_RestartService);
            COLLPANEL_EditSettings.AddTask(TASK_RefreshAll);

            // No data is loaded yet.
            listView.Tag = false;
        }

        public void Initialize(FormView parentSelectionFormView)
        {
            // Throws InvalidCastException if the form view is not a CVelvaVelFormView.
            CVelvaVelFormView formView = (CVelvaVelFormView)parentSelectionFormView;
            this.m_TPFormView = formView;

            CVelvaVelNode scopeNode = (CVelvaVelNode)(formView.ScopeNode);
            // RefreshEvent is static, so every control instance receives every node's refresh;
            // ControlRefresh ignores senders other than its own scope node.
            CVelvaVelNode.RefreshEvent += new EventHandler(ControlRefresh);
        }
        public void RestartService()
        {
            // Waits up to 15 s for the restart.
            TimeSpan restart_timeout = TimeSpan.FromMilliseconds(15000);
            service_control.restart_service(m_TPFormView.GetServerName(), "VelvaVel", restart_timeout);
            // Redraws from the cached configuration; the status row is queried live, so it shows
            // the state after the restart.
            RefreshListView();
        }

		/// <summary>
		/// Does nothing until data is loaded (list Tag true). Works out the selected value like
		/// listView_SelChange, checks the two ports, gives the scope node a snapshot of all
		/// settings and opens its property sheet.
		/// </summary>
		public void ShowEditSettingsDialog()
		{
            if ((bool)(listView.Tag) == true)
            {
                ListView.SelectedListViewItemCollection selectedItems = listView.SelectedItems;
                if (selectedItems.Count == 0)
                {
                    m_SelectedItem = string.Empty;
                }
                foreach (ListViewItem item in selectedItems)
                {
                    if (item.SubItems.Count > 1)
                    {
                        // Spacer rows have an empty value column; they are deselected and the
                        // first row is selected instead.
                        if (String.IsNullOrEmpty(item.SubItems[2].Text))
                        {
                            item.Focused = false;
                            item.Selected = false;
                            listView.Items[0].Focused = true;
                            listView.Items[0].Selected = true;
                        }
                        else
                        {
                            m_SelectedItem = item.SubItems[2].Text;
                        }
                    }
                    else
                    {
                        m_SelectedItem = string.Empty;
                    }
                }
                // An empty port text throws a plain Exception; the EditSettings task catches it,
                // refreshes and tries once more.
                string lpdListenPort = GetLpdListenPort();
                if (lpdListenPort == string.Empty)
                    throw new Exception("No data");

                string httpListenPort = GetHttpListenPort();
                if (httpListenPort == string.Empty)
                    throw new Exception("No data");

                listView.FocusedItem = null;
                CVelvaVelNode node = (CVelvaVelNode)(m_TPFormView.ScopeNode);
                // The node receives the current values before the sheet opens, so the sheet is
                // built from this snapshot.
                node.SetSettingsData(GetBackendHAMode(),
                                     lpdListenPort,
                                     GetHealthServiceMode(),
                                     httpListenPort,
                                     GetAllowedQueueNames(),
                                     GetAllowedIps(),
                                     GetInstalledPrinters());
                node.SetSelectedItem(m_SelectedItem);
                m_TPFormView.ScopeNode.ShowPropertySheet(Localization.GetInstance().GetResourceString("PROPPAGE_DLGNAME"));
            }
        }
        public void ShowSendConfiguration()
        {
            m_TPFormView.SendConfig();
        }

        public string SelectedComputer
        {
            // Set-only. Null or empty names are ignored; a valid name updates the header label and
            // applies that server's saved panel state.
            set 
            {
                if (!String.IsNullOrEmpty(value))
                {
                    ComputerNameLBL.Text = value;
                    m_ServerName = value;
                    LoadCollPanelStatus();
                }
            }
        }

        public bool ListViewTag
        {
            // The Tag always holds a bool, set false in the constructor and updated by
            // RefreshData.
            get { return (bool)(listView.Tag); }
        }

        /// <summary>
        /// Called from the worker's DoWork, so the WMI and configuration reads run off the UI
        /// thread; only the delegate below touches controls.
        /// </summary>
        public void RefreshData()
        {
            WMIPrinters printers = new WMIPrinters(m_ServerName);
            List<string> installedPrinters = printers.GetInstalledPrinters();

            VelvaVelConfiguration garvinixConfig = new VelvaVelConfiguration(m_ServerName);
            bool configLoaded = false;
            // retries runs 1 and 2, so the configuration is loaded at most twice, stopping at the
            // first success.
            for (int retries = 1; retries < 3; ++retries)
            {
                if (garvinixConfig.LoadConfig() == true)
                {
                    configLoaded = true;
                    break;
                }
            }

            // Applies the results on the UI thread. On success it just stores them and sets Tag
            // true. On failure it shows an error box, adds one failure row, autosizes the columns
            // and sets Tag back to false, which turns off editing and selection tracking.
            MethodInvoker applyData = delegate
            {
                m_InstalledPrinters = installedPrinters;
                listView.Tag = true;
                m_garvinix_config = garvinixConfig;
                if (configLoaded == true)
                {
                    return;
                }

                MessageBox.Show(Localization.GetInstance().GetResourceString("FAIL_GET_CONFIG"),
                                Localization.GetInstance().GetResourceString("MESSAGEBOX_Header"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                CDbgLog.GetInstance().Log("CVelvaVelControl.cpp", 383, LogLevel.ERROR, "SetItemList failed");

                listView.Items.Add(new ListViewItem(new string[] { "", Localization.GetInstance().GetResourceString("FAIL_LoadData"), "" }));
                for (int i = 0; i < listView.Columns.Count; ++i)
                {
                    // A width of -1 makes WinForms size the column to its longest item.
                    listView.Columns[i].Width = -1;
                }
                listView.Tag = false;
            };

            // Invoke blocks the worker until the UI thread runs the delegate; the modal progress
            // dialog keeps the message loop running, so the call can complete.
            if (InvokeRequired)
            {
                Invoke(applyData);
            }
            else
            {
                applyData();
            }
        }

        /// <summary>
        /// Starts the worker before showing the progress form modally, so this call does not return
        /// until that form closes. The dialog's owner is the given property sheet or, when null,
        /// the MMC console. Exceptions are logged and swallowed.
        /// </summary>
        public void RefreshDataWithProgress(PropertySheet parentWindow)
        {
            try
            {
                InitDataRefreshWorker();
                InitRefreshProgressForm();

                m_RefreshDataWorker.RunWorkerAsync();
                if (parentWindow != null)
                {
                    parentWindow.ShowDialog(m_RefreshDataProgress);
                }
                else
                {
                    m_TPFormView.ScopeNode.SnapIn.Console.ShowDialog(m_RefreshDataProgress);
                }
            }
            catch (Exception e)
            {
                CDbgLog.GetInstance().Log("CVelvaVelControl.cpp", 416, LogLevel.ERROR, "Fail to refresh data: " + e.Message);
            }
        }

        /// <summary>
        /// Rebuilds every row from the cached configuration and the live service state, then
        /// autosizes the columns and, when the panel is expanded, fits the panel to the control
        /// height.
        /// </summary>
        public void RefreshListView()
        {
            listView.Items.Clear();

            // When backend HA is not enabled, only a hint row is shown and the restart task and
            // the form view's restart action are disabled.
            if (m_garvinix_config.BackendHAMode != VelvaVelConfiguration.backend_ha_modes.enabled)
            {
                listView.Items.Add(new ListViewItem(new string[] { Localization.GetInstance().GetResourceString("HA_DISABLED_HINT"), "", "" }, GarviNixSettingsListGroup));
                listView.Groups.Add(GarviNixSettingsListGroup);
                TASK_RestartService.Enabled = false;
                m_TPFormView.configure_action_item(CVelvaVelFormView.actions.restart_tlpdaemon, false);
            }
            else {
                TASK_RestartService.Enabled = true;
                m_TPFormView.configure_action_item(CVelvaVelFormView.actions.restart_tlpdaemon, true);

                string section_label = Localization.GetInstance().GetResourceString("TCP_PORT");
                // Labeled rows use image 0; rows with three empty columns act as spacers between
                // sections.
                listView.Items.Add(new ListViewItem(new string[] { "", section_label, "" + m_garvinix_config.GarvinixListenPort }, 0, GarviNixSettingsListGroup));
                listView.Groups.Add(GarviNixSettingsListGroup);
                listView.Items.Add(new ListViewItem(new string[] { "", "", "" }, GarviNixSettingsListGroup));

                // Show service status
                string serivce_status_label = Localization.GetInstance().GetResourceString("LABEL_SERVICE_STATUS");

                string status = Localization.GetInstance().GetResourceString("SVC_STATE_STOPPED");
                try
                {
                    // Queried on every rebuild, so the status stays current without reloading the
                    // configuration.
                    if (service_control.is_service_running(m_ServerName, "VelvaVel"))
                    {
                        status = Localization.GetInstance().GetResourceString("SVC_STATE_RUNNING");
                    }
                }
                catch (Exception)
                {
                    // Ignore exception, the service is shown as stopped
                }
                listView.Items.Add(new ListViewItem(new string[] { "", serivce_status_label, status }, 0, GarviNixSettingsListGroup));
                listView.Groups.Add(GarviNixSettingsListGroup);
                listView.Items.Add(new ListViewItem(new string[] { "", "", "" }, GarviNixSettingsListGroup));


                // Show health service settings
                string health_svc_label = Localization.GetInstance().GetResourceString("HEALTH_SVC_MODE_LABEL");
                listView.Items.Add(new ListViewItem(new string[] { "", health_svc_label,
                                                                   VelvaVelConfiguration.health_svc_mode_to_localized_string(m_garvinix_config.HealthSvcMode) }, 0, GarviNixSettingsListGroup));
                listView.Groups.Add(GarviNixSettingsListGroup);
                // HealthSvcMode is tested as a bit flag; the HTTP port row is added only when the
                // health_svc_http bit is set.
                if ((m_garvinix_config.HealthSvcMode & VelvaVelConfiguration.health_service_modes.health_svc_http) != 0)
                {
                    string http_label = Localization.GetInstance().GetResourceString("HTTP_HEALTH_SVC_PORT_LABEL");
                    listView.Items.Add(new ListViewItem(new string[] { "", http_label,
                                                                       "" + m_garvinix_config.HttpHealthSvcPort }, 0, GarviNixSettingsListGroup));
                    listView.Groups.Add(GarviNixSettingsListGroup);
                }

                listView.Items.Add(new ListViewItem(new string[] { "", "", "" }, GarviNixSettingsListGroup));


                // target print queues
                bool print_queue = true;
                string print_queue_label = Localization.GetInstance().GetResourceString("AUTH_PRINT_QUEUES");
                if (m_garvinix_config.TargetPrinterQueues != null)
                {
                    foreach (string queue_name in m_garvinix_config.TargetPrinterQueues)
                    {
                        if (print_queue == true)
                        { 
                            listView.Items.Add(new ListViewItem(new string[] { "", print_queue_label, queue_name }, 0, GarviNixSettingsListGroup));
                            print_queue = false;
                        }
                        else
                        {
                            listView.Items.Add(new ListViewItem(new string[] { "", "", queue_name }, GarviNixSettingsListGroup));
                        }
                    }
                }
                listView.Items.Add(new ListViewItem(new string[] { "", "", "" }, GarviNixSettingsListGroup));


                // ip addresses
                bool list_Item = true;
                string ipAddr = Localization.GetInstance().GetResourceString("AUTH_IP_ADDRESSES");
                foreach (string address in m_garvinix_config.AllowedIpAddresses)
                {
                    if (list_Item == true)
                    {
                        listView.Items.Add(new ListViewItem(new string[] { "", ipAddr, address }, 0, GarviNixSettingsListGroup));
                        list_Item = false;
                    }
                    else
                    {
                        listView.Items.Add(new ListViewItem(new string[] { "", "", address }, GarviNixSettingsListGroup));
                    }
                }
            }


            for (int i = 0; i < listView.Columns.Count; ++i)
            {
                listView.Columns[i].Width = -1;
            }
            listView.FocusedItem = null;

            //Resize LISTVIEW
            if (COLLPANEL_EditSettings.IsCollapsed == false)
            {
                // E.g. body top 60 and header height 26 give -5 - 26 - 60 = -91, so the panel is
                // made 91 px shorter than the control.
                int bpTop = PANEL_Body.Top;
                int height = -5 - COLLPANEL_EditSettings.PanelHeaderHeight - bpTop;
                COLLPANEL_EditSettings.Height = this.Height + height;
            }
        }

        /// <summary>
        /// Hides Control.Refresh with new, so calls through a Control reference still get the base
        /// repaint. Reloads the data with a progress dialog, then rebuilds the list.
        /// </summary>
        public new void Refresh()
        {
            RefreshDataWithProgress(null);
            RefreshListView();
        }

        public VelvaVelConfiguration.backend_ha_modes GetBackendHAMode()
        {
            // This getter and the ones below read the cached configuration, which must already be
            // loaded.
            return m_garvinix_config.BackendHAMode;
        }
        public VelvaVelConfiguration.health_service_modes GetHealthServiceMode()
        {
            return m_garvinix_config.HealthSvcMode;
        }
		public string GetLpdListenPort()
		{
			int port = m_garvinix_config.GarvinixListenPort;
			// Converts the int to its decimal text, e.g. 515 becomes "515".
			return "" + port;
		}
        public string GetHttpListenPort()
        {
            int port = m_garvinix_config.HttpHealthSvcPort;
			return "" + port;
        }
		public bool GetAutoDelJobsSetting()
		{
			return m_garvinix_config.AutoDeleteJobs;
		}
        public string GetSelectedItem()
        {
            return m_SelectedItem;
        }

        public string[] GetAllowedQueueNames()
        {
            // Returns null, not an empty array, when the configuration has no queue list.
            if (m_garvinix_config.TargetPrinterQueues != null)
            {
                return m_garvinix_config.TargetPrinterQueues.ToArray();
            }
            return null;
        }
        public string[] GetAllowedIps()
        {
            return m_garvinix_config.AllowedIpAddresses.ToArray();
        }
        public List<string> GetInstalledPrinters()
        {
            // Returns the stored list itself, so callers share it with this control.
            return m_InstalledPrinters;
        }

        /// <summary>
        /// Handler for the static RefreshEvent. HA operations run only when the event args type is
        /// exactly HAControlEventArgs. The data is then always reloaded, and the list is rebuilt
        /// only while the panel is expanded.
        /// </summary>
        public void ControlRefresh(Object sender, EventArgs e)
        {
            if ((CVelvaVelNode)sender == m_TPFormView.ScopeNode)
            {
                PropertySheet parentWindow = null;
                if (e.GetType() == typeof(HAControlEventArgs))
                {
                    HAControlEventArgs haEvent = (HAControlEventArgs) e;
                    parentWindow = haEvent.CallingWindow;
                    switch (haEvent.Operation)
                    {
                        case HAControlEventArgs.operation.restart_services:
                        {
                                service_control.restart_ha_services(m_TPFormView.GetServerName());
                        }
                            break;

                        case HAControlEventArgs.operation.configure_services:
                        {
                            // Reloads first so configure_ha_services gets the freshly loaded
                            // BackendHAMode; the reload after the switch then runs a second time.
                            RefreshDataWithProgress(parentWindow);
                            service_control.configure_ha_services(m_TPFormView.GetServerName(), m_garvinix_config.BackendHAMode);
                        }
                            break;
                    }
                }
                RefreshDataWithProgress(parentWindow);
                if (m_IsEditSettingsCollapsed == false)
                {
                    RefreshListView();
                }
            }
        }

        public void RemoveEventHandler()
        {
            CVelvaVelNode scopeNode = (CVelvaVelNode)(m_TPFormView.ScopeNode);
            // A new delegate for the same target and method removes the subscription, since
            // delegates compare by target and method. Without this call the static event keeps
            // referencing this control.
            CVelvaVelNode.RefreshEvent -= new EventHandler (ControlRefresh);
        }

        protected void LISTVIEW_EditSetting_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // MultiSelect is off, so at most one row is selected; that selects the item menu
                // over the general settings menu.
                if (listView.SelectedItems.Count > 0)
                {
                    ContextMenu itemMenu = new MyContextMenu.ContextMenus(this).InitCMEditSettingsItem();
                    Point itemPoint = new Point(e.X, e.Y);
                    itemMenu.Show(listView, itemPoint);
                }
                else
                {
                    ContextMenu settingsMenu = new MyContextMenu.ContextMenus(this).InitCMEditSettings();
                    Point settingsPoint = new Point(e.X, e.Y);
                    settingsMenu.Show(listView, settingsPoint);
                }
            }
        }

        #region code for save and load - iscollapsed
        /// <summary>
        /// Writes 1 for expanded and 0 for collapsed as a DWORD under the per-server key. Called
        /// from Dispose; failures are logged only.
        /// </summary>
        private void SaveCollPanelStatus()
        {
            int collPanelStatus = 0;

            if (this.COLLPANEL_EditSettings.IsCollapsed == false)
            {
                collPanelStatus = 1;
            }
            try
            {
                Registry.CurrentUser.CreateSubKey(REGKEY_VelvaVelMMC + m_ServerName).SetValue(REGVAL_COLLPANELSTATUS,
                                                                                                collPanelStatus,
                                                                                                RegistryValueKind.DWord);
            }
            catch (Exception e)
            {
                CDbgLog.GetInstance().Log("CVelvaVelControl.cpp", 121, LogLevel.ERROR,
                                          "Save Collpanelstatus failed with error \"{0}\".",
                                          e.Message);
            }
        }

        /// <summary>
        /// A missing key is created and the panel expanded, so a server shown for the first time
        /// opens expanded.
        /// </summary>
        private void LoadCollPanelStatus()
        {
            byte[] test = null;
            try
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(REGKEY_VelvaVelMMC +
                                                                       m_ServerName);
                if (key == null)
                {
                    key = Registry.CurrentUser.CreateSubKey(REGKEY_VelvaVelMMC +
                                                                    m_ServerName);
                    COLLPANEL_EditSettings.Expand();
                    return;
                }

                // A missing value reads as null, which Convert.ToUInt32 turns into 0, giving
                // collapsed. A stored 1 gives bytes 1,0,0,0 on a little-endian machine, so bit 0
                // of the first byte is set and the panel expands.
                test = BitConverter.GetBytes(Convert.ToUInt32(key.GetValue(REGVAL_COLLPANELSTATUS)));

                if ((test[0] & 1) == 1)
                {
                    COLLPANEL_EditSettings.Expand();
                }
                else
                {
                    COLLPANEL_EditSettings.Collapse();
                }
            }
            catch (Exception e)
            {
                CDbgLog.GetInstance().Log("CVelvaVelControl.cpp", 154, LogLevel.ERROR,
                                          "Load Collpanelstatus failed with error \"{0}\".",
                                          e.Message);
            }
        }
        #endregion

        /// <summary>
        /// Wired to the control, the body panel and the collapsible panel, so a right click on the
        /// background opens the result pane menu.
        /// </summary>
        private void CVelvaVelControl_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                ContextMenu contextMenu = new MyContextMenu.ContextMenus(this).InitCMResultPane();
                Point p = new System.Drawing.Point(e.X, e.Y);
                contextMenu.Show((Control)sender, p);
            }
        }

        private void listView_ItemActivate(Object sender, System.EventArgs e)
        {
            // Activation (double-click or Enter on a row) opens the same dialog as the
            // EditSettings task.
            ShowEditSettingsDialog();
        }

        /// <summary>
        /// Also wired to the control's Click, Enter and Leave events. Keeps m_SelectedItem in step
        /// with the selection and moves selection off spacer rows.
        /// </summary>
        private void listView_SelChange(Object sender, System.EventArgs e)
        {
            if ((bool)(listView.Tag) == true)
            {
                ListView.SelectedListViewItemCollection selectedItems = listView.SelectedItems;
                foreach (ListViewItem item in selectedItems)
                {
                    if (item.SubItems.Count > 1)
                    {
                        if (String.IsNullOrEmpty(item.SubItems[2].Text))
                        {
                            item.Focused = false;
                            item.Selected = false;

                            // The first row is selected only if it has a value; in the HA-disabled
                            // layout its value column is empty, so nothing stays selected.
                            if (!String.IsNullOrEmpty(listView.Items[0].SubItems[2].Text))
                            {
                                //Focus auf den ersten setzen, kann auch ohne prop geklickt sein!!!
                                listView.Items[0].Focused = true;
                                listView.Items[0].Selected = true; 
                            }
                            m_SelectedItem = string.Empty;
                        }
                        else
                        {
                            m_SelectedItem = item.SubItems[2].Text;
                        }
                    }
                    else
                    {
                        m_SelectedItem = string.Empty;
                    }
                }
            }
        }

        private void listView_Resize(Object sender, System.EventArgs e)
        {
            // Reapplied on every resize, so the list is never smaller than 250 x 100 pixels.
            Size minSize = new Size(250, 100);
            listView.MinimumSize = minSize;
        }

        private void COLLPANEL_EditSettings_TaskClicked(CollapsiblePanel sender, CollapsiblePanel.Task task)
        {
            TaskTag id = (TaskTag)task.Tag;

            switch (id)
            {
                case TaskTag.EditSettings:
                    // If the dialog cannot be shown, the data is reloaded and the dialog tried
                    // once more; a second failure is only logged.
                    try
                    {
                        ShowEditSettingsDialog();
                    }
                    catch (Exception )
                    {
                        CDbgLog.GetInstance().Log("CVelvaVelControl.cpp", 721, LogLevel.WARNING, "Unable to edit settings! Trying to reload...");
                        try
                        {
                            this.Refresh();
                            ShowEditSettingsDialog();
                        }
                        catch (Exception ed)
                        {
                            CDbgLog.GetInstance().Log("CVelvaVelControl.cpp", 729, LogLevel.ERROR, "Unable to edit settings! {0}", ed.ToString());
                        }
                    }
                    break;

                case TaskTag.SendConfig:
                    ShowSendConfiguration();
                    break;

                case TaskTag.RestartService:
                    // Same steps as RestartService: 15 s timeout, then a list rebuild.
                    TimeSpan restart_timeout = TimeSpan.FromMilliseconds(15000) ;
                    service_control.restart_service(m_TPFormView.GetServerName(), "VelvaVel", restart_timeout);
                    RefreshListView();
                    break;

                case TaskTag.RefreshData:
                    this.Refresh();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Lays out the expanded panel. The task list gets the larger of its own width and 150 px
        /// scaled by DPI; the list takes the rest of the width less 20 px and sits 5 px below the
        /// panel header. E.g. at 144 DPI the minimum is 150 * 144 / 96 = 225 px.
        /// </summary>
        private void COLLPANEL_EditSettings_ItemsSizeChanged(CollapsiblePanel sender)
        {
            if (COLLPANEL_EditSettings.IsCollapsed == false)
            {
                //  width
                COLLPANEL_EditSettings.CustomTaskListWidth = 0;
                int calcDPIWidth = CalcDPI(150);

                calcDPIWidth = Math.Max(this.COLLPANEL_EditSettings.TaskListWidth, calcDPIWidth);

                this.COLLPANEL_EditSettings.CustomTaskListWidth = calcDPIWidth;

                //  height
                int bodyTop = PANEL_Body.Top;
                int height = -5 - COLLPANEL_EditSettings.PanelHeaderHeight - bodyTop;
                this.COLLPANEL_EditSettings.Height = this.Height + height;

                listView.Width = this.COLLPANEL_EditSettings.Width + (-20 - calcDPIWidth);
                listView.Top = 5 + COLLPANEL_EditSettings.PanelHeaderHeight;

                int bodyHeight = -5 - COLLPANEL_EditSettings.PanelHeaderHeight;
                listView.Height = COLLPANEL_EditSettings.Height + bodyHeight;
            }

            // The minimum width is scaled (430 px at 96 DPI) but the collapsed height of 26 is
            // not.
            Size pMinSize = new Size(CalcDPI(430), 26);
            COLLPANEL_EditSettings.MinimumSize = pMinSize;
        }

        /// <summary>
        /// Handles both Collapsed and Expanded. Stores the new state and, on expand, rebuilds the
        /// list under a wait cursor, because ControlRefresh skips the rebuild while collapsed.
        /// </summary>
        private void COLLPANEL_EditSettings_Collapsed(CollapsiblePanel sender)
        {
            m_IsEditSettingsCollapsed = COLLPANEL_EditSettings.IsCollapsed;
            if (COLLPANEL_EditSettings.IsCollapsed == false)
            {
                Cursor.Current = Cursors.WaitCursor;
                RefreshListView();
                Cursor.Current = Cursors.Default;
            }
        }
        private int CalcDPI(int value)
        {
            // Scales design pixels from 96 DPI to the screen DPI; e.g. at 120 DPI, 25 becomes
            // 31.25, which rounds to 31.
            return Convert.ToInt32( (float)((double)this.CreateGraphics().DpiX * value / 96.0) );
        }

        private void CVelvaVelControl_Resize(object sender, EventArgs e)
        {
            Size minSize = COLLPANEL_EditSettings.MinimumSize;
            // Below the panel's minimum width the panel is anchored top-left instead of resized;
            // otherwise it follows the control width less 25 px scaled.
            if (this.Width < minSize.Width)
            {
                COLLPANEL_EditSettings.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            }
            else
            {
                COLLPANEL_EditSettings.Width = this.Width - CalcDPI(25);
            }
            // When the control is shorter than the bottom of the description label, the header
            // fills the control. Otherwise it is docked at the top, the body starts 5 px below it
            // and takes the remaining height less 4 px, and the panel layout is redone.
            int bodyTop = DescriptionLBL.Height + DescriptionLBL.Top;
            if (this.Height < bodyTop)
            {
                PANEL_Header.Height = this.Height;
                PANEL_Header.Width = this.Width;
                PANEL_Header.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
            }
            else
            {
                PANEL_Header.Dock = DockStyle.Top;
                PANEL_Header.Height = this.DescriptionLBL.Bottom;
                PANEL_Body.Top = 5 + PANEL_Header.Height;
                int height = -4 - PANEL_Header.Height;
                PANEL_Body.Height = this.Height + height;

                this.COLLPANEL_EditSettings_ItemsSizeChanged(this.COLLPANEL_EditSettings);
            }
        }

        /// <summary>
        /// Creates a fresh worker with cancellation enabled. Cancellation is checked only after
        /// RefreshData returns, so a cancel marks the run as cancelled without stopping the
        /// loading.
        /// </summary>
        private void InitDataRefreshWorker()
        {
            m_RefreshDataWorker = null;
            m_RefreshDataWorker = new BackgroundWorker();

            m_RefreshDataWorker.DoWork += OnRefreshData_DoWork;
            m_RefreshDataWorker.RunWorkerCompleted += OnRefreshData_RunWorkerCompleted;
            m_RefreshDataWorker.ProgressChanged += OnRefreshData_ProgressChanged;
            m_RefreshDataWorker.WorkerReportsProgress = true;
            m_RefreshDataWorker.WorkerSupportsCancellation = true;

            m_DataRefreshCancelled = false;
        }

        /// <summary>
        /// Creates a new marquee-style progress form with localized texts and routes its cancel
        /// event to the current worker.
        /// </summary>
        private void InitRefreshProgressForm()
        {
            m_RefreshDataProgress = null;
            m_RefreshDataProgress = new FormProgress();
            m_RefreshDataProgress.Text = Localization.GetInstance().GetResourceString("MESSAGE_PROGRESS");
            m_RefreshDataProgress.MessageText = Localization.GetInstance().GetResourceString("MESSAGE_PROGRESS");
            m_RefreshDataProgress.TitleText = Localization.GetInstance().GetResourceString("PROGRESS_TITLE_REFRESH_DATA");
            m_RefreshDataProgress.ProgressBarStyle = ProgressBarStyle.Marquee;
            m_RefreshDataProgress.EnableButton = false;
            m_RefreshDataProgress.CancelButtonPressedEvent += OnFormProgress_CancelButtonPressedEvent;
        }

        private void OnRefreshData_DoWork(object sender, DoWorkEventArgs e)
        {
            RefreshData();

            if (m_RefreshDataWorker.CancellationPending == true)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Logs whether the run was cancelled and sets the progress form to 100.
        /// </summary>
        private void OnRefreshData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled == true)
            {
                CDbgLog.GetInstance().Log("CVelvaVelControl.cpp", 849, LogLevel.INFO, "Refresh data was cancelled.");
                m_DataRefreshCancelled = true;
            }
            else
            {
                CDbgLog.GetInstance().Log("CVelvaVelControl.cpp", 854, LogLevel.INFO, "Data refresh was successful.");
            }

            m_RefreshDataProgress.ProgressValue = 100;
        }

        private void OnRefreshData_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (m_RefreshDataProgress != null && e.UserState != null)
            {
                m_RefreshDataProgress.MessageText = e.UserState.ToString();
            }
        }

        private void OnFormProgress_CancelButtonPressedEvent(object sender, EventArgs e)
        {
            // Reads the field into a local once, so the null check and the CancelAsync call use
            // the same worker.
            BackgroundWorker refreshDataWorker = m_RefreshDataWorker;
            if (refreshDataWorker != null)
            {
                refreshDataWorker.CancelAsync();
            }
        }

        /// <summary>
        /// Builds the child controls. Both Expanded and Collapsed go to one handler, and the list's
        /// SelectedIndexChanged and the control's Click, Enter and Leave all go to
        /// listView_SelChange.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CVelvaVelControl));
            this.imageList1 = new ImageList(this.components);
            this.Header_Icon = new ColumnHeader();
            this.Header_Name = new ColumnHeader();
            this.Header_Values = new ColumnHeader();
            this.BTN_Focus = new Button();
            this.PANEL_Header = new Panel();
            this.DescriptionLBL = new Label();
            this.ComputerNameLBL = new Label();
            this.HeaderTextLBL = new Label();
            this.PANEL_Body = new Panel();
            this.COLLPANEL_EditSettings = new CollapsiblePanel();
            this.listView = new ListView();
            this.EditSettingsLBL = new Label();
            this.PANEL_Header.SuspendLayout();
            this.PANEL_Body.SuspendLayout();
            this.COLLPANEL_EditSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = Color.Fuchsia;
            this.imageList1.Images.SetKeyName(0, "pictureBox1.Image.16x16.bmp");
            // 
            // BTN_Focus
            // 
            resources.ApplyResources(this.BTN_Focus, "BTN_Focus");
            this.BTN_Focus.Name = "BTN_Focus";
            this.BTN_Focus.UseVisualStyleBackColor = true;
            // 
            // PANEL_Header
            // 
            resources.ApplyResources(this.PANEL_Header, "PANEL_Header");
            this.PANEL_Header.Controls.Add(this.DescriptionLBL);
            this.PANEL_Header.Controls.Add(this.ComputerNameLBL);
            this.PANEL_Header.Controls.Add(this.HeaderTextLBL);
            this.PANEL_Header.Name = "PANEL_Header";
            // 
            // DescriptionLBL
            // 
            resources.ApplyResources(this.DescriptionLBL, "DescriptionLBL");
            this.DescriptionLBL.MinimumSize = new Size(0, 53);
            this.DescriptionLBL.Name = "DescriptionLBL";
            // 
            // ComputerNameLBL
            // 
            resources.ApplyResources(this.ComputerNameLBL, "ComputerNameLBL");
            this.ComputerNameLBL.Name = "ComputerNameLBL";
            // 
            // HeaderTextLBL
            // 
            resources.ApplyResources(this.HeaderTextLBL, "HeaderTextLBL");
            this.HeaderTextLBL.MinimumSize = new Size(360, 20);
            this.HeaderTextLBL.Name = "HeaderTextLBL";
            // 
            // PANEL_Body
            // 
            resources.ApplyResources(this.PANEL_Body, "PANEL_Body");
            this.PANEL_Body.BackColor = SystemColors.Window;
            this.PANEL_Body.BorderStyle = BorderStyle.FixedSingle;
            this.PANEL_Body.Controls.Add(this.COLLPANEL_EditSettings);
            this.PANEL_Body.Name = "PANEL_Body";
            this.PANEL_Body.MouseUp += new MouseEventHandler(this.CVelvaVelControl_MouseUp);
            // 
            // COLLPANEL_EditSettings
            // 
            this.COLLPANEL_EditSettings.AdditionalGlyphImage = null;
            resources.ApplyResources(this.COLLPANEL_EditSettings, "COLLPANEL_EditSettings");
            this.COLLPANEL_EditSettings.AnimationDelay = 30u;
            this.COLLPANEL_EditSettings.BackColor = Color.Transparent;
            this.COLLPANEL_EditSettings.BoldText = "Settings";
            this.COLLPANEL_EditSettings.Controls.Add(this.listView);
            this.COLLPANEL_EditSettings.Controls.Add(this.EditSettingsLBL);
            this.COLLPANEL_EditSettings.CustomTaskListWidth = 0;
            this.COLLPANEL_EditSettings.GradientEnabled = false;
            this.COLLPANEL_EditSettings.HelpGlyphImage = ((Image)(resources.GetObject("COLLPANEL_EditSettings.HelpGlyphImage")));
            this.COLLPANEL_EditSettings.HelpText = "";
            this.COLLPANEL_EditSettings.MinimumSize = new Size(430, 26);
            this.COLLPANEL_EditSettings.Name = "COLLPANEL_EditSettings";
            this.COLLPANEL_EditSettings.NormalText = "";
            this.COLLPANEL_EditSettings.PanelBorder = CollapsiblePanel.PanelBorderStyle.NoBorder;
            this.COLLPANEL_EditSettings.ShowAnimation = false;
            this.COLLPANEL_EditSettings.ShowHelpGlyph = false;
            this.COLLPANEL_EditSettings.ItemsSizeChanged += new CollapsiblePanel.PanelItemsSizeChangedEventHandler(this.COLLPANEL_EditSettings_ItemsSizeChanged);
            this.COLLPANEL_EditSettings.Expanded += new CollapsiblePanel.PanelExpandedEventHandler(this.COLLPANEL_EditSettings_Collapsed);
            this.COLLPANEL_EditSettings.TaskClicked += new CollapsiblePanel.PanelTaskClickedEventHandler(this.COLLPANEL_EditSettings_TaskClicked);
            this.COLLPANEL_EditSettings.Collapsed += new CollapsiblePanel.PanelCollapsedEventHandler(this.COLLPANEL_EditSettings_Collapsed);
            this.COLLPANEL_EditSettings.MouseUp += new MouseEventHandler(this.CVelvaVelControl_MouseUp);
            // 
            // listView
            // 
            resources.ApplyResources(this.listView, "listView");
            this.listView.AccessibleRole = AccessibleRole.List;
            this.listView.BorderStyle = BorderStyle.FixedSingle;
            this.listView.Columns.AddRange(new ColumnHeader[] { this.Header_Icon, this.Header_Name, this.Header_Values });
            this.listView.FullRowSelect = true;
            this.listView.HeaderStyle = ColumnHeaderStyle.None;
            this.listView.HideSelection = false;
            this.listView.Items.AddRange(new ListViewItem[] {
                ((ListViewItem)(resources.GetObject("listView.Items")))});
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.SmallImageList = this.imageList1;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.ItemActivate += new EventHandler(this.listView_ItemActivate);
            this.listView.SelectedIndexChanged += new EventHandler(this.listView_SelChange);
            this.listView.MouseUp += new MouseEventHandler(this.LISTVIEW_EditSetting_MouseUp);
            this.listView.Resize += new EventHandler(this.listView_Resize);
            // 
            // EditSettingsLBL
            // 
            resources.ApplyResources(this.EditSettingsLBL, "EditSettingsLBL");
            this.EditSettingsLBL.Name = "EditSettingsLBL";
            // 
            // CVelvaVelControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.PANEL_Body);
            this.Controls.Add(this.PANEL_Header);
            this.Controls.Add(this.BTN_Focus);
            this.Name = "CVelvaVelControl";
            this.Click += new EventHandler(this.listView_SelChange);
            this.Enter += new EventHandler(this.listView_SelChange);
            this.Leave += new EventHandler(this.listView_SelChange);
            this.MouseUp += new MouseEventHandler(this.CVelvaVelControl_MouseUp);
            this.Resize += new EventHandler(this.CVelvaVelControl_Resize);
            this.PANEL_Header.ResumeLayout(false);
            this.PANEL_Header.PerformLayout();
            this.PANEL_Body.ResumeLayout(false);
            this.COLLPANEL_EditSettings.ResumeLayout(false);
            this.COLLPANEL_EditSettings.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Saves the panel state before the components are disposed; the finally block makes sure
        /// the base Dispose runs even if saving or disposing throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    SaveCollPanelStatus();
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
	}
}
