/*
 * Shows a fixed-size dialog with a prompt label, an IP address control and OK and Cancel buttons.
 * The constructor flag picks add or edit wording, SetValue loads an address into the control, and
 * GetValue reads it back as text.
 */
namespace Dalroto.VelmeBex.BrinoTo
{
    using DalroTo.Common;
    using DalroTo.Common.UIComponents;
    using System;
    using System.ComponentModel;
    using System.Net;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public class ChangeDialog : Form
    {
        private IPAddressControl CD_IPMASK_EDIT;
        private Button CD_OK_BTN;
        private TableLayoutPanel CD_ITEMS_TLP;
        private Label CD_INFO_LBL;
        private Button CD_CANCEL_BTN;
        private Container components;

        /// <summary>
        /// When disposing, the designer components are released first and base.Dispose(true) runs
        /// in the finally, even if that step throws. The return skips the call below, so the base
        /// is disposed once on either path.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(disposing);
        }

        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }

        public string GetValue()
        {
            return this.CD_IPMASK_EDIT.Address.ToString();
        }

        /// <summary>
        /// Row 0 holds the prompt label and row 1 the address control, each spanning both columns;
        /// row 2 has OK in column 0 and Cancel in column 1. AcceptButton and CancelButton tie Enter
        /// and Escape to those buttons, and their DialogResult values are what a click sets on the
        /// form.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ChangeDialog));
            this.CD_IPMASK_EDIT = new IPAddressControl();
            this.CD_OK_BTN = new Button();
            this.CD_ITEMS_TLP = new TableLayoutPanel();
            this.CD_INFO_LBL = new Label();
            this.CD_CANCEL_BTN = new Button();
            this.CD_ITEMS_TLP.SuspendLayout();
            base.SuspendLayout();
            this.CD_IPMASK_EDIT.AccessibleRole = AccessibleRole.IpAddress;
            this.CD_IPMASK_EDIT.Address = (IPAddress) resources.GetObject("CD_IPMASK_EDIT.Address");
            resources.ApplyResources(this.CD_IPMASK_EDIT, "CD_IPMASK_EDIT");
            this.CD_ITEMS_TLP.SetColumnSpan(this.CD_IPMASK_EDIT, 2);
            this.CD_IPMASK_EDIT.Name = "CD_IPMASK_EDIT";
            resources.ApplyResources(this.CD_OK_BTN, "CD_OK_BTN");
            this.CD_OK_BTN.DialogResult = DialogResult.OK;
            this.CD_OK_BTN.Name = "CD_OK_BTN";
            this.CD_OK_BTN.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.CD_ITEMS_TLP, "CD_ITEMS_TLP");
            this.CD_ITEMS_TLP.Controls.Add(this.CD_IPMASK_EDIT, 0, 1);
            this.CD_ITEMS_TLP.Controls.Add(this.CD_INFO_LBL, 0, 0);
            this.CD_ITEMS_TLP.Controls.Add(this.CD_OK_BTN, 0, 2);
            this.CD_ITEMS_TLP.Controls.Add(this.CD_CANCEL_BTN, 1, 2);
            this.CD_ITEMS_TLP.Name = "CD_ITEMS_TLP";
            resources.ApplyResources(this.CD_INFO_LBL, "CD_INFO_LBL");
            this.CD_ITEMS_TLP.SetColumnSpan(this.CD_INFO_LBL, 2);
            this.CD_INFO_LBL.Name = "CD_INFO_LBL";
            this.CD_CANCEL_BTN.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.CD_CANCEL_BTN, "CD_CANCEL_BTN");
            this.CD_CANCEL_BTN.Name = "CD_CANCEL_BTN";
            this.CD_CANCEL_BTN.UseVisualStyleBackColor = true;
            base.AcceptButton = this.CD_OK_BTN;
            resources.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.CD_CANCEL_BTN;
            base.Controls.Add(this.CD_ITEMS_TLP);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "ChangeDialog";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            this.CD_ITEMS_TLP.ResumeLayout(false);
            this.CD_ITEMS_TLP.PerformLayout();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// A true bAddIp gives the add prompt and title, false the edit ones. The texts are set
        /// after InitializeComponent, so they override any text applied from resources.
        /// </summary>
        public ChangeDialog([MarshalAs(UnmanagedType.U1)] bool bAddIp)
        {
            string str = "Type in an ip adress or a host name of the print server which you want to add.";
            string str2 = "Edit the ip adress or host name of the print server.";
            this.InitializeComponent();
            if (bAddIp)
            {
                this.CD_INFO_LBL.Text = str;
                base.Text = "Add print server";
            }
            else
            {
                this.CD_INFO_LBL.Text = str2;
                base.Text = "Edit print server";
            }
            object[] args = new object[0];
            CDbgLog.GetInstance().Log(@"W:\ws\BrinoTo_20230223_154536_CET\BrinoTo\ChangeDialog.cpp", 0x2c, LogLevel.Info, "Initialized ChangeDialog", args);
        }

        /// <summary>
        /// A null or empty string loads 0.0.0.0. Other text goes through IPAddress.Parse, which
        /// accepts only a literal IPv4 or IPv6 address and throws FormatException for anything
        /// else, such as a host name.
        /// </summary>
        public void SetValue(string ipAddress)
        {
            if (!string.IsNullOrEmpty(ipAddress))
            {
                this.CD_IPMASK_EDIT.Address = IPAddress.Parse(ipAddress);
            }
            else
            {
                this.CD_IPMASK_EDIT.Address = IPAddress.Parse("0.0.0.0");
            }
        }
    }
}
