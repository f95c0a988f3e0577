/*
 * Provides the Windows Forms control shown in the main node's result pane: one embedded web-view
 * user control, larger than the pane, inside a scrolling panel. MMC calls Initialize with the
 * owning form view, from which the control takes its view and MainNode. A small state machine
 * guarded by _stateSync moves from Idle to Refreshing on a refresh request. It returns to Idle
 * when the retrieval callback runs. Both handlers first marshal onto the UI thread.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using DalroTo.Hub.MMC.SnapIn.Controls.FormViews;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.UserControls;

namespace DalroTo.Hub.MMC.SnapIn.Controls.NodeControls
{
    public class MainFormControl : UserControl, IFormViewControl
    {
        #region Constants

        private const int DATAGRID_MIN_WIDTH = 600;
        private const int MAINFORM_MIN_WIDTH = 800;

        private const string HELP_LINK = @"http://www.vendor.example";
        #endregion

        private MainFormFormView parentView_;
        private MainNode parentNode_;
        private FormView parentComponent_;

        /// <summary>
        /// Refresh state. It is checked and moved from Idle to Refreshing under _stateSync, so two
        /// concurrent refresh requests cannot both start.
        /// </summary>
        private SnapinState _state;
        private global::WebViewCtrl.UserControl1 userControl11;
        private readonly object _stateSync = new object();

        #region Construction

        public MainFormControl()
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin");
            InitializeComponent();
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End");
        }

        #endregion

        #region IFormViewControl interface implementation
        /// <summary>
        /// Both casts give null if the view or its scope node is of another type.
        /// </summary>
        public void Initialize(FormView view)
        {
            Log.Trace( MethodBase.GetCurrentMethod().Name + " ...Begin" );
            this.parentComponent_ = view;
            this.parentView_ = view as MainFormFormView;
            this.parentNode_ = view.ScopeNode as MainNode;

            this.Dock = DockStyle.Fill;
            this.AutoScroll = true;
            Log.Trace( MethodBase.GetCurrentMethod().Name + " ...End" );
        }
        #endregion

        #region Private methods

        private void MainForm_Refresh(EventArgs args )
        {
            // Calls from other threads re-enter this method on the UI thread through SafeInvoke
            // and then return here.
            if ( this.InvokeRequired)
            {
                this.SafeInvoke(() => MainForm_Refresh(args),true);
                return;
            }

            Log.Trace( MethodBase.GetCurrentMethod().Name + " ...Begin" );

            lock ( _stateSync )
            {
                // A refresh that arrives while another is in progress is logged and ignored, not
                // queued.
                if ( _state != SnapinState.Idle )
                {
                    Log.Debug( $"{MethodBase.GetCurrentMethod().Name} ...Is currently {_state}" );
                    Log.Trace( MethodBase.GetCurrentMethod().Name + " ...End" );
                    return;
                }

                _state = SnapinState.Refreshing;
            }

            Log.Trace( MethodBase.GetCurrentMethod().Name + " ...End" );
        }


        private void RetrieveDataFinished_Callback( object task, object param )
        {
            if ( this.InvokeRequired )
            {
                this.SafeInvoke( () => RetrieveDataFinished_Callback( task, param ), true );
                return;
            }
            Log.Trace( MethodBase.GetCurrentMethod().Name + " ...Begin" );
            SuspendLayout();

            ResumeLayout( false );
            // Returning to Idle lets the next MainForm_Refresh start a new cycle.
            _state = SnapinState.Idle;
            Log.Trace( MethodBase.GetCurrentMethod().Name + " ...End" );
        }

        #endregion

        /// <summary>
        /// Creates the embedded control at 1600 by 880 inside a 680 by 441 control, so AutoScroll
        /// supplies scroll bars. The embedded control receives the localized module description and
        /// the text to show when it fails to load.
        /// </summary>
        private void InitializeComponent()
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin");
            var _ = new System.ComponentModel.ComponentResourceManager(typeof(MainFormControl));
            this.userControl11 = new global::WebViewCtrl.UserControl1();
            this.SuspendLayout();

            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.AutoScroll = true;
            // 
            // userControl11
            // 
            this.userControl11.Location = new System.Drawing.Point(0, 0);
            this.userControl11.Name = "userControl11";
            this.userControl11.Size = new System.Drawing.Size(1600, 880);
            this.userControl11.TabIndex = 0;
            this.userControl11.setSnapInDescr(Resources.MMC_ModulDescriptionBasic);
            this.userControl11.setVWLoadError(Resources.ERROR_VW2Failed);
            // 
            // MainFormControl
            // 
            this.Controls.Add(this.userControl11);
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(248)))), ((int)(((byte)(248)))));
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "MainFormControl";
            this.Size = new System.Drawing.Size(680, 441);
            this.ResumeLayout(false);
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End");
        }
    }
}
