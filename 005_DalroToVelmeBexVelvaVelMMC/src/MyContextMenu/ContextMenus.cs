/*
 * Builds the three right-click menus of the form view and routes their clicks to the owning
 * control. Each Init method creates new MenuItem objects and overwrites the shared fields,
 * including the single CMI_Separator field. Calling one Init method therefore repoints item fields
 * another one set earlier, while menus already returned keep their own items. The handlers for
 * properties, send configuration, restart and item refresh call the control directly, whereas the
 * result-pane refresh goes through the node's static RefreshEvent.
 */
using System;
using System.Windows.Forms;


using DalroTo.Common;


using Microsoft.ManagementConsole;


namespace DalroTo.VelmeBex.VelvaVelMMC.MyContextMenu
{
    
	public class ContextMenus
	{
        /// <summary>
        /// The control every handler calls into; it has to be set before InitCMResultPane runs,
        /// since that method reads its HA mode.
        /// </summary>
        private CVelvaVelControl m_Control;
        private System.Windows.Forms.ContextMenu CM_EditSettingsItem;
        private System.Windows.Forms.MenuItem CMI_EditSettingsItemProperties;
        private System.Windows.Forms.MenuItem CMI_EditSettingsItemRefresh;
        private System.Windows.Forms.ContextMenu CM_EditSettings;
        private System.Windows.Forms.MenuItem CMI_EditSettingsSendConfiguration;
        private System.Windows.Forms.MenuItem CMI_EditSettingsRestartService;
        private System.Windows.Forms.MenuItem CMI_EditSettingsRefresh;
        private System.Windows.Forms.ContextMenu CM_ResultPane;
        private System.Windows.Forms.MenuItem CMI_ResultPaneRefresh;
        /// <summary>
        /// One field shared by the item menu and the settings menu; each of those Init calls
        /// replaces it with a new separator.
        /// </summary>
        private System.Windows.Forms.MenuItem CMI_Separator;

        public ContextMenus(CVelvaVelControl control)
		{
            m_Control = control;
		}

        public System.Windows.Forms.ContextMenu InitCMEditSettingsItem()
		{
            // Because new objects are created on each call, a second call leaves earlier returned
            // menus intact but points these fields at the new items.
            CM_EditSettingsItem = new System.Windows.Forms.ContextMenu();
            CMI_EditSettingsItemProperties = new System.Windows.Forms.MenuItem();
            CMI_EditSettingsItemRefresh = new System.Windows.Forms.MenuItem();
            this.CMI_Separator = new System.Windows.Forms.MenuItem();
            this.CMI_Separator.Text = "-";

            // Array order sets display order (properties, separator, refresh); the Index values
            // set below, 0 and 2, match these positions, so they don't reorder anything.
            this.CM_EditSettingsItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { 
            this.CMI_EditSettingsItemProperties,
            this.CMI_Separator,
            this.CMI_EditSettingsItemRefresh});

            // 
            // CMI_EditSettingsItemProperties
            // 
            this.CMI_EditSettingsItemProperties.Index = 0;
            this.CMI_EditSettingsItemProperties.Name = "EditSettingsItemProperties";
            this.CMI_EditSettingsItemProperties.Text = Localization.GetInstance().GetResourceString("CONTEXTMENU_EditSettingsItemProperties");
            // The handler is attached to a freshly created item, so a repeated call never attaches
            // it twice to the same object.
            this.CMI_EditSettingsItemProperties.Click += new System.EventHandler(this.EditSettingsItemProperties_Click);
            // 
            // CMI_EditSettingsItemRefresh
            // 
            this.CMI_EditSettingsItemRefresh.Index = 2;
            this.CMI_EditSettingsItemRefresh.Name = "EditSettingsItemRefresh";
            this.CMI_EditSettingsItemRefresh.Text = Localization.GetInstance().GetResourceString("CONTEXTMENU_EditSettingsItemRefresh");
            this.CMI_EditSettingsItemRefresh.Click += new System.EventHandler(this.EditSettingsItemRefresh_Click);


			return CM_EditSettingsItem;
		}

        public System.Windows.Forms.ContextMenu InitCMEditSettings()
		{
            CM_EditSettings = new System.Windows.Forms.ContextMenu();
            CMI_EditSettingsSendConfiguration = new System.Windows.Forms.MenuItem();
            CMI_EditSettingsRestartService = new System.Windows.Forms.MenuItem();
            CMI_EditSettingsRefresh = new System.Windows.Forms.MenuItem();
            this.CMI_Separator = new System.Windows.Forms.MenuItem();
            this.CMI_Separator.Text = "-";

            // Display order is send configuration, restart, separator, refresh, which the Index
            // values 0, 1 and 3 below match.
            this.CM_EditSettings.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.CMI_EditSettingsSendConfiguration,
            this.CMI_EditSettingsRestartService,
            this.CMI_Separator,
            this.CMI_EditSettingsRefresh});

            // 
            // CMI_EditSettingsSendConfiguration
            // 
            this.CMI_EditSettingsSendConfiguration.Index = 0;
            this.CMI_EditSettingsSendConfiguration.Name = "EditSettingsSendConfiguration";
            this.CMI_EditSettingsSendConfiguration.Text = Localization.GetInstance().GetResourceString("CONTEXTMENU_EditSettingsSendConfiguration");
            this.CMI_EditSettingsSendConfiguration.Click += new System.EventHandler(this.EditSettingsSendConfiguration_Click);
            // 
            // CMI_EditSettingsRestartService
            // 
            this.CMI_EditSettingsRestartService.Index = 1;
            this.CMI_EditSettingsRestartService.Name = "EditSettingsRestartService";
            this.CMI_EditSettingsRestartService.Text = Localization.GetInstance().GetResourceString("CONTEXTMENU_EditSettingsRestartService");
            // This restart entry leaves Enabled at its default, so unlike the result-pane entry it
            // is clickable in any HA mode.
            this.CMI_EditSettingsRestartService.Click += new System.EventHandler(this.EditSettingsRestartService_Click);
            // 
            // CMI_EditSettingsRefresh
            // 
            this.CMI_EditSettingsRefresh.Index = 3;
            this.CMI_EditSettingsRefresh.Name = "EditSettingsRefresh";
            // Reuses the item-refresh text resource and handler, so this entry behaves exactly
            // like Refresh on the item menu.
            this.CMI_EditSettingsRefresh.Text = Localization.GetInstance().GetResourceString("CONTEXTMENU_EditSettingsItemRefresh");
            this.CMI_EditSettingsRefresh.Click += new System.EventHandler(this.EditSettingsItemRefresh_Click);

            
			return CM_EditSettings;
		}

		
        public System.Windows.Forms.ContextMenu InitCMResultPane()
        {
            // Items are added one at a time, so the order of the Add calls is the display order:
            // properties, separator, send configuration, restart, separator, refresh.
            CM_ResultPane = new System.Windows.Forms.ContextMenu();

            // 
            // CMI_EditSettingsItemProperties
            // 
            this.CMI_EditSettingsItemProperties = new System.Windows.Forms.MenuItem();
            this.CMI_EditSettingsItemProperties.Name = "EditSettingsItemProperties";
            this.CMI_EditSettingsItemProperties.Text = Localization.GetInstance().GetResourceString("CONTEXTMENU_EditSettingsItemProperties");
            this.CMI_EditSettingsItemProperties.Click += new System.EventHandler(this.EditSettingsItemProperties_Click);
            CM_ResultPane.MenuItems.Add(this.CMI_EditSettingsItemProperties);
            // 
            // CMI_Separator 1
            // 
            CM_ResultPane.MenuItems.Add(new System.Windows.Forms.MenuItem("-"));
            // 
            // CMI_EditSettingsSendConfiguration
            // 
            this.CMI_EditSettingsSendConfiguration = new System.Windows.Forms.MenuItem();
            this.CMI_EditSettingsSendConfiguration.Name = "EditSettingsSendConfiguration";
            this.CMI_EditSettingsSendConfiguration.Text = Localization.GetInstance().GetResourceString("CONTEXTMENU_EditSettingsSendConfiguration");
            this.CMI_EditSettingsSendConfiguration.Click += new System.EventHandler(this.EditSettingsSendConfiguration_Click);
            CM_ResultPane.MenuItems.Add(this.CMI_EditSettingsSendConfiguration);
            // 
            // CMI_EditSettingsRestartService
            // 
            this.CMI_EditSettingsRestartService = new System.Windows.Forms.MenuItem();
            this.CMI_EditSettingsRestartService.Name = "EditSettingsRestartService";
            this.CMI_EditSettingsRestartService.Text = Localization.GetInstance().GetResourceString("CONTEXTMENU_EditSettingsRestartService");
            this.CMI_EditSettingsRestartService.Click += new System.EventHandler(this.EditSettingsRestartService_Click);
            // The enabled state is fixed when the menu is built. If the HA mode changes
            // afterwards, the entry keeps its old state until InitCMResultPane runs again.
            this.CMI_EditSettingsRestartService.Enabled = (m_Control.GetBackendHAMode() == VelvaVelConfiguration.backend_ha_modes.enabled);
            CM_ResultPane.MenuItems.Add(this.CMI_EditSettingsRestartService);
            // 
            // CMI_Separator 2
            // 
            CM_ResultPane.MenuItems.Add(new System.Windows.Forms.MenuItem("-"));
            // 
            // CMI_ResultPaneRefresh 
            // 
            this.CMI_ResultPaneRefresh = new System.Windows.Forms.MenuItem();
            this.CMI_ResultPaneRefresh.Name = "ResultPaneRefresh";
            // Uses its own text resource, unlike the refresh entries on the other two menus.
            this.CMI_ResultPaneRefresh.Text = Localization.GetInstance().GetResourceString("CONTEXTMENU_ResultPaneRefresh");
            // Unlike the other refresh entries, this one does not call m_Control.Refresh but
            // raises RefreshEvent through the node.
            this.CMI_ResultPaneRefresh.Click += new System.EventHandler(this.ResultPaneRefresh_Click);
            CM_ResultPane.MenuItems.Add(this.CMI_ResultPaneRefresh);
            

            return CM_ResultPane;
        }

        private void EditSettingsItemProperties_Click(object sender, System.EventArgs e)
        {
            // The properties entries on the item menu and the result-pane menu both land here.
            m_Control.ShowEditSettingsDialog();
        }

        private void EditSettingsItemRefresh_Click(object sender, System.EventArgs e)
        {
            // Refresh from the item menu and the settings menu both end here, calling the control
            // directly instead of raising RefreshEvent.
            m_Control.Refresh();

        }
        private void EditSettingsSendConfiguration_Click(object sender, System.EventArgs e)
        {
            m_Control.ShowSendConfiguration();
        }
        private void EditSettingsRestartService_Click(object sender, System.EventArgs e)
        {
            // The wait cursor shows for as long as the RestartService call takes to return, then
            // the default cursor is restored.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            m_Control.RestartService();
            
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }
        private void ResultPaneRefresh_Click(object sender, System.EventArgs e)
        {
            // Assumes the control's form view is an MMC View whose scope node is a
            // CVelvaVelNode; otherwise the cast throws.
            CVelvaVelNode scopeNode = (CVelvaVelNode)((Microsoft.ManagementConsole.View)m_Control.m_TPFormView).ScopeNode;

            // A null calling window marks the event as not coming from a property sheet; this
            // overload requests refresh_configuration.
            scopeNode.TriggerRefreshEvent(null);
        }
    }
}
