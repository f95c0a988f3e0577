/*
 * Property page for editing the service settings. The constructor keeps the currently configured
 * values and installs an EditSettingsControl as the page's control. OnInitialize loads those
 * values into the control and focuses the selected item. OnApply, which OK also uses, validates
 * the edits, stores a new configuration and tells the node to refresh, restart or reconfigure the
 * services. The kept constructor values are the baseline that OnApply compares against to choose
 * among these three.
 */
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DalroTo.Common;

namespace DalroTo.VelmeBex.VelvaVelMMC
{
    public class SettingsPropPage : PropertyPage
    {
        private EditSettingsControl editSettingsControl;

        public string m_server;

        string m_SelectedItem;

        /// <summary>
        /// OnApply compares the values edited on the page with these values from when the page was
        /// opened.
        /// </summary>
        VelvaVelConfiguration.backend_ha_modes m_backend_ha_mode;
        string m_LpdPort;
        VelvaVelConfiguration.health_service_modes m_health_svc_mode;
        string m_HttpHealthSvcPort;
        string[] m_AllowedQueueNames;
        string[] m_AllowedIpAddresses;
        private List<String> m_InstalledQueues;
        private Microsoft.ManagementConsole.Advanced.Console m_Console;
        private CVelvaVelNode m_VelvaVelNode;

        public SettingsPropPage(string server, string selectedItem,
            VelvaVelConfiguration.backend_ha_modes ha_mode, string lpd_port, 
            VelvaVelConfiguration.health_service_modes health_svc_mode, string http_port, 
            string[] allowed_queues, string[] allowed_ips, List<String> installed_queues,
            Microsoft.ManagementConsole.Advanced.Console console, CVelvaVelNode node)
        {
            this.m_server = server;
            this.m_SelectedItem = selectedItem;
            this.m_backend_ha_mode = ha_mode;
            this.m_LpdPort = lpd_port;
            this.m_health_svc_mode = health_svc_mode;
            this.m_HttpHealthSvcPort = http_port;
            this.m_AllowedQueueNames = allowed_queues;
            this.m_AllowedIpAddresses = allowed_ips;
            this.m_InstalledQueues = installed_queues;
            this.m_Console = console;
            this.m_VelvaVelNode = node;

            Title = Localization.GetInstance().GetResourceString("GROUP_NAME");
            editSettingsControl = new EditSettingsControl(this, this.m_server, m_Console);
            Control = editSettingsControl;
        }

        protected override void OnCancel()
        {
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // The control takes a flag, not the mode enum, so any mode other than enabled shows as
            // off.
            bool is_ha_enabled = m_backend_ha_mode == VelvaVelConfiguration.backend_ha_modes.enabled ? true : false;
            editSettingsControl.SetEditSettingsControlData(is_ha_enabled, m_LpdPort,
                m_health_svc_mode, m_HttpHealthSvcPort, m_AllowedQueueNames, 
                m_AllowedIpAddresses, m_InstalledQueues);
            editSettingsControl.SetFocus(m_SelectedItem);
        }

        protected override bool OnApply()
        {
            // This is the default when nothing changed, or when only the queue and address lists
            // changed: the node is just asked to refresh its configuration.
            HAControlEventArgs.operation operation = HAControlEventArgs.operation.refresh_configuration;

            if (Dirty)
            {
                // Both ports are validated before anything is written; if either fails, the sheet
                // stays open and nothing is stored.
                if (!editSettingsControl.CheckLpdListenPort(true))
                    return false; // focus already has been set by editSettingsControl

                if (!editSettingsControl.CheckHttpListenPort(true))
                    return false; // focus already has been set by editSettingsControl

                // A fresh configuration for the same server; every field the page edits is filled
                // from the control before it is stored.
                VelvaVelConfiguration config = new VelvaVelConfiguration(m_server);

                // The most disruptive change wins: a changed HA mode needs the services
                // configured; otherwise a changed health mode or port needs a restart. Ports
                // compare as numbers, so a stored "515" against an edited 515 counts as unchanged.
                if (m_backend_ha_mode != editSettingsControl.GetBackendHAMode())
                    operation = HAControlEventArgs.operation.configure_services;
                else if 
                    (m_health_svc_mode != editSettingsControl.GetHealthSvcMode() ||
                    Convert.ToInt32(m_LpdPort) != editSettingsControl.GetLpdListenPort() ||
                    Convert.ToInt32(m_HttpHealthSvcPort) != editSettingsControl.GetHttpListenPort())
                        operation = HAControlEventArgs.operation.restart_services;


                // The new configuration starts with empty lists (LoadDefaults), so the queues and
                // addresses edited on the page replace the stored ones.
                if (config.TargetPrinterQueues == null)
                    config.TargetPrinterQueues = new List<String>();

                config.BackendHAMode = editSettingsControl.GetBackendHAMode();
                config.GarvinixListenPort = editSettingsControl.GetLpdListenPort();
                config.HealthSvcMode = editSettingsControl.GetHealthSvcMode();
                config.HttpHealthSvcPort = editSettingsControl.GetHttpListenPort();
                config.TargetPrinterQueues.AddRange(editSettingsControl.GetAllowedQueueNames());
                config.AllowedIpAddresses.AddRange(editSettingsControl.GetAllowedIps());
                // Auto-delete is switched on every time this page saves; the page has no control
                // for it.
                config.AutoDeleteJobs = true;

                // If storing fails, an error box is shown and the failure is logged; returning
                // false keeps the sheet open and sends no refresh event.
                bool storageConfig = config.StoreConfig(true);
                if (!storageConfig)
                {
                    MessageBox.Show(Localization.GetInstance().GetResourceString("FAIL_WRITE_DATA"), Localization.GetInstance().GetResourceString("MESSAGEBOX_Header"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    CDbgLog.GetInstance().Log("SettingsPropPage.cpp", 111, LogLevel.error, "Failed to store configuration.");
                    return false;
                }
            }

            // Also reached when nothing was dirty, so Apply or OK without edits still triggers a
            // configuration refresh.
            m_VelvaVelNode.TriggerRefreshEvent(ParentSheet, operation);
            return true;
        }

        protected override bool OnOK()
        {
            // OK runs the same validation and storing as Apply; returning false keeps the sheet
            // open.
            return OnApply();
        }

        protected override bool QueryCancel()
        {
            return true;
        }

        protected override void OnDestroy()
        {
        }
    }
}
