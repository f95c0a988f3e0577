/*
 * Builds a fixed-size modal form with a prompt label, one text box and OK and Cancel buttons. The
 * buttons carry DialogResult values, so either one closes the dialog, and Enter and Escape act as
 * OK and Cancel.
 */
namespace Dalroto.VelmeBex.BrinoTo
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Dialog that asks for one print server address, an IP address or a host name; the caller
    /// reads it from Value after an OK close. It shows the edit wording unless
    /// setHeaderTextToAddAddress is called.
    /// </summary>
    public class EditPrintServerDialog : Form
    {
        private Label lInfo;
        private TextBox txtAddress;
        private Button btnOk;
        private Button btnCancel;

        public EditPrintServerDialog()
        {
            this.InitializeComponent();
            this.lInfo.Text = "Edit the ip adress or host name of the print server.";
            base.Text = "Edit print server";
        }

        public void setHeaderTextToAddAddress()
        {
            // Call after construction, because the constructor always sets the edit wording and
            // title.
            this.lInfo.Text = "Type in an ip adress or a host name of the print server which you want to add.";
            base.Text = "Add print server";
        }

        public string Value
        {
            // Returns the text as typed, with no trimming or address check.
            get { return this.txtAddress.Text; }
            set { this.txtAddress.Text = value; }
        }

        private void InitializeComponent()
        {
            this.lInfo = new Label();
            this.txtAddress = new TextBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            base.SuspendLayout();
            this.lInfo.Location = new Point(12, 12);
            this.lInfo.Size = new Size(330, 32);
            this.txtAddress.Location = new Point(12, 48);
            this.txtAddress.Size = new Size(330, 20);
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new Point(186, 80);
            this.btnOk.Text = "OK";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(267, 80);
            this.btnCancel.Text = "Cancel";
            base.AcceptButton = this.btnOk;
            base.CancelButton = this.btnCancel;
            base.ClientSize = new Size(354, 115);
            base.Controls.AddRange(new Control[] { this.lInfo, this.txtAddress, this.btnOk, this.btnCancel });
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            base.ResumeLayout(false);
        }
    }
}
