/*
 * Defines an MMC scope node whose result pane is a single PrinterView list view, and which holds a
 * server name, a cluster flag and a child view for other code to set. A refresh from MMC is passed
 * on to RefreshEvent so subscribers can reload the view.
 */
using System;
using System.Runtime.Serialization.Formatters;
using System.Windows.Forms;
using System.Management;
using System.Security.Permissions;
using System.Text;
using System.Net.Sockets;
using Microsoft.Win32;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced; 

using DalroTo.Common.Localization;
using DalroTo.Common.Logging;

namespace DalroTo.VelmeBex.WELROTRO.Gui
{
    public class PVLViewNode : ScopeNode 
    {
        public PVLViewNode (string serverName) : base(true)
        {
            ImageIndex = 5;
            SelectedImageIndex = 5;
            DisplayName = LocalizedResources.GetString("CAPTION_PVLNODE");
            Server = serverName;

            MmcListViewDescription viewDescription = new MmcListViewDescription(); 
			viewDescription.DisplayName = DisplayName; 
 
			// MMC creates the PrinterView for this node. ExcludeScopeNodes keeps child scope nodes
			// out of its list.
			viewDescription.ViewType = typeof(PrinterView); 
			viewDescription.Options = MmcListViewOptions.ExcludeScopeNodes; 
			ViewDescriptions.Add(viewDescription); 
			ViewDescriptions.DefaultIndex = 0; 
        }


        /// <summary>
        /// MMC calls this on refresh. The status argument is not used, and the work is left to the
        /// RefreshEvent handlers.
        /// </summary>
        protected override void OnRefresh(AsyncStatus status) 
        { 
            TriggerRefreshEvent(); 
        }

		public void TriggerRefreshEvent() { 
            RefreshEvent(this, new EventArgs()); 
        } 


		#region attributes
		public event System.EventHandler RefreshEvent; 

		/// <summary>
		/// Being static, this one value is shared by all nodes, and it starts at 0.
		/// </summary>
		public static ulong _tpExtId = 0;

		private string strServer;
        public string Server
        {
            get { return strServer; }
            set { strServer = value; }
        }

        private bool isCluster;
        public bool IsCluster
        {
            get { return isCluster; }
            set { isCluster = value; }
        }

        private PrinterView childView;
        public PrinterView ChildView
        {
            get { return childView; }
            set { childView = value; }
        }
		#endregion

    }
}
