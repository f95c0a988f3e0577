/*
 * Shows a progress dialog with a title, an optional message line, a progress bar and a cancel
 * button, and controls when it may close. Setting ProgressValue to 100 raises a private finished
 * event. Its handler disables the button, waits half a second and sets DialogResult to OK, which
 * closes a modally shown dialog. The cancel button carries DialogResult Abort, but FormClosing
 * refuses to close for Abort or Cancel. A click therefore only disables the button and raises
 * CancelButtonPressedEvent for the owner to act on. DelayedClose lets any thread set the result,
 * deferring it until the window handle exists.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace DalroTo.Common.UIComponents
{
    public class FormProgress : System.Windows.Forms.Form
    {
        #region MemberVariables
        private System.Windows.Forms.Label laTitle;
        private System.Windows.Forms.Label laMessage;
        private System.Windows.Forms.Panel panelMid;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Panel panelBottom;
        private System.Windows.Forms.Button btnCancel;

        private System.ComponentModel.Container components;

        #endregion

        #region Constructor/Destructor

        public FormProgress()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // ProcessFinishedEvent is private, so this class decides what reaching 100 does; here
            // it leads to the OK close.
            ProcessFinishedEvent += OnProcessFinishedEvent;
            CancelButtonPressedEvent += OnCancelButtonPressedEvent;
        }

        #region IDisposable Members

        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        #endregion

        #region Properties

        public String TitleText
        {
            set { this.laTitle.Text = value; }
        }

        public String ButtonText
        {
            set { this.btnCancel.Text = value; }
        }


        public bool EnableButton
        {
            get { return this.btnCancel.Enabled; }
            set { this.btnCancel.Enabled = value; }
        }

        public ProgressBarStyle ProgressBarStyle
        {
            get { return this.progressBar.Style; }
            set { this.progressBar.Style = value; }
        }

        public Color TopPanelFontColor
        {
            set { this.laTitle.ForeColor = value; }
        }

        /// <summary>
        /// The message label starts hidden (Visible is false in InitializeComponent), so setting
        /// this text alone does not make it appear.
        /// </summary>
        public String MessageText
        {
            set { this.laMessage.Text = value; }
        }

        public Int32 ProgressValue
        {
            set
            {
                // ProgressBar throws for values outside Minimum to Maximum, which is 0 to 100
                // unless changed. The finished event fires on every set that lands on 100, not
                // just the first.
                this.progressBar.Value = value;
                if (0x64 == progressBar.Value)
                {
                    this.raise_ProcessFinishedEvent(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Closes the dialog with the result from any thread, also when called before the dialog
        /// is shown (it then closes as soon as its window exists).
        /// </summary>
        public void DelayedClose(DialogResult result)
        {
            lock (this)
            {
                // Stored so that OnHandleCreated can apply a result requested before the window
                // exists. Both methods lock the form, so a result is not lost between the
                // IsHandleCreated check and handle creation.
                delayedResult = result;
                if (IsHandleCreated)
                    BeginInvoke((MethodInvoker)delegate { this.DialogResult = result; });
            }
        }

        private DialogResult delayedResult = DialogResult.None;

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            lock (this)
            {
                // None means no close was requested. The posted delegate reads delayedResult when
                // it runs, not when it is queued.
                if (delayedResult != DialogResult.None)
                    BeginInvoke((MethodInvoker)delegate { this.DialogResult = delayedResult; });
            }
        }

        #endregion

        #region Event handling

        public event EventHandler CancelButtonPressedEvent;

        protected void raise_CancelButtonPressedEvent(Object sender, EventArgs e)
        {
            // Copies the delegate first, so an unsubscribe on another thread between the null
            // check and the call cannot lead to calling null.
            EventHandler handler = CancelButtonPressedEvent;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        private event EventHandler ProcessFinishedEvent;

        private void raise_ProcessFinishedEvent(Object sender, EventArgs e)
        {
            EventHandler handler = ProcessFinishedEvent;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        #endregion

        #region Private methods

        private void CancelButton_Click(System.Object sender, System.EventArgs e)
        {
            // Repaints, then disables the button to block repeated clicks, because the button's
            // Abort result does not close the form.
            this.Refresh();
            this.btnCancel.Enabled = false;
            this.raise_CancelButtonPressedEvent(this, new EventArgs());
        }

        private void FormProgress_FormClosing(System.Object sender, FormClosingEventArgs e)
        {
            // Abort (the button's DialogResult) and Cancel keep the dialog open, so even
            // DelayedClose(DialogResult.Cancel) cannot close it. Any other result, such as OK from
            // the finished handler, lets the form close.
            switch (this.DialogResult)
            {
                case DialogResult.Abort:
                    e.Cancel = true;
                    break;

                case DialogResult.Cancel:
                    e.Cancel = true;
                    break;

                default:
                    break;
            }
        }

        private void OnProcessFinishedEvent(System.Object sender, System.EventArgs e)
        {
            this.Refresh();
            this.btnCancel.Enabled = false;
            // Leaves the full bar and the disabled button on screen for half a second before the
            // OK result closes the dialog.
            Thread.Sleep(500);
            this.DialogResult = DialogResult.OK;
        }

        private void OnCancelButtonPressedEvent(System.Object sender, System.EventArgs e)
        {
        }
        #endregion

        #region Designer generated code
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.laTitle = new System.Windows.Forms.Label();
            this.laMessage = new System.Windows.Forms.Label();
            this.panelMid = new System.Windows.Forms.Panel();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.panelMid.SuspendLayout();
            this.tableLayoutPanel.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // laTitle
            // 
            this.laTitle.AutoEllipsis = true;
            this.laTitle.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.laTitle.ForeColor = System.Drawing.SystemColors.WindowText;
            this.laTitle.Location = new System.Drawing.Point(15, 37);
            this.laTitle.Name = "laTitle";
            this.laTitle.Size = new System.Drawing.Size(434, 33);
            this.laTitle.TabIndex = 0;
            this.laTitle.Text = "Acquire settings";
            // 
            // laMessage
            // 
            this.laMessage.AutoEllipsis = true;
            this.laMessage.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.laMessage.ForeColor = System.Drawing.SystemColors.WindowText;
            this.laMessage.Location = new System.Drawing.Point(15, 57);
            this.laMessage.Name = "laMessage";
            this.laMessage.Size = new System.Drawing.Size(434, 18);
            this.laMessage.TabIndex = 1;
            this.laMessage.Text = "laMessage";
            this.laMessage.Visible = false;
            // 
            // panelMid
            // 
            this.panelMid.BackColor = System.Drawing.SystemColors.Window;
            this.panelMid.Controls.Add(this.laTitle);
            this.panelMid.Controls.Add(this.laMessage);
            this.panelMid.Controls.Add(this.progressBar);
            this.panelMid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMid.Location = new System.Drawing.Point(2, 2);
            this.panelMid.Margin = new System.Windows.Forms.Padding(0);
            this.panelMid.Name = "panelMid";
            this.panelMid.Size = new System.Drawing.Size(470, 139);
            this.panelMid.TabIndex = 1;
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar.Location = new System.Drawing.Point(18, 91);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(434, 15);
            this.progressBar.TabIndex = 0;
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Inset;
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.panelMid, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.panelBottom, 0, 1);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 2;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 80F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(474, 180);
            this.tableLayoutPanel.TabIndex = 5;
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.btnCancel);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBottom.Location = new System.Drawing.Point(2, 143);
            this.panelBottom.Margin = new System.Windows.Forms.Padding(0);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(470, 35);
            this.panelBottom.TabIndex = 2;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Abort;
            this.btnCancel.Location = new System.Drawing.Point(376, 6);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // FormProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(474, 180);
            this.Controls.Add(this.tableLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormProgress";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FormProgress";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormProgress_FormClosing);
            this.panelMid.ResumeLayout(false);
            this.tableLayoutPanel.ResumeLayout(false);
            this.panelBottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle rect = ClientRectangle;
            // Shrinks the rectangle by one pixel, because DrawRectangle covers Width+1 by Height+1
            // pixels. This keeps the right and bottom edges of the border inside the client area.
            Size size = new Size(ClientRectangle.Width - 1, rect.Height - 1);
            Point loc = ClientRectangle.Location;
            Rectangle rect2 = new Rectangle(loc, size);

            //create a pen object
            Pen bluePen = new Pen(Color.FromArgb(0x5C, 0x91, 0xCE), 1.5f);

            //draw border using pen
            e.Graphics.DrawRectangle(bluePen, rect2);
        }
    }

}
