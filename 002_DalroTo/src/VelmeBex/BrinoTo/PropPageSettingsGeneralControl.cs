/*
 * Lays out a general settings form with server and client port boxes, an access-restricted
 * checkbox and a list of server addresses kept up by Add, Edit, Delete and double-click. The Set
 * methods load values from the caller and then clear the parent page's Dirty flag, while each user
 * change sets it. Persist checks both ports, builds a SetupData from the form and writes it in one
 * InsertSetupData call, returning null without writing when either port is invalid. An invalid
 * port is reported by a localized message box posted back to the control.
 */
namespace Dalroto.VelmeBex.BrinoTo
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using Microsoft.Win32;
    using System.Text;
    using System.Windows.Forms;
    using DalroTo.Common;
    using DalroTo.Common.Localization;
    using Microsoft.ManagementConsole;

    public class PropPageSettingsGeneralControl : UserControl
    {
        /// <summary>
        /// Signature used to post ShowMessageBox through BeginInvoke from ToValidPortValue.
        /// </summary>
        protected delegate void ShowMessageBoxDelegate();

        /// <summary>
        /// Page whose Dirty flag this control drives: user edits set it and the Set methods clear
        /// it.
        /// </summary>
        protected PropertyPage m_ParentPropertyPage;
        private Label lTopDesc;
        private GroupBox gbPorts;
        private TextBox txtClientPort;
        private Label lClientPort;
        private TextBox txtServerPort;
        private Label lServerPort;
        private GroupBox gbAuthServers;
        private ListBox lbServerList;
        private CheckBox cbAccessRestricted;
        private Button btnDelete;
        private Button btnEdit;
        private Button btnAdd;
        private Container components;

        public PropPageSettingsGeneralControl(PropertyPage parent)
        {
            this.m_ParentPropertyPage = parent;
            bool flag = false;
            try
            {
                this.InitializeComponent();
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

        public void SetPorts(int serverPort, int clientPort)
        {
            this.txtServerPort.Text = Convert.ToString(serverPort);
            this.txtClientPort.Text = Convert.ToString(clientPort);

            this.m_ParentPropertyPage.Dirty = false;
        }

        public void SetAccessRestricted([MarshalAs(UnmanagedType.U1)] bool printServerAuth)
        {
            this.cbAccessRestricted.Checked = printServerAuth;

            this.m_ParentPropertyPage.Dirty = false;
        }

        public void SetPrintServer(IServer[] servers, [MarshalAs(UnmanagedType.U1)] bool disableList)
        {
            // The list is rebuilt from scratch, one entry per server Address; a null array leaves
            // it empty.
            this.lbServerList.Items.Clear();
            if (servers != null)
            {
                int index = 0;
                if (0 < servers.Length)
                {
                    do
                    {
                        IServer server = servers[index];
                        this.lbServerList.Items.Add(server.Address);
                        index = index + 1;
                    }
                    while (index < servers.Length);
                }
            }
            // The checkbox shows the inverse of disableList: false gives 1, so the box is checked;
            // true gives 0, unchecked.
            byte num2 = !disableList ? ((byte)1) : ((byte)0);
            bool flag2 = num2 != 0;
            this.cbAccessRestricted.Checked = flag2;

            // Setting Checked can raise CheckedChanged, which marks the page dirty, so Dirty is
            // cleared afterwards.
            this.m_ParentPropertyPage.Dirty = false;
        }

        /// <summary>
        /// 0 focuses the server port, 1 the client port, 2 the checkbox, and 3 or more selects list
        /// item focus - 3, so 4 selects item 1; focus - 3 must be a valid item index. Negative
        /// values do nothing.
        /// </summary>
        public void SetFocus(int focus)
        {
            if (focus == 0)
            {
                this.txtServerPort.Focus();
                return;
            }
            if (focus == 1)
            {
                this.txtClientPort.Focus();
                return;
            }
            if (focus == 2)
            {
                this.cbAccessRestricted.Focus();
                return;
            }
            if (focus >= 3)
            {
                this.lbServerList.Focus();
                this.lbServerList.SelectedItems.Add(this.lbServerList.Items[focus - 3]);
            }
        }

        public WMIResult Persist(WMIMethods target)
        {
            // Both ports are checked before the test, so two bad ports post two message boxes.
            int serverport = ToValidPortValue(txtServerPort.Text);
            int clientport = ToValidPortValue(txtClientPort.Text);
            if (serverport != -1 && clientport != -1)
            {
                SetupData data = new SetupData();
                data.ServerPort = serverport;
                data.ClientPort = clientport;
                // Checked maps to 0 and unchecked to 1, the reverse of the mapping SetPrintServer
                // applies when loading.
                data.DisableIPList = cbAccessRestricted.Checked ? 0 : 1;
                data.IPList = ToStringArray(lbServerList.Items);
                return target.InsertSetupData(data);
            }
            // Null means nothing was written and there is no WMIResult to test.
            return null;
        }

        /// <summary>
        /// Runs through BeginInvoke; if resource initialization fails it throws here instead of
        /// showing the message.
        /// </summary>
        public void ShowMessageBox()
        {
            TPLocal.SetCurrentUICulture(false);
            if (!LocalizedResources.Initialize("DalroTo.VelmeBex.BrinoTo.BrinoTo"))
            {
                throw new Exception("Localization failed!");
            }
            MessageBox.Show(this, LocalizedResources.GetString("MESSAGE_ERROR_PortIsShort"),
                LocalizedResources.GetString("TITLE_ERROR_Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// With A_0 true the components container is disposed first, and the finally still runs the
        /// base dispose; with false only the base runs.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
            if (A_0)
            {
                try
                {
                    this.DisposeComponents();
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

        private void DisposeComponents()
        {
            Container ccontainer = this.components;
            if (ccontainer != null)
            {
                ccontainer.Dispose();
            }
        }

        /// <summary>
        /// Layout and texts come from the control's resources; both port boxes and the checkbox
        /// share the one handler that marks the page dirty.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(PropPageSettingsGeneralControl));
            this.lTopDesc = new Label();
            this.gbPorts = new GroupBox();
            this.txtClientPort = new TextBox();
            this.lClientPort = new Label();
            this.txtServerPort = new TextBox();
            this.lServerPort = new Label();
            this.gbAuthServers = new GroupBox();
            this.btnDelete = new Button();
            this.btnEdit = new Button();
            this.btnAdd = new Button();
            this.lbServerList = new ListBox();
            this.cbAccessRestricted = new CheckBox();
            this.gbPorts.SuspendLayout();
            this.gbAuthServers.SuspendLayout();
            base.SuspendLayout();
            manager.ApplyResources(this.lTopDesc, "lTopDesc");
            this.lTopDesc.Name = "lTopDesc";
            this.gbPorts.Controls.Add(this.txtClientPort);
            this.gbPorts.Controls.Add(this.lClientPort);
            this.gbPorts.Controls.Add(this.txtServerPort);
            this.gbPorts.Controls.Add(this.lServerPort);
            manager.ApplyResources(this.gbPorts, "gbPorts");
            this.gbPorts.Name = "gbPorts";
            this.gbPorts.TabStop = false;
            manager.ApplyResources(this.txtClientPort, "txtClientPort");
            this.txtClientPort.Name = "txtClientPort";
            this.txtClientPort.TextChanged += new EventHandler(this.txtServerPort_TextChanged);
            manager.ApplyResources(this.lClientPort, "lClientPort");
            this.lClientPort.Name = "lClientPort";
            manager.ApplyResources(this.txtServerPort, "txtServerPort");
            this.txtServerPort.Name = "txtServerPort";
            this.txtServerPort.TextChanged += new EventHandler(this.txtServerPort_TextChanged);
            manager.ApplyResources(this.lServerPort, "lServerPort");
            this.lServerPort.Name = "lServerPort";
            this.gbAuthServers.Controls.Add(this.btnDelete);
            this.gbAuthServers.Controls.Add(this.btnEdit);
            this.gbAuthServers.Controls.Add(this.btnAdd);
            this.gbAuthServers.Controls.Add(this.lbServerList);
            this.gbAuthServers.Controls.Add(this.cbAccessRestricted);
            manager.ApplyResources(this.gbAuthServers, "gbAuthServers");
            this.gbAuthServers.Name = "gbAuthServers";
            this.gbAuthServers.TabStop = false;
            this.btnDelete.BackColor = SystemColors.Control;
            manager.ApplyResources(this.btnDelete, "btnDelete");
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.UseVisualStyleBackColor = false;
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            this.btnEdit.BackColor = SystemColors.Control;
            manager.ApplyResources(this.btnEdit, "btnEdit");
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.UseVisualStyleBackColor = false;
            this.btnEdit.Click += new EventHandler(this.btnEdit_Click);
            this.btnAdd.BackColor = SystemColors.Control;
            manager.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.UseVisualStyleBackColor = false;
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            this.lbServerList.FormattingEnabled = true;
            manager.ApplyResources(this.lbServerList, "lbServerList");
            this.lbServerList.Name = "lbServerList";
            this.lbServerList.DoubleClick += new EventHandler(this.lbServerList_DoubleClick);
            manager.ApplyResources(this.cbAccessRestricted, "cbAccessRestricted");
            this.cbAccessRestricted.Name = "cbAccessRestricted";
            this.cbAccessRestricted.UseVisualStyleBackColor = true;
            this.cbAccessRestricted.CheckedChanged += new EventHandler(this.txtServerPort_TextChanged);
            manager.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Transparent;
            base.Controls.Add(this.gbAuthServers);
            base.Controls.Add(this.gbPorts);
            base.Controls.Add(this.lTopDesc);
            base.Name = "PropPageSettingsGeneralControl";
            this.gbPorts.ResumeLayout(false);
            this.gbPorts.PerformLayout();
            this.gbAuthServers.ResumeLayout(false);
            this.gbAuthServers.PerformLayout();
            base.ResumeLayout(false);
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            EditPrintServerDialog dialog = new EditPrintServerDialog();
            dialog.setHeaderTextToAddAddress();

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // The added address is trimmed, and Dirty is set only when the dialog returns OK.
                this.lbServerList.Items.Add(dialog.Value.Trim());
                this.m_ParentPropertyPage.Dirty = true;
            }
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            TPLocal.SetCurrentUICulture(false);
            LocalizedResources.Initialize("DalroTo.VelmeBex.BrinoTo.BrinoTo");
            EditPrintServerDialog dialog = new EditPrintServerDialog();

            // SelectedIndex is -1 when nothing is selected, which leads to the info message.
            if ((this.lbServerList.SelectedIndex >= 0) && (this.lbServerList.SelectedIndex <= (this.lbServerList.Items.Count - 1)))
            {
                dialog.Value = Convert.ToString(this.lbServerList.Items[this.lbServerList.SelectedIndex]);

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // The edited value is stored as the dialog returns it, without the Trim that
                    // Add applies.
                    this.lbServerList.Items[this.lbServerList.SelectedIndex] = dialog.Value;
                    this.m_ParentPropertyPage.Dirty = true;
                }
            }
            else
            {
                MessageBox.Show(this, LocalizedResources.GetString("MESSAGE_INFO_NoEntrySelected"),
                    LocalizedResources.GetString("TITLE_INFO_Info"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            TPLocal.SetCurrentUICulture(false);
            LocalizedResources.Initialize("DalroTo.VelmeBex.BrinoTo.BrinoTo");
            if ((this.lbServerList.SelectedIndex >= 0) && (this.lbServerList.SelectedIndex <= (this.lbServerList.Items.Count - 1)))
            {
                // Removes only the selected entry and sets Dirty so Apply can send the shorter
                // list.
                this.lbServerList.Items.RemoveAt(this.lbServerList.SelectedIndex);
                this.m_ParentPropertyPage.Dirty = true;
            }
            else
            {
                MessageBox.Show(this, LocalizedResources.GetString("MESSAGE_INFO_NoEntrySelected"),
                    LocalizedResources.GetString("TITLE_INFO_Info"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private int ToValidPortValue(string someValue)
        {
            // Accepts 1 to 65535 written as plain digits with no leading zero, sign or spaces:
            // "8080" and "65535" pass, while "0", "080" and "65536" fail. Once the pattern
            // matches, the conversion below cannot overflow.
            Regex regex = new Regex("^([1-9][0-9]{0,3}|[1-5][0-9]{1,4}|6[0-4][0-9]{1,3}|65[0-4][0-9]{1,2}|655[0-2][0-9]{1}|6553[0-5])$");
            if (!regex.IsMatch(someValue))
            {
                // The message is posted to the control instead of shown at once, and -1 marks the
                // value invalid for Persist.
                BeginInvoke(new ShowMessageBoxDelegate(ShowMessageBox));
                return -1;
            }
            return (int)Convert.ToUInt16(someValue);
        }

        private string[] ToStringArray(ListBox.ObjectCollection oc)
        {
            int i = 0;
            // Items are copied in list order, each through Convert.ToString; an empty list gives
            // an empty array.
            string[] ips = new string[oc.Count];
            foreach (object o in oc)
            {
                ips[i++] = Convert.ToString(o);
            }
            return ips;
        }

        private void lbServerList_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking an entry opens the same edit dialog as the Edit button.
            this.btnEdit_Click(sender, e);
        }

        /// <summary>
        /// Shared by both port boxes and the checkbox's CheckedChanged.
        /// </summary>
        private void txtServerPort_TextChanged(object sender, EventArgs e)
        {
            m_ParentPropertyPage.Dirty = true;
        }
    }
}
