/*
 * Builds three Windows Forms context menus for the gateway control and routes their clicks back to
 * the CTPVCControl given at construction. The item menu offers properties and refresh, the
 * settings menu offers sending the configuration, restarting the service and refresh, and the
 * result-pane menu combines properties, send, restart and a refresh that goes through the owning
 * scope node. Menu items live in fields that each Init method reassigns, so after several Init
 * calls the fields point at the items of the menu built last, while earlier menus keep their own
 * items and handlers.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using ApplicationShared = DalroTo.Common.ApplicationShared;

namespace DalroTo.VelmeBex.VALVORA.MyContextMenu 
{
	public class ContextMenus
	{
		/// <summary>
		/// Target of every click handler; set once by the constructor and dereferenced on each
		/// click.
		/// </summary>
		private CTPVCControl m_Control = null;

		private System.Windows.Forms.ContextMenu CM_EditSettingsItem = null;
		private System.Windows.Forms.MenuItem CMI_EditSettingsItemProperties = null;
		private System.Windows.Forms.MenuItem CMI_EditSettingsItemRefresh = null;
		
		private System.Windows.Forms.ContextMenu CM_EditSettings = null;
		private System.Windows.Forms.MenuItem CMI_EditSettingsSendConfiguration = null;
		private System.Windows.Forms.MenuItem CMI_EditSettingsRestartService = null;
		private System.Windows.Forms.MenuItem CMI_EditSettingsRefresh = null;

		private System.Windows.Forms.ContextMenu CM_ResultPane = null;
		private System.Windows.Forms.MenuItem CMI_ResultPaneRefresh = null;
		
		/// <summary>
		/// Separator field that InitCMEditSettingsItem and InitCMEditSettings each replace with a
		/// new item before adding it to their menu.
		/// </summary>
		private System.Windows.Forms.MenuItem CMI_Separator = null;


		public ContextMenus(CTPVCControl control)
		{
			m_Control = control;
		}


		#region Init-methods
		/// <summary>
		/// Builds a new menu on each call, with Properties, a separator, then Refresh, and returns
		/// it for the caller to attach.
		/// </summary>
		public System.Windows.Forms.ContextMenu InitCMEditSettingsItem()
		{
			this.CM_EditSettingsItem = new System.Windows.Forms.ContextMenu();
			
			this.CMI_EditSettingsItemProperties = new System.Windows.Forms.MenuItem();
			this.CMI_EditSettingsItemRefresh = new System.Windows.Forms.MenuItem();
			this.CMI_Separator = new System.Windows.Forms.MenuItem { Text = "-" };
			

			// The array order fixes the positions; the Index values set below (0 for properties, 2
			// for refresh, separator at 1) repeat it, so both must change together.
			this.CM_EditSettingsItem.MenuItems.AddRange(
				new System.Windows.Forms.MenuItem[]{
				this.CMI_EditSettingsItemProperties,
				this.CMI_Separator,
				this.CMI_EditSettingsItemRefresh
			}
			);
			

			//EditSettingsItemProperties
			this.CMI_EditSettingsItemProperties.Index = 0;
			this.CMI_EditSettingsItemProperties.Name = "EditSettingsItemProperties";
			this.CMI_EditSettingsItemProperties.Text = Localization.GetInstance().GetResourceString("CONTEXTMENU_EditSettingsItemProperties");
			this.CMI_EditSettingsItemProperties.Click += new System.EventHandler(this.EditSettingsItemProperties_Click);

			//EditSettingsItemRefresh
			this.CMI_EditSettingsItemRefresh.Index = 2;
			this.CMI_EditSettingsItemRefresh.Name = "EditSettingsItemRefresh";
			this.CMI_EditSettingsItemRefresh.Text = Localization.GetInstance().GetResourceString("CONTEXTMENU_EditSettingsItemRefresh");
			this.CMI_EditSettingsItemRefresh.Click += new System.EventHandler(this.EditSettingsItemRefresh_Click);

			return this.CM_EditSettingsItem;
		}

		/// <summary>
		/// Builds a new menu with send configuration, restart service, a separator, then refresh.
		/// </summary>
		public System.Windows.Forms.ContextMenu InitCMEditSettings()
		{
			this.CM_EditSettings = new System.Windows.Forms.ContextMenu();
			
			this.CMI_EditSettingsSendConfiguration = new System.Windows.Forms.MenuItem();
			this.CMI_EditSettingsRestartService = new System.Windows.Forms.MenuItem();
			this.CMI_EditSettingsRefresh = new System.Windows.Forms.MenuItem();
			this.CMI_Separator = new System.Windows.Forms.MenuItem { Text = "-" };
			
			// The Index values set below are 0, 1 and 3 with the separator at 2, matching this
			// array.
			this.CM_EditSettings.MenuItems.AddRange(
				new System.Windows.Forms.MenuItem[]{
				this.CMI_EditSettingsSendConfiguration,
				this.CMI_EditSettingsRestartService,
				this.CMI_Separator,
				this.CMI_EditSettingsRefresh
			}
			);
			

			//CMI_EditSettingsSendConfiguration
			this.CMI_EditSettingsSendConfiguration.Index = 0;
			this.CMI_EditSettingsSendConfiguration.Name = "EditSettingsSendConfiguration";
			this.CMI_EditSettingsSendConfiguration.Text = Localization.GetInstance().GetResourceString("CONTEXTMENU_EditSettingsSendConfiguration");
			this.CMI_EditSettingsSendConfiguration.Click += new System.EventHandler(this.EditSettingsSendConfiguration_Click);

			//CMI_EditSettingsRestartService
			this.CMI_EditSettingsRestartService.Index = 1;
			this.CMI_EditSettingsRestartService.Name = "EditSettingsRestartService";
			this.CMI_EditSettingsRestartService.Text = Localization.GetInstance().GetResourceString("CONTEXTMENU_EditSettingsRestartService");
			this.CMI_EditSettingsRestartService.Click += new System.EventHandler(this.EditSettingsRestartService_Click);

			//CMI_EditSettingsRefresh
			this.CMI_EditSettingsRefresh.Index = 3;
			this.CMI_EditSettingsRefresh.Name = "EditSettingsRefresh";
			this.CMI_EditSettingsRefresh.Text = Localization.GetInstance().GetResourceString("CONTEXTMENU_EditSettingsItemRefresh");
			// Wired to the same handler as the item menu's refresh, so both call the control's
			// Refresh.
			this.CMI_EditSettingsRefresh.Click += new System.EventHandler(this.EditSettingsItemRefresh_Click);

			return this.CM_EditSettings;
		}

		/// <summary>
		/// Builds the menu by appending in order without Index values: properties, separator, send,
		/// restart, separator, refresh. Its separators are created inline and not kept in fields.
		/// </summary>
		public System.Windows.Forms.ContextMenu InitCMResultPane()
		{
			this.CM_ResultPane = new System.Windows.Forms.ContextMenu();
			
			//EditSettingsItemProperties
			this.CMI_EditSettingsItemProperties = new System.Windows.Forms.MenuItem();
			this.CMI_EditSettingsItemProperties.Name = "EditSettingsItemProperties";
			this.CMI_EditSettingsItemProperties.Text = Localization.GetInstance().GetResourceString("CONTEXTMENU_EditSettingsItemProperties");
			this.CMI_EditSettingsItemProperties.Click += new System.EventHandler(this.EditSettingsItemProperties_Click);
			this.CM_ResultPane.MenuItems.Add(this.CMI_EditSettingsItemProperties);			
			this.CM_ResultPane.MenuItems.Add(new MenuItem("-"));

			// CMI_EditSettingsSendConfiguration		
			this.CMI_EditSettingsSendConfiguration = new System.Windows.Forms.MenuItem();
			this.CMI_EditSettingsSendConfiguration.Name = "EditSettingsSendConfiguration";
			this.CMI_EditSettingsSendConfiguration.Text = Localization.GetInstance().GetResourceString("CONTEXTMENU_EditSettingsSendConfiguration");
			this.CMI_EditSettingsSendConfiguration.Click += new System.EventHandler(this.EditSettingsSendConfiguration_Click);
			this.CM_ResultPane.MenuItems.Add(this.CMI_EditSettingsSendConfiguration);
			
			// CMI_EditSettingsRestartService
			this.CMI_EditSettingsRestartService = new System.Windows.Forms.MenuItem();
			this.CMI_EditSettingsRestartService.Name = "EditSettingsRestartService";
			this.CMI_EditSettingsRestartService.Text = Localization.GetInstance().GetResourceString("CONTEXTMENU_EditSettingsRestartService");
			this.CMI_EditSettingsRestartService.Click += new System.EventHandler(this.EditSettingsRestartService_Click);
			this.CM_ResultPane.MenuItems.Add(this.CMI_EditSettingsRestartService);			
			this.CM_ResultPane.MenuItems.Add(new MenuItem("-"));
	
			//CMI_ResultPaneRefresh
			this.CMI_ResultPaneRefresh = new System.Windows.Forms.MenuItem();
			this.CMI_ResultPaneRefresh.Name = "ResultPaneRefresh";
			this.CMI_ResultPaneRefresh.Text = Localization.GetInstance().GetResourceString("CONTEXTMENU_ResultPaneRefresh");
			// Unlike the other refresh entries, this one raises the scope node's RefreshEvent
			// instead of calling the control's Refresh.
			this.CMI_ResultPaneRefresh.Click += new System.EventHandler(this.ResultPaneRefresh_Click);
			this.CM_ResultPane.MenuItems.Add(this.CMI_ResultPaneRefresh);

			return this.CM_ResultPane;
		}
		#endregion

		#region Eventhandler REGION
		private void EditSettingsItemProperties_Click(object sender, System.EventArgs e)
		{
			m_Control.ShowEditSettingsDialog();
		}

		private void EditSettingsItemRefresh_Click(object sender, System.EventArgs e)
		{
			m_Control.Refresh();
		}

		private void EditSettingsSendConfiguration_Click(object sender, System.EventArgs e)
		{
			m_Control.ShowSendConfiguration();
		}
		
		private void EditSettingsRestartService_Click(object sender, System.EventArgs e)
		{
			// The wait cursor stays up while ShowRestartService runs and is set back to the
			// default once it returns.
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			m_Control.ShowRestartService();
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
		}

		/// <summary>
		/// Reaches the node through the control's form view; the cast requires that view's scope
		/// node to be a CTPVCNode, and since RefreshEvent is static, every subscriber receives it.
		/// </summary>
		private void ResultPaneRefresh_Click(object sender, System.EventArgs e)
		{
			((CTPVCNode)m_Control.m_TPFormView.ScopeNode).TriggerRefreshEvent();
		}
		#endregion
	}
}
