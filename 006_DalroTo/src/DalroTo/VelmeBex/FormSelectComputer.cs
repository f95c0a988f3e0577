/*
 * A fixed-size modal dialog whose two radio buttons choose between this computer and a named one;
 * the name box is enabled only while the second button is checked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DalroTo.Common.Localization;

namespace DalroTo.VelmeBex
{
	/// <summary>
	/// Asks for the computer an add-on is mounted for: this computer, or another one by name.
	/// </summary>
	public class FormSelectComputer : Form
	{
		private RadioButton radioLocal;
		private RadioButton radioOther;
		private TextBox textComputer;
		private Label labelExample;
		private Button buttonOk;
		private Button buttonCancel;

		public FormSelectComputer()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The computer chosen: "" for this computer, else the name typed (never null).
		/// </summary>
		public string SelectedComputer
		{
			get
			{
				// With the other option checked but a blank box, the result is also "", the same
				// as this computer.
				return radioOther.Checked ? textComputer.Text.Trim() : string.Empty;
			}
		}

		private void InitializeComponent()
		{
			radioLocal = new RadioButton();
			radioOther = new RadioButton();
			textComputer = new TextBox();
			labelExample = new Label();
			buttonOk = new Button();
			buttonCancel = new Button();
			SuspendLayout();

			radioLocal.Text = LocalizedResources.GetString("SELECTCOMPUTER_LOCAL");
			radioLocal.Location = new Point(12, 12);
			radioLocal.Size = new Size(400, 24);
			radioLocal.Checked = true;

			radioOther.Text = LocalizedResources.GetString("SELECTCOMPUTER_OTHER");
			radioOther.Location = new Point(12, 42);
			radioOther.Size = new Size(400, 24);
			radioOther.CheckedChanged += (s, e) => textComputer.Enabled = radioOther.Checked;

			textComputer.Location = new Point(32, 70);
			textComputer.Size = new Size(380, 20);
			textComputer.Enabled = false;

			labelExample.Text = LocalizedResources.GetString("SELECTCOMPUTER_EXAMPLE");
			labelExample.Location = new Point(32, 96);
			labelExample.Size = new Size(380, 32);

			buttonOk.Text = LocalizedResources.GetString("BUTTON_OK");
			buttonOk.Location = new Point(256, 136);
			buttonOk.DialogResult = DialogResult.OK;

			buttonCancel.Text = LocalizedResources.GetString("BUTTON_CANCEL");
			buttonCancel.Location = new Point(337, 136);
			buttonCancel.DialogResult = DialogResult.Cancel;

			AcceptButton = buttonOk;
			CancelButton = buttonCancel;
			ClientSize = new Size(424, 172);
			Controls.AddRange(new Control[] { radioLocal, radioOther, textComputer, labelExample, buttonOk, buttonCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = LocalizedResources.GetString("SELECTCOMPUTER_CAPTION");
			ResumeLayout(false);
		}
	}
}
