/*
 * Builds a settings page in code and moves values between it and its caller.
 * SetEditSettingsControlData fills the controls, and the change handlers wired in
 * InitializeComponent set the property page's Dirty flag. The Check and Get methods read the
 * edited values back. Port checks must pass before the port getters are called, because those
 * convert the text without validating it. Allowed IP addresses are edited one at a time through a
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using DalroTo.Common;

namespace DalroTo.VelmeBex.VelvaVelMMC
{
    /// <summary>
    /// The page of the settings sheet: HA mode, LPD port, health service mode and HTTP port, the
    /// allowed print queues (chosen from the installed printers) and the allowed IP addresses.
    /// Every edit marks the page dirty.
    /// </summary>
    public class EditSettingsControl : UserControl
    {
        /// <summary>
        /// The owning property page, whose Dirty flag every handler below sets to report unsaved
        /// edits.
        /// </summary>
        private readonly PropertyPage m_Page;
        private readonly string m_Server;
        private readonly Microsoft.ManagementConsole.Advanced.Console m_Console;

        private CheckBox CB_HAMode;
        private TextBox TB_LpdPort;
        private ComboBox CB_HealthMode;
        private TextBox TB_HttpPort;
        private CheckedListBox LB_Queues;
        private ListBox LB_Ips;
        private Button BTN_AddIp;
        private Button BTN_EditIp;
        private Button BTN_RemoveIp;

        public EditSettingsControl(PropertyPage page, string server, Microsoft.ManagementConsole.Advanced.Console console)
        {
            m_Page = page;
            m_Server = server;
            m_Console = console;
            InitializeComponent();
        }

        /// <summary>
        /// Looks up a localized string through the Localization singleton; an unknown id yields an
        /// empty label rather than an exception.
        /// </summary>
        private static string Text_(string id)
        {
            return Localization.GetInstance().GetResourceString(id);
        }

        /// <summary>
        /// The health mode combo gets its items in a fixed order, index 0 for control_local_nlb and
        /// index 1 for health_svc_http, and GetHealthSvcMode and SetEditSettingsControlData both
        /// rely on that order.
        /// </summary>
        private void InitializeComponent()
        {
            CB_HAMode = new CheckBox { Text = Text_("HA_MODE_LABEL"), Location = new Point(8, 8), Size = new Size(420, 22) };
            Label lpdLabel = new Label { Text = Text_("TCP_PORT"), Location = new Point(8, 40), Size = new Size(200, 20) };
            TB_LpdPort = new TextBox { Location = new Point(216, 38), Size = new Size(80, 20) };
            Label healthLabel = new Label { Text = Text_("HEALTH_SVC_MODE_LABEL"), Location = new Point(8, 68), Size = new Size(200, 20) };
            CB_HealthMode = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(216, 66), Size = new Size(212, 21) };
            CB_HealthMode.Items.Add(VelvaVelConfiguration.health_svc_mode_to_localized_string(VelvaVelConfiguration.health_service_modes.control_local_nlb));
            CB_HealthMode.Items.Add(VelvaVelConfiguration.health_svc_mode_to_localized_string(VelvaVelConfiguration.health_service_modes.health_svc_http));
            Label httpLabel = new Label { Text = Text_("HTTP_HEALTH_SVC_PORT_LABEL"), Location = new Point(8, 96), Size = new Size(200, 20) };
            TB_HttpPort = new TextBox { Location = new Point(216, 94), Size = new Size(80, 20) };
            Label queueLabel = new Label { Text = Text_("AUTH_PRINT_QUEUES"), Location = new Point(8, 126), Size = new Size(420, 20) };
            LB_Queues = new CheckedListBox { Location = new Point(8, 146), Size = new Size(420, 100), CheckOnClick = true };
            Label ipLabel = new Label { Text = Text_("AUTH_IP_ADDRESSES"), Location = new Point(8, 254), Size = new Size(420, 20) };
            LB_Ips = new ListBox { Location = new Point(8, 274), Size = new Size(320, 100) };
            BTN_AddIp = new Button { Text = Text_("BUTTON_ADD"), Location = new Point(336, 274), Size = new Size(92, 23) };
            BTN_EditIp = new Button { Text = Text_("BUTTON_EDIT"), Location = new Point(336, 302), Size = new Size(92, 23) };
            BTN_RemoveIp = new Button { Text = Text_("BUTTON_REMOVE"), Location = new Point(336, 330), Size = new Size(92, 23) };

            CB_HAMode.CheckedChanged += SetDirty;
            TB_LpdPort.TextChanged += SetDirty;
            TB_HttpPort.TextChanged += SetDirty;
            CB_HealthMode.SelectedIndexChanged += (s, e) =>
            {
                TB_HttpPort.Enabled = GetHealthSvcMode() == VelvaVelConfiguration.health_service_modes.health_svc_http;
                SetDirty(s, e);
            };
            LB_Queues.ItemCheck += SetDirty;
            BTN_AddIp.Click += (s, e) => EditIp(-1);
            BTN_EditIp.Click += (s, e) => EditIp(LB_Ips.SelectedIndex);
            LB_Ips.DoubleClick += (s, e) => EditIp(LB_Ips.SelectedIndex);
            BTN_RemoveIp.Click += (s, e) =>
            {
                if (LB_Ips.SelectedIndex >= 0)
                {
                    LB_Ips.Items.RemoveAt(LB_Ips.SelectedIndex);
                    SetDirty(s, e);
                }
            };

            Controls.AddRange(new Control[] { CB_HAMode, lpdLabel, TB_LpdPort, healthLabel, CB_HealthMode, httpLabel, TB_HttpPort,
                queueLabel, LB_Queues, ipLabel, LB_Ips, BTN_AddIp, BTN_EditIp, BTN_RemoveIp });
            Size = new Size(440, 390);
        }

        private void SetDirty(object sender, EventArgs e)
        {
            m_Page.Dirty = true;
        }

        /// <summary>
        /// Adds (index -1) or changes an allowed IP address through the address dialog.
        /// </summary>
        private void EditIp(int index)
        {
            ChangeIpAddressDialog dialog = new ChangeIpAddressDialog();
            // A non-negative index preloads the dialog with the current entry; the edit button
            // with nothing selected passes -1 and so behaves as add.
            if (index >= 0)
            {
                dialog.SetValue((string)LB_Ips.Items[index]);
            }
            // A cancelled dialog leaves the list and the Dirty flag untouched.
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            string address = dialog.GetValue();
            // An edit replaces the entry even if the new text duplicates another one, while an add
            // skips an exact duplicate.
            if (index >= 0)
            {
                LB_Ips.Items[index] = address;
            }
            else if (!LB_Ips.Items.Contains(address))
            {
                LB_Ips.Items.Add(address);
            }
            m_Page.Dirty = true;
        }

        /// <summary>
        /// Fills the page; queues, ips and installedQueues may be null. The installed printers are
        /// offered as queues, those allowed now are checked.
        /// </summary>
        public void SetEditSettingsControlData(bool haEnabled, string lpdPort, VelvaVelConfiguration.health_service_modes healthMode,
            string httpPort, string[] queues, string[] ips, List<string> installedQueues)
        {
            CB_HAMode.Checked = haEnabled;
            TB_LpdPort.Text = lpdPort;
            CB_HealthMode.SelectedIndex = healthMode == VelvaVelConfiguration.health_service_modes.health_svc_http ? 1 : 0;
            TB_HttpPort.Text = httpPort;
            LB_Queues.Items.Clear();
            // Union keeps the installed printers in order, then appends allowed queues that are
            // not installed, without duplicates; installed {A, B} with allowed {B, C} gives A
            // unchecked, B checked and C checked.
            foreach (string queue in (installedQueues ?? new List<string>()).Union(queues ?? new string[0]))
            {
                LB_Queues.Items.Add(queue, queues != null && queues.Contains(queue));
            }
            LB_Ips.Items.Clear();
            LB_Ips.Items.AddRange(ips ?? new string[0]);
            // Cleared last because the assignments above raise change handlers that set Dirty.
            m_Page.Dirty = false;
        }

        /// <summary>
        /// Focuses the entry that shows the value selected in the result pane.
        /// </summary>
        public void SetFocus(string selectedValue)
        {
            if (string.IsNullOrEmpty(selectedValue))
                return;
            // Matches are tried as IP entry, then queue, then HTTP port text; any other value
            // focuses the LPD port box.
            if (LB_Ips.Items.Contains(selectedValue))
                LB_Ips.SelectedItem = selectedValue;
            else if (LB_Queues.Items.Contains(selectedValue))
                LB_Queues.SelectedItem = selectedValue;
            else if (selectedValue == TB_HttpPort.Text)
                TB_HttpPort.Select();
            else
                TB_LpdPort.Select();
        }

        private bool CheckPort(TextBox box, bool showMessage)
        {
            int port;
            // Valid ports are 1 to 65535, so "0", "70000" or "abc" fail, and focus moves to the
            // box whether or not the message is shown.
            if (int.TryParse(box.Text, out port) && port > 0 && port <= 65535)
                return true;
            if (showMessage)
            {
                MessageBox.Show(Text_("INVALID_PORT"), Text_("MESSAGEBOX_Header"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            box.Focus();
            return false;
        }

        public bool CheckLpdListenPort(bool showMessage)
        {
            return CheckPort(TB_LpdPort, showMessage);
        }

        public bool CheckHttpListenPort(bool showMessage)
        {
            return CheckPort(TB_HttpPort, showMessage);
        }

        public VelvaVelConfiguration.backend_ha_modes GetBackendHAMode()
        {
            return CB_HAMode.Checked ? VelvaVelConfiguration.backend_ha_modes.enabled : VelvaVelConfiguration.backend_ha_modes.disabled;
        }

        public VelvaVelConfiguration.health_service_modes GetHealthSvcMode()
        {
            return CB_HealthMode.SelectedIndex == 1 ? VelvaVelConfiguration.health_service_modes.health_svc_http : VelvaVelConfiguration.health_service_modes.control_local_nlb;
        }

        public int GetLpdListenPort()
        {
            // Convert.ToInt32 throws on text that is not a number, so CheckLpdListenPort should
            // pass first.
            return Convert.ToInt32(TB_LpdPort.Text);
        }

        public int GetHttpListenPort()
        {
            return Convert.ToInt32(TB_HttpPort.Text);
        }

        public string[] GetAllowedQueueNames()
        {
            return LB_Queues.CheckedItems.Cast<string>().ToArray();
        }

        public string[] GetAllowedIps()
        {
            return LB_Ips.Items.Cast<string>().ToArray();
        }
    }
}
