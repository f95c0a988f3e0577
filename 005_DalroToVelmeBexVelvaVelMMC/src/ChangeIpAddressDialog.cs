/*
 * Provides a fixed-size modal dialog for editing one IP address. Callers seed it with SetValue,
 * show it, and read the edited address back with GetValue after it closes. OK and Cancel are set
 * as the accept and cancel buttons, so Enter and Escape close the dialog with the matching
 * DialogResult.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Net;

using DalroTo.Common;
using DalroTo.Common.UIComponents;


namespace DalroTo.VelmeBex.VelvaVelMMC
{
	public class ChangeIpAddressDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox CD_IPADDRESS_GRP;
		private System.Windows.Forms.Button CD_OK_BTN;
		private System.Windows.Forms.Button CD_CANCEL_BTN;
		private DalroTo.Common.UIComponents.IPAddressControl CD_IPMASK_EDIT;

		
		private System.ComponentModel.Container components = null;

		public ChangeIpAddressDialog()
		{
			InitializeComponent();

            CDbgLog.GetInstance().Log("ChangeIpAddressDialog.cpp", 22, LogLevel.DEBUG, "Initialize ChangeIpAddressDialog", new object[0]);
		}

        public void SetValue(string ipAddress)
        {
            if (!string.IsNullOrEmpty(ipAddress))
            {
                // Non-empty text that is not a valid address makes Parse throw a FormatException
                // here.
                CD_IPMASK_EDIT.Address = System.Net.IPAddress.Parse(ipAddress);
            }
            else
            {
                CD_IPMASK_EDIT.Address = System.Net.IPAddress.Parse("0.0.0.0");
            }
        }

        public string GetValue()
        {
            return CD_IPMASK_EDIT.Address.ToString();
        }

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (components != null)
					{
						components.Dispose();
					}

				}
				finally
				{
					// Sitting in finally, the base form is disposed even if disposing the
					// components throws.
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangeIpAddressDialog));
            this.CD_IPADDRESS_GRP = new System.Windows.Forms.GroupBox();
            this.CD_IPMASK_EDIT = new DalroTo.Common.UIComponents.IPAddressControl();
            this.CD_OK_BTN = new System.Windows.Forms.Button();
            this.CD_CANCEL_BTN = new System.Windows.Forms.Button();
            this.CD_IPADDRESS_GRP.SuspendLayout();
            this.SuspendLayout();
            // 
            // CD_IPADDRESS_GRP
            // 
            this.CD_IPADDRESS_GRP.Controls.Add(this.CD_IPMASK_EDIT);
            resources.ApplyResources(this.CD_IPADDRESS_GRP, "CD_IPADDRESS_GRP");
            this.CD_IPADDRESS_GRP.Name = "CD_IPADDRESS_GRP";
            this.CD_IPADDRESS_GRP.TabStop = false;
            // 
            // CD_IPMASK_EDIT
            // 
            this.CD_IPMASK_EDIT.Address = ((System.Net.IPAddress)(resources.GetObject("CD_IPMASK_EDIT.Address")));
            resources.ApplyResources(this.CD_IPMASK_EDIT, "CD_IPMASK_EDIT");
            this.CD_IPMASK_EDIT.Name = "CD_IPMASK_EDIT";
            // 
            // CD_OK_BTN
            // 
            this.CD_OK_BTN.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.CD_OK_BTN, "CD_OK_BTN");
            this.CD_OK_BTN.Name = "CD_OK_BTN";
            this.CD_OK_BTN.UseVisualStyleBackColor = true;
            // 
            // CD_CANCEL_BTN
            // 
            this.CD_CANCEL_BTN.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.CD_CANCEL_BTN, "CD_CANCEL_BTN");
            this.CD_CANCEL_BTN.Name = "CD_CANCEL_BTN";
            this.CD_CANCEL_BTN.UseVisualStyleBackColor = true;
            // 
            // ChangeIpAddressDialog
            // 
            this.AcceptButton = this.CD_OK_BTN;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CD_CANCEL_BTN;
            this.Controls.Add(this.CD_CANCEL_BTN);
            this.Controls.Add(this.CD_OK_BTN);
            this.Controls.Add(this.CD_IPADDRESS_GRP);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChangeDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.CD_IPADDRESS_GRP.ResumeLayout(false);
            this.CD_IPADDRESS_GRP.PerformLayout();
            this.ResumeLayout(false);

		} 

	} 

} 
