/*
 * Defines the single scope node the extension adds; its result pane is a form that hosts
 * MainFormControl. The node keeps the WMI data source and server name it was built with. It raises
 * a throttled RefreshEvent from MMC refreshes or from TriggerRefreshEvent. It also ties an edit
 * action's enabled state to whether EditEvent has subscribers.
 */
using System;
using Microsoft.ManagementConsole;
using DalroTo.MMC.AutoConnect.Data.Retriever;

namespace DalroTo.Hub.MMC
{
    public class MainNode : ScopeNode
    {
        /// <summary>
        /// Time of the last raised RefreshEvent. It starts at DateTime.MinValue, so the first
        /// refresh always passes the throttle.
        /// </summary>
        private DateTime lastRefresh_;

        private bool bMmcMode_;
        
        #region Construction

        /// <summary>
        /// The base(true) argument hides the node's expand icon.
        /// </summary>
        public MainNode(WmiDataSource wmiDataSource)
            : base(true)
        {
            WmiSource = wmiDataSource;

            #region Initialize scope node itself

            // Set its display name
            DisplayName = Resources.NODECAPTION_Hub;

            #endregion

            #region Initialize result pane

            // Set view mode to form
            if (ViewDescriptions != null)
            {
                // The form view takes the node's display name and creates a MainFormControl for
                // the result pane.
                FormViewDescription viewDescr = new FormViewDescription(typeof(DalroTo.Hub.MMC.SnapIn.Controls.NodeControls.MainFormControl)) {DisplayName = DisplayName};
                ViewDescriptions.Add(viewDescr);
            }

            #endregion
        }

        /// <summary>
        /// Without this overload, ServerName stays "localhost".
        /// </summary>
        public MainNode(WmiDataSource dataSource, string serverName) : this(dataSource)
        {
            ServerName = serverName;
        }

        #endregion

        public event EventHandler RefreshEvent;

        public void TriggerRefreshEvent()
        {
            // A null status lets callers outside an MMC action reuse the throttled refresh path.
            OnRefresh( null );
        }

        protected override void OnRefresh(AsyncStatus status)
        {
            base.OnRefresh( status );

            if ( RefreshEvent != null )
            {
                // Refreshes within 1500 ms of the last raised one are dropped, and only raised
                // ones move the timestamp. For example, refreshes at 0 s, 1.0 s and 1.6 s raise
                // the event at 0 s and 1.6 s.
                if ( ( DateTime.Now - lastRefresh_).TotalMilliseconds > 1500 )
                {
                    RefreshEvent( this, EventArgs.Empty );
                    lastRefresh_ = DateTime.Now;
                }
            }
        }

        protected override void OnAddPropertyPages(PropertyPageCollection pp)
        {
            base.OnAddPropertyPages( pp );
        }

        public WmiDataSource WmiSource { get; private set; }

        public string ServerName { get; private set; } = "localhost";

        private Microsoft.ManagementConsole.Action _editAction;

        private event EventHandler _editEvent;

        /// <summary>
        /// The edit action is enabled as soon as anyone subscribes and is disabled again only when
        /// the last subscriber leaves.
        /// </summary>
        public event EventHandler EditEvent
        {
            add
            {
                _editEvent += value;
                _editAction.Enabled = true;
            }
            remove
            {
                _editEvent -= value;
                if (_editEvent == null)
                    _editAction.Enabled = false;
            }
        }

        /// <summary>
        /// Set by the extension from IsInMmcMode right after the node is created.
        /// </summary>
        public bool MmcMode 
        {
            get => bMmcMode_;
            set => bMmcMode_ = value;
        }
    }
}
