/*
 * Hosts a fill-docked, auto-scrolling white panel (TPPanel) that holds TPFormViewItem rows. Every
 * live instance subscribes to one static event, so a single TriggerEnabledProperty(guid) call
 * reaches all of them. Each instance then searches the Panel children of its own Controls for the
 * row whose TPGuid matches and enables that row's link. Dispose removes the subscription. Until
 * then, the static event keeps each instance reachable.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using DalroTo.Common.Logging;

namespace DalroTo.VelmeBex
{
    /// <summary>
    /// Summary description for TPFormViewContent.
    /// </summary>
    public class TPFormViewContent : UserControl
    {
        public delegate void InvertEnabledPropertyEventHandler(string guid);

        /// <summary>
        /// Static, so one invocation list is shared across all instances. Each constructed instance
        /// adds its own handler.
        /// </summary>
        public static event InvertEnabledPropertyEventHandler InvertEnabledProperty;
        private global::System.Windows.Forms.ImageList imageList1;
        private global::System.Windows.Forms.Panel panel1;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// HandleInvertEnabledProperty looks only one level inside Panel-typed direct children, so
        /// rows must be added to this panel or another direct Panel child to be found.
        /// </summary>
        public Panel TPPanel
        {
            get
            {
                return panel1;
            }
        }

        public TPFormViewContent()
        {
            try
            {
                DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "Entered TPFormViewContent::CTOR()");

                InitializeComponent();

                this.Dock = DockStyle.Fill;

                // The handler stays subscribed to the static event until Dispose removes it,
                // so the event keeps a reference to this instance until then.
                InvertEnabledProperty += new InvertEnabledPropertyEventHandler(HandleInvertEnabledProperty);

                DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "Leaved TPFormViewContent::CTOR()");

            }
            catch
            {
                // Calls the base Dispose directly, so the subscription removal and component
                // disposal in the override below do not run here; the exception is then rethrown
                // to the caller.
                base.Dispose(true);
                throw;
            }
        }

        public static void TriggerEnabledProperty(string guid)
        {
            // Copying the event to a local means a handler removed between the null check and the
            // call cannot turn the invocation into a null dereference.
            InvertEnabledPropertyEventHandler handler = InvertEnabledProperty;
            if (handler != null)
                handler(guid);
        }

        /// <summary>
        /// Finds the row carrying this guid and enables its link; if no row matches, nothing
        /// changes.
        /// </summary>
        public void HandleInvertEnabledProperty(string guid)
        {
            TPFormViewItem fviToChange = null;

            foreach (var c in this.Controls)
            {
                // Type equality is exact, so controls whose type derives from Panel (or, below,
                // from TPFormViewItem) are skipped.
                if (c.GetType().Equals(typeof(Panel)))
                {
                    foreach (var c2 in ((Panel)c).Controls)
                    {
                        if (c2.GetType().Equals(typeof(TPFormViewItem)))
                        {
                            TPFormViewItem fv = (TPFormViewItem)c2;
                            if (fv.TPGuid == guid)
                            {
                                 fviToChange = fv;
                                // Exits only the inner loop; the outer loop goes on to any further
                                // Panel children, and a later match would replace this one.
                                break;
                            }
                        }
                    }
                }
            }

            if (fviToChange != null)
            {
                // Always sets true, whatever the link's previous state; TPEnabled marshals to the
                // UI thread itself, so the event may be raised from a worker thread.
                fviToChange.TPEnabled = true;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "Entered TPFormViewContent::~CTOR()");

                    // Removing a freshly created delegate works because delegate equality compares
                    // target and method, so it matches the one added in the constructor.
                    InvertEnabledProperty -= new InvertEnabledPropertyEventHandler(HandleInvertEnabledProperty);

                    if (components != null)
                    {
                        components.Dispose();
                    }

                    DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "Leaved TPFormViewContent::~CTOR()");
        
                }
                finally
                {
                    base.Dispose(disposing);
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
            this.components = new global::System.ComponentModel.Container();
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(TPFormViewContent));
            this.imageList1 = new global::System.Windows.Forms.ImageList(this.components);
            this.panel1 = new global::System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = (global::System.Windows.Forms.ImageListStreamer) (resources.GetObject("imageList1.ImageStream"));
            this.imageList1.TransparentColor = global::System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "_printLogo.png");
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.BackColor = global::System.Drawing.SystemColors.Window;
            this.panel1.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new global::System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new global::System.Drawing.Size(604, 404);
            this.panel1.TabIndex = 2;
            // 
            // TPFormViewContent
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.panel1);
            this.Name = "TPFormViewContent";
            this.Size = new System.Drawing.Size(604, 404);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
