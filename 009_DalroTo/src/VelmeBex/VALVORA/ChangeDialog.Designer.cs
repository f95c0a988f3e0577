#pragma warning disable 1591

namespace DalroTo.VelmeBex.VALVORA {
	partial class ChangeDialog {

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
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangeDialog));
			this.CD_IPADDRESS_GRP = new System.Windows.Forms.GroupBox();
			this.CD_IPMASK_EDIT = new DalroTo.Common.UIComponents.IPAddressControl();
			this.CD_OK_BTN = new System.Windows.Forms.Button();
			this.CD_CANCEL_BTN = new System.Windows.Forms.Button();
			this.CD_IPADDRESS_GRP.SuspendLayout();
			this.SuspendLayout();

			this.CD_IPADDRESS_GRP.Controls.Add(this.CD_IPMASK_EDIT);
			resources.ApplyResources(this.CD_IPADDRESS_GRP, "CD_IPADDRESS_GRP");

			this.CD_IPADDRESS_GRP.Name = "CD_IPADDRESS_GRP";
			this.CD_IPADDRESS_GRP.TabStop = false;

			this.CD_IPMASK_EDIT.Address = ((System.Net.IPAddress)(resources.GetObject("CD_IPMASK_EDIT.Address")));
			resources.ApplyResources(this.CD_IPMASK_EDIT, "CD_IPMASK_EDIT");
			this.CD_IPMASK_EDIT.Name = "CD_IPMASK_EDIT";

			this.CD_OK_BTN.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.CD_OK_BTN, "CD_OK_BTN");
			this.CD_OK_BTN.Name = "CD_OK_BTN";
			this.CD_OK_BTN.UseVisualStyleBackColor = true;
			this.CD_CANCEL_BTN.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.CD_CANCEL_BTN, "CD_CANCEL_BTN");
			this.CD_CANCEL_BTN.Name = "CD_CANCEL_BTN";
			this.CD_CANCEL_BTN.UseVisualStyleBackColor = true;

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
		#endregion

		private System.Windows.Forms.GroupBox CD_IPADDRESS_GRP;
		private System.Windows.Forms.Button CD_OK_BTN;
		private System.Windows.Forms.Button CD_CANCEL_BTN;
		private DalroTo.Common.UIComponents.IPAddressControl CD_IPMASK_EDIT;

        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
		private System.ComponentModel.Container components = null;

	} 
}

#pragma warning restore 1591
