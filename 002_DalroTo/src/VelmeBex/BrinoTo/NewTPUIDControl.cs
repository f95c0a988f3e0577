/*
 * Edits one TPUID and its AuthKey in a two-box form hosted by a property page, either adding a new
 * entry or changing one shown in a TPConnectListView. RefreshData loads a result node into the
 * boxes, typing marks the parent page dirty, and UpdateData checks both numbers and sends them to
 * the server through a new WMIMethods. In create mode the TPUID must not already appear as a
 * display name in the list. In edit mode the TPUID box is disabled, so only the AuthKey can
 * change.
 */
namespace Dalroto.VelmeBex.BrinoTo
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Windows.Forms;
    using DalroTo.Common;
    using Microsoft.ManagementConsole;
    using System.Runtime.InteropServices;

    public class NewTPUIDControl : UserControl
    {
        private Label AUTHKEY_LBL;
        private TextBox AUTHKEY_EDIT;
        private PropertyPage newTPUIDPropPage;

        private bool m_bCreateNew;
        private TPConnectListView m_listView;
        private Container components;
        private TextBox TPUID_EDIT;
        private Label TPUID_LBL;
        private string m_server;

        public NewTPUIDControl(PropertyPage parentPropertyPage, [MarshalAs(UnmanagedType.U1)] bool createnew,
            TPConnectListView listView, string server)
        {
            this.m_bCreateNew = createnew;
            this.m_listView = listView;
            m_server = server;
            // If InitializeComponent throws, flag stays false and the finally disposes the
            // half-built control before the exception leaves the constructor.
            bool flag = false;
            try
            {
                CDbgLog.GetInstance().Log("W:\\ws\\BrinoTo_20230223_154536_CET\\BrinoTo\\NewTPUIDControl.cpp", 37, LogLevel.Verbose, "Initialize NewTPUIDControl", new object[0]);
                this.InitializeComponent();
                this.newTPUIDPropPage = parentPropertyPage;
                // Replaces the Enabled = false set in InitializeComponent, so the TPUID box is
                // editable only in create mode.
                this.TPUID_EDIT.Enabled = createnew;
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

        /// <summary>
        /// Setting the two Text values fires both TextChanged handlers, which mark the page dirty,
        /// so Dirty is cleared last and a freshly loaded node counts as unchanged. The AuthKey is
        /// read from the node's first sub-item.
        /// </summary>
        public void RefreshData(ResultNode userNode)
        {
            this.TPUID_EDIT.Text = userNode.DisplayName;
            this.AUTHKEY_EDIT.Text = userNode.SubItemDisplayNames[0];
            newTPUIDPropPage.Dirty = false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool UpdateData(ResultNode userNode)
        {
            // Both boxes must hold a number that fits uint. Pasted text or an empty box is
            // refused with a message, and the sheet stays open with the page still dirty.
            uint tpuid, authKey;
            if (!UInt32.TryParse(this.TPUID_EDIT.Text, out tpuid) || !UInt32.TryParse(this.AUTHKEY_EDIT.Text, out authKey))
            {
                MessageBox.Show("TPUID and AuthKey must be numbers from 0 to 4294967295!", "TPConnect Setup",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            // Cleared as soon as both values parse, before the store call; a later store failure
            // still returns false.
            this.newTPUIDPropPage.Dirty = false;
            WMIMethods wmimethods = new WMIMethods(m_server);

            if (!this.m_bCreateNew)
            {
                if (!wmimethods.EditInstance(tpuid, authKey).IsSuccess())
                {
                    CDbgLog.GetInstance().Log("W:\\ws\\BrinoTo_20230223_154536_CET\\BrinoTo\\NewTPUIDControl.cpp", 79, LogLevel.Warning, "UpdateData edit failed", new object[0]);
                    return false;
                }

                // After a successful edit the list is refreshed, then the node's own texts are set
                // to the box contents.
                this.m_listView.Refresh();

                userNode.DisplayName = this.TPUID_EDIT.Text;
                userNode.SubItemDisplayNames[0] = this.AUTHKEY_EDIT.Text;
            }
            else
            {
                // Linear search for a node whose display name equals the typed text. With names
                // "1", "2", "3" and text "2", index stops at 1, below count 3, so it is a
                // duplicate; with text "4", index reaches 3 and the loop breaks. The match is on
                // text, so "02" does not match "2".
                int count = this.m_listView.ResultNodes.Count;
                int index = 0;
                if (0 < count)
                {
                    while (this.m_listView.ResultNodes[index].DisplayName != this.TPUID_EDIT.Text)
                    {
                        index = index + 1;
                        if (index >= count)
                        {
                            break;
                        }
                    }
                    if (index < count)
                    {
                        CDbgLog.GetInstance().Log("W:\\ws\\BrinoTo_20230223_154536_CET\\BrinoTo\\NewTPUIDControl.cpp", 92, LogLevel.Info, "TPUID already exist", new object[0]);
                        MessageBox.Show("TPUID already exist!", "TPConnect Setup",
                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        // Clearing both boxes fires TextChanged and marks the page dirty again,
                        // and focus returns to the empty TPUID box.
                        this.AUTHKEY_EDIT.Text = "";
                        this.TPUID_EDIT.Text = "";
                        this.TPUID_EDIT.Focus();
                        return false;
                    }
                }

                // A create rejected by the store leaves the list unchanged.
                if (!wmimethods.CreateInstance(tpuid, authKey).IsSuccess())
                {
                    CDbgLog.GetInstance().Log("W:\\ws\\BrinoTo_20230223_154536_CET\\BrinoTo\\NewTPUIDControl.cpp", 107, LogLevel.Warning, "UpdateData new failed", new object[0]);
                    return false;
                }

                // No node is updated in this branch; only the list is refreshed.
                this.m_listView.Refresh();
            }
            return true;
        }

        private void TPUID_EDIT_TextChanged(object sender, EventArgs e)
        {
            this.newTPUIDPropPage.Dirty = true;
        }

        private void AUTHKEY_EDIT_TextChanged(object sender, EventArgs e)
        {
            this.newTPUIDPropPage.Dirty = true;
        }

        /// <summary>
        /// Drops any key that is neither a digit nor a control character such as Backspace;
        /// AUTHKEY_EDIT uses the same rule.
        /// </summary>
        private void TPUID_EDIT_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar))
                e.Handled = true;
            else
                e.Handled = false;
        }

        private void AUTHKEY_EDIT_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar))
                e.Handled = true;
            else
                e.Handled = false;
        }

        /// <summary>
        /// With A_0 true the components container is disposed first, and the finally still runs the
        /// base dispose if that throws; with false only the base runs.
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
        /// Builds and places the controls and wires the TextChanged and KeyPress handlers of both
        /// boxes; TPUID_EDIT starts disabled until the constructor sets it.
        /// </summary>
        private void InitializeComponent()
        {
            this.TPUID_EDIT = new TextBox();
            this.AUTHKEY_EDIT = new TextBox();
            this.TPUID_LBL = new Label();
            this.AUTHKEY_LBL = new Label();
            base.SuspendLayout();
            this.TPUID_EDIT.Enabled = false;
            this.TPUID_EDIT.Location = new Point(0x97, 0x38);
            this.TPUID_EDIT.Name = "TPUID_EDIT";
            this.TPUID_EDIT.Size = new Size(100, 20);
            this.TPUID_EDIT.TabIndex = 0;
            this.TPUID_EDIT.TextChanged += new EventHandler(this.TPUID_EDIT_TextChanged);
            this.TPUID_EDIT.KeyPress += new KeyPressEventHandler(this.TPUID_EDIT_KeyPress);
            this.AUTHKEY_EDIT.Location = new Point(0x97, 110);
            this.AUTHKEY_EDIT.Name = "AUTHKEY_EDIT";
            this.AUTHKEY_EDIT.Size = new Size(100, 20);
            this.AUTHKEY_EDIT.TabIndex = 1;
            this.AUTHKEY_EDIT.TextChanged += new EventHandler(this.AUTHKEY_EDIT_TextChanged);
            this.AUTHKEY_EDIT.KeyPress += new KeyPressEventHandler(this.AUTHKEY_EDIT_KeyPress);
            this.TPUID_LBL.AutoSize = true;
            this.TPUID_LBL.Location = new Point(0x3f, 0x3b);
            this.TPUID_LBL.Name = "TPUID_LBL";
            this.TPUID_LBL.Size = new Size(0x31, 13);
            this.TPUID_LBL.TabIndex = 2;
            this.TPUID_LBL.Text = "TPUID_!";
            this.AUTHKEY_LBL.AutoSize = true;
            this.AUTHKEY_LBL.Location = new Point(0x3f, 0x71);
            this.AUTHKEY_LBL.Name = "AUTHKEY_LBL";
            this.AUTHKEY_LBL.Size = new Size(0x2f, 13);
            this.AUTHKEY_LBL.TabIndex = 3;
            this.AUTHKEY_LBL.Text = "AuthKey";
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Transparent;
            base.Controls.Add(this.AUTHKEY_LBL);
            base.Controls.Add(this.TPUID_LBL);
            base.Controls.Add(this.AUTHKEY_EDIT);
            base.Controls.Add(this.TPUID_EDIT);
            base.Name = "NewTPUIDControl";
            base.Size = new Size(0x157, 0xc9);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
