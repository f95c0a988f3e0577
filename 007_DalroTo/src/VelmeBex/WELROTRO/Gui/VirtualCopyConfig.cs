/*
 * Lets the user choose up to four virtual copy target printers for a main printer and stores them
 * back on it. The constructor loads the four combo boxes through Refill and then preselects names
 * from the printer's existing targets, with any server path removed. Each box's Enter event runs
 * Refill again, so names picked in the other boxes drop out of its list. On OK, the selections are
 * collected in box order, prefixed with the server in cluster mode, and assigned to the printer. A
 * PrinterWMI printer then also applies them. pbLines_Paint draws the connector lines between the
 * printer icons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DalroTo.VelmeBex.Printing;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DalroTo.VelmeBex.WELROTRO.Gui
{
    public class VirtualCopyConfig : Form
    {
        Printer mainPrinter;
        IList<Printer> printerList;
        bool isCluster;

        private IContainer components;
        private TabPage tabPage1;
        private PictureBox pbPaper;
        private TabControl tcMain;
        private PictureBox pbPrn2;
        private PictureBox pbPrn1;
        private Label lDesc;
        private ComboBox cbVP4;
        private ComboBox cbVP3;
        private ComboBox cbVP2;
        private ComboBox cbVP1;
        private PictureBox pbPrn5;
        private PictureBox pbPrn4;
        private PictureBox pbPrn3;
        private Button btnCancel;
        private Button btnOk;
        private PictureBox pbLines;
        private TextBox txtMain;

        public VirtualCopyConfig(Printer mainPrn, PrinterList prnList, bool isCluster, ImageList images)
        {
            InitializeComponent();

            mainPrinter = mainPrn;
            printerList = prnList.Printers;
            this.isCluster = isCluster;
            tcMain.ImageList = images;

            Text = mainPrinter.Name;
            tcMain.TabPages[0].ImageIndex = 0;
            // This must be set before the Refill calls, because Refill leaves this destination out
            // of every list.
            txtMain.Text = mainPrinter.VLDestinationPrinter;

            // At this point the other boxes are still empty, so these first lists are not filtered
            // by each other. Refill runs again on Enter.
            Refill(cbVP1);
            Refill(cbVP2);
            Refill(cbVP3);
            Refill(cbVP4);

            if (mainPrinter.VirtualCopyTargets != null)
            {
                string[] vct = mainPrinter.VirtualCopyTargets;
                if (vct.Length > 0) cbVP1.Text = ExtractPrinterName(vct[0]);
                if (vct.Length > 1) cbVP2.Text = ExtractPrinterName(vct[1]);
                if (vct.Length > 2) cbVP3.Text = ExtractPrinterName(vct[2]);
                if (vct.Length > 3) cbVP4.Text = ExtractPrinterName(vct[3]);
            }
        }

        private string ExtractPrinterName(string prn)
        {
            // Null, empty and unqualified names are returned unchanged.
            if (string.IsNullOrEmpty(prn) || prn.IndexOf('\\') < 0) return prn;
            // Keeps the part after the last backslash, so "\\srv\P1" becomes "P1".
            return prn.Substring(prn.LastIndexOf('\\') + 1);
        }

        private void pbLines_Paint(object sender, PaintEventArgs e)
        {
            // Connector lines are shifted right by half the clip width. A width of 200 gives
            // deltaX 100.
            int deltaX = e.ClipRectangle.Width / 2;

            // Positions are made relative to pbPrn1, so pPrn1 becomes (0,0). If pbPrn1 is at
            // (10,20) and pbPrn2 at (10,60), pPrn2 becomes (100,40).
            Point pPrn1 = pbPrn1.Location;    pPrn1.Offset(-pbPrn1.Location.X, -pbPrn1.Location.Y);
            Point pPrn2 = pbPrn2.Location;    pPrn2.Offset(deltaX - pbPrn1.Location.X, -pbPrn1.Location.Y);
            Point pPrn3 = pbPrn3.Location;    pPrn3.Offset(deltaX - pbPrn1.Location.X, -pbPrn1.Location.Y);
            Point pPrn4 = pbPrn4.Location;    pPrn4.Offset(deltaX - pbPrn1.Location.X, -pbPrn1.Location.Y);
            Point pPrn5 = pbPrn5.Location;    pPrn5.Offset(deltaX - pbPrn1.Location.X, -pbPrn1.Location.Y);

            Point pCent = pPrn1;
            pCent.Offset(deltaX, pbPrn1.Height / 2);

            Point[] pLocs = { pPrn1, pPrn2, pPrn3, pPrn4, pPrn5 };

            Graphics graph = e.Graphics;
            graph.SmoothingMode = SmoothingMode.AntiAlias;

            // Each icon gets a horizontal line at half the icon height, as wide as the clip
            // rectangle.
            foreach (Point loc in pLocs)
            {
                Point l = loc;
                l.Offset(0, pbPrn1.Height / 2);
                graph.DrawLine(new Pen(Color.DarkGray, 2), l.X, l.Y, l.X + e.ClipRectangle.Width, l.Y);
            }

            // The vertical line joins the center point of the first icon's row to the fifth icon's
            // row, linking all branches.
            pPrn5.Offset(0, pbPrn1.Height / 2);
            graph.DrawLine(new Pen(Color.DarkGray, 2), pCent, pPrn5);
        }

        /// <summary>
        /// Rebuilds the list with "---" first. It leaves out printers that have their own VL
        /// destination, the main printer's destination, names already chosen in the other boxes, and
        /// printers whose driver contains "tp output gateway".
        /// </summary>
        private void Refill(ComboBox c)
        {
            // The text is saved first because clearing Items drops the current selection.
            string s = c.Text;
            c.Items.Clear();
            c.Items.Add("---");
            List<string> lstSelVals = new List<string>();
            lstSelVals.Add(txtMain.Text);
            if (c != cbVP1) lstSelVals.Add(cbVP1.Text);
            if (c != cbVP2) lstSelVals.Add(cbVP2.Text);
            if (c != cbVP3) lstSelVals.Add(cbVP3.Text);
            if (c != cbVP4) lstSelVals.Add(cbVP4.Text);

            foreach (Printer p in printerList)
            {
                // A printer is offered only if it has no VL destination of its own, is not the
                // main printer's destination, and is not chosen in another box.
                if (string.IsNullOrEmpty(p.VLDestinationPrinter) && p.Name != mainPrinter.VLDestinationPrinter && !lstSelVals.Contains(p.Name))
                {
                    if (p.Driver != null && p.Driver.ToLower().Contains("tp output gateway")) continue;
                    c.Items.Add(p.Name);
                }
            }

            // If the saved text was empty, the box falls back to the "---" entry at index 0.
            if (!string.IsNullOrEmpty(s)) c.Text = s;
            else c.SelectedIndex = 0;
        }

        /// <summary>
        /// All four boxes share this Enter handler, so each list is rebuilt against the others'
        /// current choices.
        /// </summary>
        private void cbVP1_Enter(object sender, EventArgs e)
        {
            Refill(sender as ComboBox);
        }

        private void GetVirtualCopyTarget(ComboBox c, IList<string> lst)
        {
            // Index 0 is "---", so only real printer entries are added.
            if (c.SelectedIndex > 0) { 
                string computer = "";
                // In cluster mode with a known server "SRV", the target becomes "\\SRV\P1".
                if (isCluster && !string.IsNullOrEmpty(mainPrinter.Server))
                    computer = string.Format(@"\\{0}\", mainPrinter.Server);
                lst.Add(computer + c.Text); 
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // apply
            List<string> lstVCTs = new List<string>();
            GetVirtualCopyTarget(cbVP1, lstVCTs);
            GetVirtualCopyTarget(cbVP2, lstVCTs);
            GetVirtualCopyTarget(cbVP3, lstVCTs);
            GetVirtualCopyTarget(cbVP4, lstVCTs);
            // Boxes left at "---" are skipped, so the array is compacted. If none are set, it is
            // empty.
            mainPrinter.VirtualCopyTargets = lstVCTs.ToArray();

            if (mainPrinter is PrinterWMI) (mainPrinter as PrinterWMI).ApplyVirtualCopyTargets();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout values come from the resources. Because btnOk has DialogResult OK, the form
        /// closes after btnOk_Click runs.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(VirtualCopyConfig));
            this.tabPage1 = new TabPage();
            this.txtMain = new TextBox();
            this.pbLines = new PictureBox();
            this.lDesc = new Label();
            this.cbVP4 = new ComboBox();
            this.cbVP3 = new ComboBox();
            this.cbVP2 = new ComboBox();
            this.cbVP1 = new ComboBox();
            this.pbPrn5 = new PictureBox();
            this.pbPrn4 = new PictureBox();
            this.pbPrn3 = new PictureBox();
            this.pbPrn2 = new PictureBox();
            this.pbPrn1 = new PictureBox();
            this.pbPaper = new PictureBox();
            this.tcMain = new TabControl();
            this.btnCancel = new Button();
            this.btnOk = new Button();
            this.tabPage1.SuspendLayout();
            ((ISupportInitialize)(this.pbLines)).BeginInit();
            ((ISupportInitialize)(this.pbPrn5)).BeginInit();
            ((ISupportInitialize)(this.pbPrn4)).BeginInit();
            ((ISupportInitialize)(this.pbPrn3)).BeginInit();
            ((ISupportInitialize)(this.pbPrn2)).BeginInit();
            ((ISupportInitialize)(this.pbPrn1)).BeginInit();
            ((ISupportInitialize)(this.pbPaper)).BeginInit();
            this.tcMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.txtMain);
            this.tabPage1.Controls.Add(this.pbLines);
            this.tabPage1.Controls.Add(this.lDesc);
            this.tabPage1.Controls.Add(this.cbVP4);
            this.tabPage1.Controls.Add(this.cbVP3);
            this.tabPage1.Controls.Add(this.cbVP2);
            this.tabPage1.Controls.Add(this.cbVP1);
            this.tabPage1.Controls.Add(this.pbPrn5);
            this.tabPage1.Controls.Add(this.pbPrn4);
            this.tabPage1.Controls.Add(this.pbPrn3);
            this.tabPage1.Controls.Add(this.pbPrn2);
            this.tabPage1.Controls.Add(this.pbPrn1);
            this.tabPage1.Controls.Add(this.pbPaper);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // txtMain
            // 
            resources.ApplyResources(this.txtMain, "txtMain");
            this.txtMain.Name = "txtMain";
            // 
            // pbLines
            // 
            resources.ApplyResources(this.pbLines, "pbLines");
            this.pbLines.Name = "pbLines";
            this.pbLines.TabStop = false;
            this.pbLines.Paint += new PaintEventHandler(this.pbLines_Paint);
            // 
            // lDesc
            // 
            resources.ApplyResources(this.lDesc, "lDesc");
            this.lDesc.Name = "lDesc";
            // 
            // cbVP4
            // 
            this.cbVP4.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbVP4.FormattingEnabled = true;
            resources.ApplyResources(this.cbVP4, "cbVP4");
            this.cbVP4.Name = "cbVP4";
            this.cbVP4.Enter += new EventHandler(this.cbVP1_Enter);
            // 
            // cbVP3
            // 
            this.cbVP3.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbVP3.FormattingEnabled = true;
            resources.ApplyResources(this.cbVP3, "cbVP3");
            this.cbVP3.Name = "cbVP3";
            this.cbVP3.Enter += new EventHandler(this.cbVP1_Enter);
            // 
            // cbVP2
            // 
            this.cbVP2.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbVP2.FormattingEnabled = true;
            resources.ApplyResources(this.cbVP2, "cbVP2");
            this.cbVP2.Name = "cbVP2";
            this.cbVP2.Enter += new EventHandler(this.cbVP1_Enter);
            // 
            // cbVP1
            // 
            this.cbVP1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbVP1.FormattingEnabled = true;
            resources.ApplyResources(this.cbVP1, "cbVP1");
            this.cbVP1.Name = "cbVP1";
            this.cbVP1.Enter += new EventHandler(this.cbVP1_Enter);
            // 
            // pbPrn5
            // 
            this.pbPrn5.Image = DalroTo.VelmeBex.WELROTRO.Properties.Resources.thumb_printer;
            resources.ApplyResources(this.pbPrn5, "pbPrn5");
            this.pbPrn5.Name = "pbPrn5";
            this.pbPrn5.TabStop = false;
            // 
            // pbPrn4
            // 
            this.pbPrn4.Image = DalroTo.VelmeBex.WELROTRO.Properties.Resources.thumb_printer;
            resources.ApplyResources(this.pbPrn4, "pbPrn4");
            this.pbPrn4.Name = "pbPrn4";
            this.pbPrn4.TabStop = false;
            // 
            // pbPrn3
            // 
            this.pbPrn3.Image = DalroTo.VelmeBex.WELROTRO.Properties.Resources.thumb_printer;
            resources.ApplyResources(this.pbPrn3, "pbPrn3");
            this.pbPrn3.Name = "pbPrn3";
            this.pbPrn3.TabStop = false;
            // 
            // pbPrn2
            // 
            this.pbPrn2.Image = DalroTo.VelmeBex.WELROTRO.Properties.Resources.thumb_printer;
            resources.ApplyResources(this.pbPrn2, "pbPrn2");
            this.pbPrn2.Name = "pbPrn2";
            this.pbPrn2.TabStop = false;
            // 
            // pbPrn1
            // 
            this.pbPrn1.Image = DalroTo.VelmeBex.WELROTRO.Properties.Resources.thumb_printer;
            resources.ApplyResources(this.pbPrn1, "pbPrn1");
            this.pbPrn1.Name = "pbPrn1";
            this.pbPrn1.TabStop = false;
            // 
            // pbPaper
            // 
            this.pbPaper.Image = DalroTo.VelmeBex.WELROTRO.Properties.Resources._140x140_color_hoch;
            resources.ApplyResources(this.pbPaper, "pbPaper");
            this.pbPaper.Name = "pbPaper";
            this.pbPaper.TabStop = false;
            // 
            // tcMain
            // 
            this.tcMain.Controls.Add(this.tabPage1);
            resources.ApplyResources(this.tcMain, "tcMain");
            this.tcMain.Name = "tcMain";
            this.tcMain.SelectedIndex = 0;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.CancelButton = this.btnCancel;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = DialogResult.OK;
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            this.AcceptButton = this.btnOk;
            // 
            // VirtualCopyConfig
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.tcMain);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VirtualCopyConfig";
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            ((ISupportInitialize)(this.pbLines)).EndInit();
            ((ISupportInitialize)(this.pbPrn5)).EndInit();
            ((ISupportInitialize)(this.pbPrn4)).EndInit();
            ((ISupportInitialize)(this.pbPrn3)).EndInit();
            ((ISupportInitialize)(this.pbPrn2)).EndInit();
            ((ISupportInitialize)(this.pbPrn1)).EndInit();
            ((ISupportInitialize)(this.pbPaper)).EndInit();
            this.tcMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
