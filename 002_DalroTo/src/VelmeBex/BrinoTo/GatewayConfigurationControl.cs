/*
 * Builds a property-page panel for editing a gateway's two TCP ports and a list of allowed
 * print-server IP addresses, and moves those values between WMI and the page. The constructor
 * creates the controls and a WMIMethods for the given server. SetGatewayConfigurationData fills
 * the boxes and list from the setup data, and GetServerConnectionPort, GetClientConnectionPort and
 * GetIPList read the edited values back. User edits set Dirty on the owning PropertyPage, and a
 * successful load clears it again.
 */
namespace Dalroto.VelmeBex.BrinoTo
{
    using Microsoft.ManagementConsole;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class GatewayConfigurationControl : UserControl
    {
        /// <summary>
        /// Owning page whose Dirty flag tracks unsaved edits; it is assigned in the constructor
        /// after InitializeComponent.
        /// </summary>
        private PropertyPage gatewayConfigurationPropPage;
        private WMIMethods m_wmimethods;
        private string m_server;
        private GroupBox GC_IPADDRESSES_GRP;
        private Button GC_DELETE_BTN;
        private Button GC_CHANGE_BTN;
        private ListView GC_IPADDRESSES_LIST;
        private ColumnHeader GC_IPADDRESS_HEADER;
        private Button GC_ADD_BTN;
        private GroupBox GC_TCPPORT_GRP;
        private TextBox GC_CLIENTCONN_EDIT;
        private TextBox GC_TPSERVERCONN_EDIT;
        private TableLayoutPanel GC_PORTS_TAB;
        private FlowLayoutPanel flowLayoutPanel1;
        private Label GC_TPSRV_LBL;
        private Label GC_CLNT_LBL;
        private TableLayoutPanel GC_SRV_TAB;
        private CheckBox GC_SRVACCESS_CBX;
        private FlowLayoutPanel GC_OUTER_FLOW;
        private Label GC_GENERIC_LBL;
        private System.ComponentModel.Container components;

        /// <summary>
        /// Suppresses any key that is neither a digit nor a control key such as Backspace, so typed
        /// input stays numeric. Pasted text does not pass through KeyPress, so the port getters can
        /// still meet non-numeric text and catch FormatException.
        /// </summary>
        private void GC_CLIENTCONN_EDIT_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Same digit-only filter as the client box, applied to the server port box.
        /// </summary>
        private void GC_TPSERVERCONN_EDIT_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Returns the first item whose text matches under ordinal, case-ignoring comparison, or
        /// null. Add and Change use it to keep entries unique, so "FE80::1" and "fe80::1" count as
        /// the same address.
        /// </summary>
        private ListViewItem FindExactItem(string text)
        {
            foreach (ListViewItem item in this.GC_IPADDRESSES_LIST.Items)
            {
                if (string.Equals(item.Text, text, StringComparison.OrdinalIgnoreCase))
                {
                    return item;
                }
            }
            return null;
        }

        private void GC_ADD_BTN_Click(object sender, EventArgs e)
        {
            ChangeDialog dialog = new ChangeDialog(true);
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                string ipaddress = dialog.GetValue();
                // A duplicate is refused with a warning and leaves Dirty unchanged.
                if (this.FindExactItem(ipaddress) == null)
                {
                    this.GC_IPADDRESSES_LIST.Items.Add(ipaddress);
                    this.gatewayConfigurationPropPage.Dirty = true;
                }
                else
                {
                    MessageBox.Show("IP-Address \"" + ipaddress + "\" already exists!", "TPConnect Setup", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            // Focus returns to the list whether the dialog was accepted, cancelled or refused as a
            // duplicate.
            this.GC_IPADDRESSES_LIST.Focus();
        }

        private void GC_CHANGE_BTN_Click(object sender, EventArgs e)
        {
            ChangeDialog dialog = new ChangeDialog(false);
            // The selection is checked here as well as through the buttons' Enabled state. The
            // list's double-click calls this handler directly, and the buttons start enabled
            // before any selection exists.
            if (this.GC_IPADDRESSES_LIST.SelectedItems.Count > 0)
            {
                string ipaddress = this.GC_IPADDRESSES_LIST.SelectedItems[0].Text;
                dialog.SetValue(ipaddress);
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // A match against any item, including the one being edited, blocks the change.
                    // Example: confirming "fe80::1" unchanged finds itself with equal text, so
                    // nothing happens. Confirming "FE80::1" finds the same item but the exact
                    // texts differ, so the warning appears and the case change is not applied.
                    if (this.FindExactItem(dialog.GetValue()) == null)
                    {
                        this.GC_IPADDRESSES_LIST.SelectedItems[0].Text = dialog.GetValue();
                        this.gatewayConfigurationPropPage.Dirty = true;
                    }
                    else if (this.GC_IPADDRESSES_LIST.SelectedItems[0].Text != dialog.GetValue())
                    {
                        MessageBox.Show("IP-Address \"" + dialog.GetValue() + "\" already exists!", "TPConnect Setup", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                this.GC_IPADDRESSES_LIST.Focus();
            }
            else
            {
                MessageBox.Show("No entry selected!", "TPConnect Setup", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void GC_DELETE_BTN_Click(object sender, EventArgs e)
        {
            if (this.GC_IPADDRESSES_LIST.SelectedItems.Count > 0)
            {
                // Only the first selected item is removed; SelectedIndexChanged enables the button
                // only when exactly one item is selected.
                this.GC_IPADDRESSES_LIST.SelectedItems[0].Remove();
                this.gatewayConfigurationPropPage.Dirty = true;
            }
            else
            {
                MessageBox.Show("No entry selected!", "TPConnect Setup", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Any text change marks the page dirty, including the programmatic changes made by
        /// SetGatewayConfigurationData.
        /// </summary>
        private void GC_TPSERVERCONN_EDIT_TextChanged(object sender, EventArgs e)
        {
            this.gatewayConfigurationPropPage.Dirty = true;
        }

        private void GC_CLIENTCONN_EDIT_TextChanged(object sender, EventArgs e)
        {
            this.gatewayConfigurationPropPage.Dirty = true;
        }

        private void GC_IPADDRESSES_LIST_DoubleClick(object sender, EventArgs e)
        {
            this.GC_CHANGE_BTN_Click(sender, e);
        }

        private void GC_IPADDRESSES_LIST_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.GC_IPADDRESSES_LIST.SelectedItems.Count == 1)
            {
                this.GC_CHANGE_BTN.Enabled = true;
                this.GC_DELETE_BTN.Enabled = true;
            }
            else
            {
                this.GC_CHANGE_BTN.Enabled = false;
                this.GC_DELETE_BTN.Enabled = false;
            }
        }

        public GatewayConfigurationControl(PropertyPage parentPropertyPage, string server)
        {
            this.m_server = server;
            // flag stays false if InitializeComponent or the WMIMethods constructor throws, so the
            // finally block disposes the half-built control before the exception propagates.
            bool flag = false;
            try
            {
                DalroTo.Common.CDbgLog.GetInstance().Log(@"W:\ws\BrinoTo_20230223_154536_CET\BrinoTo\GatewayConfigurationControl.cpp", 0x23, DalroTo.Common.LogLevel.Verbose, "Initialize GatewayConfigurationControl", new object[0]);
                // InitializeComponent sets the default port texts before it subscribes the
                // TextChanged handlers, so those handlers cannot run before
                // gatewayConfigurationPropPage is assigned below.
                this.InitializeComponent();
                this.m_wmimethods = new WMIMethods(this.m_server);
                this.gatewayConfigurationPropPage = parentPropertyPage;
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        public int GetServerConnectionPort()
        {
            if (!string.IsNullOrEmpty(this.GC_TPSERVERCONN_EDIT.Text))
            {
                // An empty box or non-numeric text yields the default 4000 (0xfa0); any other text
                // is parsed as decimal. Convert.ToInt32 throws OverflowException for digit strings
                // above int.MaxValue, for example "99999999999".
                try
                {
                    return ((Convert.ToInt32(this.GC_TPSERVERCONN_EDIT.Text) == 0xfa0) ? 0xfa0 : Convert.ToInt32(this.GC_TPSERVERCONN_EDIT.Text));
                }
                catch (FormatException)
                {
                }
            }
            return 0xfa0;
        }

        /// <summary>
        /// Mirrors GetServerConnectionPort with default 0xfa1, which is 4001, the box's designer
        /// text. An out-of-range digit string likewise escapes as OverflowException, since only
        /// FormatException is caught.
        /// </summary>
        public int GetClientConnectionPort()
        {
            if (!string.IsNullOrEmpty(this.GC_CLIENTCONN_EDIT.Text))
            {
                try
                {
                    return ((Convert.ToInt32(this.GC_CLIENTCONN_EDIT.Text) == 0xfa1) ? 0xfa1 : Convert.ToInt32(this.GC_CLIENTCONN_EDIT.Text));
                }
                catch (FormatException)
                {
                }
            }
            return 0xfa1;
        }

        /// <summary>
        /// Copies the item texts in display order, which is ascending because the list sorts
        /// itself; an empty list gives an empty array.
        /// </summary>
        public string[] GetIPList()
        {
            int count = this.GC_IPADDRESSES_LIST.Items.Count;
            string[] strArray = new string[count];
            for (int i = 0; i < count; i++)
            {
                strArray[i] = this.GC_IPADDRESSES_LIST.Items[i].Text;
            }
            return strArray;
        }

        public void SetGatewayConfigurationData()
        {
            DalroTo.Common.CDbgLog.GetInstance().Log(@"W:\ws\BrinoTo_20230223_154536_CET\BrinoTo\GatewayConfigurationControl.cpp", 0xd7, DalroTo.Common.LogLevel.Verbose, "Get Session data from wmi", new object[0]);
            System.Management.ManagementObjectCollection setupData = this.m_wmimethods.GetSetupData();
            // A null collection is only logged; the controls keep their current contents and Dirty
            // is left as it was.
            if (setupData == null)
            {
                DalroTo.Common.CDbgLog.GetInstance().Log(@"W:\ws\BrinoTo_20230223_154536_CET\BrinoTo\GatewayConfigurationControl.cpp", 220, DalroTo.Common.LogLevel.Error, "SetGatewayConfigurationData failed", new object[0]);
            }
            else
            {
                // Each returned object overwrites both port boxes and appends its IPs, so with
                // several objects the last one's ports win and the address lists merge. Nothing is
                // cleared or checked for duplicates, so a second call adds the same addresses
                // again.
                foreach (System.Management.ManagementObject obj2 in setupData)
                {
                    this.GC_TPSERVERCONN_EDIT.Text = obj2["ServerPort"].ToString();
                    this.GC_CLIENTCONN_EDIT.Text = obj2["ClientPort"].ToString();
                    // A null IPList value becomes an empty array, so the loop adds nothing.
                    string[] strArray = (string[])obj2["IPList"] ?? new string[0];
                    foreach (string str in strArray)
                    {
                        this.GC_IPADDRESSES_LIST.Items.Add(str);
                    }
                }
                // Dirty is reset after loading because setting the box texts above fired
                // TextChanged and marked the page dirty.
                this.gatewayConfigurationPropPage.Dirty = false;
            }
        }

        /// <summary>
        /// base.Dispose runs in finally, so the control is released even if disposing the component
        /// container throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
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

        /// <summary>
        /// Lays out a top-down flow of the description label, the TCP ports group and the IP
        /// address group, and wires the handlers above. The list sorts ascending, so added items
        /// take their sorted position.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(GatewayConfigurationControl));
            this.GC_IPADDRESSES_GRP = new GroupBox();
            this.GC_SRV_TAB = new TableLayoutPanel();
            this.GC_IPADDRESSES_LIST = new ListView();
            this.GC_IPADDRESS_HEADER = new ColumnHeader();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.GC_ADD_BTN = new Button();
            this.GC_CHANGE_BTN = new Button();
            this.GC_DELETE_BTN = new Button();
            this.GC_SRVACCESS_CBX = new CheckBox();
            this.GC_TCPPORT_GRP = new GroupBox();
            this.GC_PORTS_TAB = new TableLayoutPanel();
            this.GC_TPSERVERCONN_EDIT = new TextBox();
            this.GC_CLIENTCONN_EDIT = new TextBox();
            this.GC_TPSRV_LBL = new Label();
            this.GC_CLNT_LBL = new Label();
            this.GC_OUTER_FLOW = new FlowLayoutPanel();
            this.GC_GENERIC_LBL = new Label();
            this.GC_IPADDRESSES_GRP.SuspendLayout();
            this.GC_SRV_TAB.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.GC_TCPPORT_GRP.SuspendLayout();
            this.GC_PORTS_TAB.SuspendLayout();
            this.GC_OUTER_FLOW.SuspendLayout();
            this.SuspendLayout();

            this.GC_IPADDRESSES_GRP.Controls.Add(this.GC_SRV_TAB);
            this.GC_IPADDRESSES_GRP.Dock = DockStyle.Top;
            this.GC_IPADDRESSES_GRP.Location = new Point(3, 219);
            this.GC_IPADDRESSES_GRP.Name = "GC_IPADDRESSES_GRP";
            this.GC_IPADDRESSES_GRP.Size = new Size(512, 221);
            this.GC_IPADDRESSES_GRP.TabIndex = 0;
            this.GC_IPADDRESSES_GRP.TabStop = false;
            this.GC_IPADDRESSES_GRP.Text = "IP addresses of Thin&Print servers that are allowed to use this gateway";

            this.GC_SRV_TAB.ColumnCount = 2;
            this.GC_SRV_TAB.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            this.GC_SRV_TAB.ColumnStyles.Add(new ColumnStyle());
            this.GC_SRV_TAB.Controls.Add(this.GC_IPADDRESSES_LIST, 0, 1);
            this.GC_SRV_TAB.Controls.Add(this.flowLayoutPanel1, 1, 1);
            this.GC_SRV_TAB.Controls.Add(this.GC_SRVACCESS_CBX, 0, 0);
            this.GC_SRV_TAB.Dock = DockStyle.Fill;
            this.GC_SRV_TAB.Location = new Point(3, 16);
            this.GC_SRV_TAB.Name = "GC_SRV_TAB";
            this.GC_SRV_TAB.RowCount = 2;
            this.GC_SRV_TAB.RowStyles.Add(new RowStyle());
            this.GC_SRV_TAB.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            this.GC_SRV_TAB.Size = new Size(506, 202);
            this.GC_SRV_TAB.TabIndex = 6;

            this.GC_IPADDRESSES_LIST.Columns.AddRange(new ColumnHeader[] { this.GC_IPADDRESS_HEADER });
            this.GC_IPADDRESSES_LIST.Dock = DockStyle.Fill;
            this.GC_IPADDRESSES_LIST.Location = new Point(3, 29);
            this.GC_IPADDRESSES_LIST.Name = "GC_IPADDRESSES_LIST";
            this.GC_IPADDRESSES_LIST.Size = new Size(419, 170);
            this.GC_IPADDRESSES_LIST.Sorting = SortOrder.Ascending;
            this.GC_IPADDRESSES_LIST.TabIndex = 2;
            this.GC_IPADDRESSES_LIST.UseCompatibleStateImageBehavior = false;
            this.GC_IPADDRESSES_LIST.View = System.Windows.Forms.View.Details;
            this.GC_IPADDRESSES_LIST.SelectedIndexChanged += new EventHandler(this.GC_IPADDRESSES_LIST_SelectedIndexChanged);
            this.GC_IPADDRESSES_LIST.DoubleClick += new EventHandler(this.GC_IPADDRESSES_LIST_DoubleClick);

            this.GC_IPADDRESS_HEADER.Text = "Print server IPs";
            this.GC_IPADDRESS_HEADER.Width = 245;

            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.GC_ADD_BTN);
            this.flowLayoutPanel1.Controls.Add(this.GC_CHANGE_BTN);
            this.flowLayoutPanel1.Controls.Add(this.GC_DELETE_BTN);
            this.flowLayoutPanel1.FlowDirection = FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new Point(425, 29);
            this.flowLayoutPanel1.Margin = new Padding(0, 3, 0, 3);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new Size(81, 87);
            this.flowLayoutPanel1.TabIndex = 5;

            this.GC_ADD_BTN.Location = new Point(3, 3);
            this.GC_ADD_BTN.Name = "GC_ADD_BTN";
            this.GC_ADD_BTN.Size = new Size(75, 23);
            this.GC_ADD_BTN.TabIndex = 4;
            this.GC_ADD_BTN.Text = "&Add";
            this.GC_ADD_BTN.UseVisualStyleBackColor = true;
            this.GC_ADD_BTN.Click += new EventHandler(this.GC_ADD_BTN_Click);

            this.GC_CHANGE_BTN.Location = new Point(3, 32);
            this.GC_CHANGE_BTN.Name = "GC_CHANGE_BTN";
            this.GC_CHANGE_BTN.Size = new Size(75, 23);
            this.GC_CHANGE_BTN.TabIndex = 0;
            this.GC_CHANGE_BTN.Text = "Cha&nge";
            this.GC_CHANGE_BTN.UseVisualStyleBackColor = true;
            this.GC_CHANGE_BTN.Click += new EventHandler(this.GC_CHANGE_BTN_Click);

            this.GC_DELETE_BTN.Location = new Point(3, 61);
            this.GC_DELETE_BTN.Name = "GC_DELETE_BTN";
            this.GC_DELETE_BTN.Size = new Size(75, 23);
            this.GC_DELETE_BTN.TabIndex = 1;
            this.GC_DELETE_BTN.Text = "De&lete";
            this.GC_DELETE_BTN.UseVisualStyleBackColor = true;
            this.GC_DELETE_BTN.Click += new EventHandler(this.GC_DELETE_BTN_Click);

            this.GC_SRVACCESS_CBX.AutoSize = true;
            this.GC_SRV_TAB.SetColumnSpan(this.GC_SRVACCESS_CBX, 2);
            this.GC_SRVACCESS_CBX.Dock = DockStyle.Fill;
            this.GC_SRVACCESS_CBX.Location = new Point(3, 3);
            this.GC_SRVACCESS_CBX.MinimumSize = new Size(0, 20);
            this.GC_SRVACCESS_CBX.Name = "GC_SRVACCESS_CBX";
            this.GC_SRVACCESS_CBX.Size = new Size(500, 20);
            this.GC_SRVACCESS_CBX.TabIndex = 6;
            this.GC_SRVACCESS_CBX.Text = "Restrict printserver access to the following.";
            this.GC_SRVACCESS_CBX.UseVisualStyleBackColor = true;

            this.GC_TCPPORT_GRP.Controls.Add(this.GC_PORTS_TAB);
            this.GC_TCPPORT_GRP.Dock = DockStyle.Top;
            this.GC_TCPPORT_GRP.Location = new Point(3, 113);
            this.GC_TCPPORT_GRP.Margin = new Padding(3, 3, 3, 32);
            this.GC_TCPPORT_GRP.Name = "GC_TCPPORT_GRP";
            this.GC_TCPPORT_GRP.Size = new Size(512, 71);
            this.GC_TCPPORT_GRP.TabIndex = 2;
            this.GC_TCPPORT_GRP.TabStop = false;
            this.GC_TCPPORT_GRP.Text = "TCP ports";

            this.GC_PORTS_TAB.AutoSize = true;
            this.GC_PORTS_TAB.ColumnCount = 2;
            this.GC_PORTS_TAB.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            this.GC_PORTS_TAB.ColumnStyles.Add(new ColumnStyle());
            this.GC_PORTS_TAB.Controls.Add(this.GC_TPSERVERCONN_EDIT, 1, 0);
            this.GC_PORTS_TAB.Controls.Add(this.GC_CLIENTCONN_EDIT, 1, 1);
            this.GC_PORTS_TAB.Controls.Add(this.GC_TPSRV_LBL, 0, 0);
            this.GC_PORTS_TAB.Controls.Add(this.GC_CLNT_LBL, 0, 1);
            this.GC_PORTS_TAB.Dock = DockStyle.Top;
            this.GC_PORTS_TAB.GrowStyle = TableLayoutPanelGrowStyle.FixedSize;
            this.GC_PORTS_TAB.Location = new Point(3, 16);
            this.GC_PORTS_TAB.Margin = new Padding(0);
            this.GC_PORTS_TAB.Name = "GC_PORTS_TAB";
            this.GC_PORTS_TAB.RowCount = 2;
            this.GC_PORTS_TAB.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
            this.GC_PORTS_TAB.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
            this.GC_PORTS_TAB.Size = new Size(506, 52);
            this.GC_PORTS_TAB.TabIndex = 2;

            this.GC_TPSERVERCONN_EDIT.Location = new Point(439, 3);
            this.GC_TPSERVERCONN_EDIT.Name = "GC_TPSERVERCONN_EDIT";
            this.GC_TPSERVERCONN_EDIT.Size = new Size(64, 20);
            this.GC_TPSERVERCONN_EDIT.TabIndex = 0;
            this.GC_TPSERVERCONN_EDIT.Text = "4000";
            this.GC_TPSERVERCONN_EDIT.TextChanged += new EventHandler(this.GC_TPSERVERCONN_EDIT_TextChanged);
            this.GC_TPSERVERCONN_EDIT.KeyPress += new KeyPressEventHandler(this.GC_TPSERVERCONN_EDIT_KeyPress);

            this.GC_CLIENTCONN_EDIT.Location = new Point(439, 29);
            this.GC_CLIENTCONN_EDIT.Name = "GC_CLIENTCONN_EDIT";
            this.GC_CLIENTCONN_EDIT.Size = new Size(64, 20);
            this.GC_CLIENTCONN_EDIT.TabIndex = 1;
            this.GC_CLIENTCONN_EDIT.Text = "4001";
            this.GC_CLIENTCONN_EDIT.TextChanged += new EventHandler(this.GC_CLIENTCONN_EDIT_TextChanged);
            this.GC_CLIENTCONN_EDIT.KeyPress += new KeyPressEventHandler(this.GC_CLIENTCONN_EDIT_KeyPress);

            this.GC_TPSRV_LBL.AutoSize = true;
            this.GC_TPSRV_LBL.Dock = DockStyle.Fill;
            this.GC_TPSRV_LBL.Location = new Point(3, 3);
            this.GC_TPSRV_LBL.Margin = new Padding(3);
            this.GC_TPSRV_LBL.Name = "GC_TPSRV_LBL";
            this.GC_TPSRV_LBL.Size = new Size(430, 20);
            this.GC_TPSRV_LBL.TabIndex = 2;
            this.GC_TPSRV_LBL.Text = "DalroTo server connection";
            this.GC_TPSRV_LBL.TextAlign = ContentAlignment.MiddleLeft;

            this.GC_CLNT_LBL.AutoSize = true;
            this.GC_CLNT_LBL.Dock = DockStyle.Fill;
            this.GC_CLNT_LBL.Location = new Point(3, 29);
            this.GC_CLNT_LBL.Margin = new Padding(3);
            this.GC_CLNT_LBL.Name = "GC_CLNT_LBL";
            this.GC_CLNT_LBL.Size = new Size(430, 20);
            this.GC_CLNT_LBL.TabIndex = 3;
            this.GC_CLNT_LBL.Text = "Client connection";
            this.GC_CLNT_LBL.TextAlign = ContentAlignment.MiddleLeft;

            this.GC_OUTER_FLOW.AutoSize = true;
            this.GC_OUTER_FLOW.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.GC_OUTER_FLOW.Controls.Add(this.GC_GENERIC_LBL);
            this.GC_OUTER_FLOW.Controls.Add(this.GC_TCPPORT_GRP);
            this.GC_OUTER_FLOW.Controls.Add(this.GC_IPADDRESSES_GRP);
            this.GC_OUTER_FLOW.Dock = DockStyle.Fill;
            this.GC_OUTER_FLOW.FlowDirection = FlowDirection.TopDown;
            this.GC_OUTER_FLOW.Location = new Point(0, 0);
            this.GC_OUTER_FLOW.Margin = new Padding(0);
            this.GC_OUTER_FLOW.Name = "GC_OUTER_FLOW";
            this.GC_OUTER_FLOW.Size = new Size(518, 443);
            this.GC_OUTER_FLOW.TabIndex = 3;

            this.GC_GENERIC_LBL.AutoSize = true;
            this.GC_GENERIC_LBL.Location = new Point(3, 0);
            this.GC_GENERIC_LBL.Margin = new Padding(3, 0, 3, 32);
            this.GC_GENERIC_LBL.MaximumSize = new Size(512, 0);
            this.GC_GENERIC_LBL.Name = "GC_GENERIC_LBL";
            this.GC_GENERIC_LBL.Size = new Size(512, 78);
            this.GC_GENERIC_LBL.TabIndex = 3;
            this.GC_GENERIC_LBL.Text = resources.GetString("GC_GENERIC_LBL.Text");

            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.BackColor = Color.Transparent;
            this.Controls.Add(this.GC_OUTER_FLOW);
            this.Name = "GatewayConfigurationControl";
            this.Size = new Size(518, 443);
            this.GC_IPADDRESSES_GRP.ResumeLayout(false);
            this.GC_SRV_TAB.ResumeLayout(false);
            this.GC_SRV_TAB.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.GC_TCPPORT_GRP.ResumeLayout(false);
            this.GC_TCPPORT_GRP.PerformLayout();
            this.GC_PORTS_TAB.ResumeLayout(false);
            this.GC_PORTS_TAB.PerformLayout();
            this.GC_OUTER_FLOW.ResumeLayout(false);
            this.GC_OUTER_FLOW.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
