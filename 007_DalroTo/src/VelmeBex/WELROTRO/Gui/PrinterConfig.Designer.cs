namespace DalroTo.VelmeBex.WELROTRO.Gui
{
    partial class PrinterConfig
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrinterConfig));
            this.gbTPOG = new System.Windows.Forms.GroupBox();
            this.txtTPOGShareName = new System.Windows.Forms.TextBox();
            this.cbTPOGShare = new System.Windows.Forms.CheckBox();
            this.lTPOGShareName = new System.Windows.Forms.Label();
            this.txtTPOGName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.gbNative = new System.Windows.Forms.GroupBox();
            this.txtNativeShareName = new System.Windows.Forms.TextBox();
            this.cbNativeShare = new System.Windows.Forms.CheckBox();
            this.lNativeShareName = new System.Windows.Forms.Label();
            this.txtNativeName = new System.Windows.Forms.TextBox();
            this.lNativePrnName = new System.Windows.Forms.Label();
            this.btnApply = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.bgWorker = new System.ComponentModel.BackgroundWorker();
            this.gbTPOG.SuspendLayout();
            this.gbNative.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbTPOG
            // 
            this.gbTPOG.AccessibleDescription = null;
            this.gbTPOG.AccessibleName = null;
            resources.ApplyResources(this.gbTPOG, "gbTPOG");
            this.gbTPOG.BackgroundImage = null;
            this.gbTPOG.Controls.Add(this.txtTPOGShareName);
            this.gbTPOG.Controls.Add(this.cbTPOGShare);
            this.gbTPOG.Controls.Add(this.lTPOGShareName);
            this.gbTPOG.Controls.Add(this.txtTPOGName);
            this.gbTPOG.Controls.Add(this.label2);
            this.gbTPOG.Font = null;
            this.gbTPOG.Name = "gbTPOG";
            this.gbTPOG.TabStop = false;
            // 
            // txtTPOGShareName
            // 
            this.txtTPOGShareName.AccessibleDescription = null;
            this.txtTPOGShareName.AccessibleName = null;
            resources.ApplyResources(this.txtTPOGShareName, "txtTPOGShareName");
            this.txtTPOGShareName.BackgroundImage = null;
            this.txtTPOGShareName.Font = null;
            this.txtTPOGShareName.Name = "txtTPOGShareName";
            this.txtTPOGShareName.TextChanged += new System.EventHandler(this.txtTPOGShareName_TextChanged);
            // 
            // cbTPOGShare
            // 
            this.cbTPOGShare.AccessibleDescription = null;
            this.cbTPOGShare.AccessibleName = null;
            resources.ApplyResources(this.cbTPOGShare, "cbTPOGShare");
            this.cbTPOGShare.BackColor = System.Drawing.Color.Transparent;
            this.cbTPOGShare.BackgroundImage = null;
            this.cbTPOGShare.Font = null;
            this.cbTPOGShare.Name = "cbTPOGShare";
            this.cbTPOGShare.UseVisualStyleBackColor = false;
            this.cbTPOGShare.CheckedChanged += new System.EventHandler(this.cbTPOGShare_CheckedChanged);
            // 
            // lTPOGShareName
            // 
            this.lTPOGShareName.AccessibleDescription = null;
            this.lTPOGShareName.AccessibleName = null;
            resources.ApplyResources(this.lTPOGShareName, "lTPOGShareName");
            this.lTPOGShareName.Font = null;
            this.lTPOGShareName.Name = "lTPOGShareName";
            // 
            // txtTPOGName
            // 
            this.txtTPOGName.AccessibleDescription = null;
            this.txtTPOGName.AccessibleName = null;
            resources.ApplyResources(this.txtTPOGName, "txtTPOGName");
            this.txtTPOGName.BackgroundImage = null;
            this.txtTPOGName.Font = null;
            this.txtTPOGName.Name = "txtTPOGName";
            this.txtTPOGName.TextChanged += new System.EventHandler(this.txtNativeName_TextChanged);
            // 
            // label2
            // 
            this.label2.AccessibleDescription = null;
            this.label2.AccessibleName = null;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Font = null;
            this.label2.Name = "label2";
            // 
            // gbNative
            // 
            this.gbNative.AccessibleDescription = null;
            this.gbNative.AccessibleName = null;
            resources.ApplyResources(this.gbNative, "gbNative");
            this.gbNative.BackgroundImage = null;
            this.gbNative.Controls.Add(this.txtNativeShareName);
            this.gbNative.Controls.Add(this.cbNativeShare);
            this.gbNative.Controls.Add(this.lNativeShareName);
            this.gbNative.Controls.Add(this.txtNativeName);
            this.gbNative.Controls.Add(this.lNativePrnName);
            this.gbNative.Font = null;
            this.gbNative.Name = "gbNative";
            this.gbNative.TabStop = false;
            // 
            // txtNativeShareName
            // 
            this.txtNativeShareName.AccessibleDescription = null;
            this.txtNativeShareName.AccessibleName = null;
            resources.ApplyResources(this.txtNativeShareName, "txtNativeShareName");
            this.txtNativeShareName.BackgroundImage = null;
            this.txtNativeShareName.Font = null;
            this.txtNativeShareName.Name = "txtNativeShareName";
            this.txtNativeShareName.TextChanged += new System.EventHandler(this.txtTPOGShareName_TextChanged);
            // 
            // cbNativeShare
            // 
            this.cbNativeShare.AccessibleDescription = null;
            this.cbNativeShare.AccessibleName = null;
            resources.ApplyResources(this.cbNativeShare, "cbNativeShare");
            this.cbNativeShare.BackColor = System.Drawing.Color.Transparent;
            this.cbNativeShare.BackgroundImage = null;
            this.cbNativeShare.Font = null;
            this.cbNativeShare.Name = "cbNativeShare";
            this.cbNativeShare.UseVisualStyleBackColor = false;
            this.cbNativeShare.CheckedChanged += new System.EventHandler(this.cbNativeShare_CheckedChanged);
            // 
            // lNativeShareName
            // 
            this.lNativeShareName.AccessibleDescription = null;
            this.lNativeShareName.AccessibleName = null;
            resources.ApplyResources(this.lNativeShareName, "lNativeShareName");
            this.lNativeShareName.Font = null;
            this.lNativeShareName.Name = "lNativeShareName";
            // 
            // txtNativeName
            // 
            this.txtNativeName.AccessibleDescription = null;
            this.txtNativeName.AccessibleName = null;
            resources.ApplyResources(this.txtNativeName, "txtNativeName");
            this.txtNativeName.BackgroundImage = null;
            this.txtNativeName.Font = null;
            this.txtNativeName.Name = "txtNativeName";
            this.txtNativeName.TextChanged += new System.EventHandler(this.txtNativeName_TextChanged);
            // 
            // lNativePrnName
            // 
            this.lNativePrnName.AccessibleDescription = null;
            this.lNativePrnName.AccessibleName = null;
            resources.ApplyResources(this.lNativePrnName, "lNativePrnName");
            this.lNativePrnName.Font = null;
            this.lNativePrnName.Name = "lNativePrnName";
            // 
            // btnApply
            // 
            this.btnApply.AccessibleDescription = null;
            this.btnApply.AccessibleName = null;
            resources.ApplyResources(this.btnApply, "btnApply");
            this.btnApply.BackgroundImage = null;
            this.btnApply.Font = null;
            this.btnApply.Name = "btnApply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.AccessibleDescription = null;
            this.btnCancel.AccessibleName = null;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.BackgroundImage = null;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = null;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.AccessibleDescription = null;
            this.btnOk.AccessibleName = null;
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.BackgroundImage = null;
            this.btnOk.Font = null;
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // bgWorker
            // 
            this.bgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgWorker_DoWork);
            this.bgWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgWorker_RunWorkerCompleted);
            // 
            // PrinterConfig
            // 
            this.AcceptButton = this.btnOk;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.gbNative);
            this.Controls.Add(this.gbTPOG);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnApply);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PrinterConfig";
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.PrinterConfig_Load);
            this.gbTPOG.ResumeLayout(false);
            this.gbTPOG.PerformLayout();
            this.gbNative.ResumeLayout(false);
            this.gbNative.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.GroupBox gbNative;
        private System.Windows.Forms.CheckBox cbNativeShare;
        private System.Windows.Forms.TextBox txtNativeName;
        private System.Windows.Forms.Label lNativePrnName;
        private System.Windows.Forms.GroupBox gbTPOG;
        private System.Windows.Forms.TextBox txtTPOGName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtTPOGShareName;
        private System.Windows.Forms.Label lTPOGShareName;
        private System.Windows.Forms.CheckBox cbTPOGShare;
        private System.Windows.Forms.TextBox txtNativeShareName;
        private System.Windows.Forms.Label lNativeShareName;
        private System.ComponentModel.BackgroundWorker bgWorker;
    }
}
