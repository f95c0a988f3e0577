/*
 * Scope node for a server's Connection Service in the console, offering a form view as default and
 * the TPUID list view. Which property pages appear depends on flags that SetNew and SetSetup raise
 * only for the duration of their ShowPropertySheet call; otherwise the general settings page is
 * shown. Refresh requests go out through a static event shared by all nodes.
 */
using System;

using Microsoft.ManagementConsole;
using System.Management;
using System.Windows.Forms;



namespace Dalroto.VelmeBex.BrinoTo
{
    public class TPConnectNode : ScopeNode
    {
        /// <summary>
        /// Constructs an instance of the Plug-in Console ScopeNode.
        /// 
        /// <param name="server">The computer this console is associated to.</param>
        /// </summary>
        public TPConnectNode(string server) : base(true)
        {
            m_server = server;

            base.DisplayName = "Connection Service";
            FormViewDescription form = new FormViewDescription();
            form.DisplayName = DalroTo.Common.Localization.LocalizedResources.GetString("MMCModulDescription");
            form.ViewType = typeof(TPPrintFormView);
            form.ControlType = typeof(MainResultPaneControl);

            //This Node has NodeProperties that will populate the result pane
            this.EnabledStandardVerbs = StandardVerbs.Properties;
            base.ViewDescriptions.Add(form);
            MmcListViewDescription list = new MmcListViewDescription();
            list.DisplayName = "TPUID";
            list.ViewType = typeof(TPConnectListView);
            base.ViewDescriptions.Add(list);
            // Index 0 is the form view added first, so it opens by default.
            base.ViewDescriptions.DefaultIndex = 0;
            m_New = false;

            m_selected = 0;
        }

        protected override void OnAddPropertyPages(PropertyPageCollection propertyPageCollection)
        {
            // m_New is checked before m_Setup. With neither set, as for the Properties verb, the
            // general page is used.
            if (m_New)
            {
                // m_listView is set by TPConnectListView.OnInitialize. SetNew is reached from that
                // view's action, so the field is set by then.
                propertyPageCollection.Add(new NewTPUIDPropPage(true, m_listView, m_server));
            }
            else if (m_Setup)
            {
                propertyPageCollection.Add(new GatewayConfigurationPropPage(m_server));
                propertyPageCollection.Add(new SessionManagerPropPage(m_server));
            }
            else
            {
                propertyPageCollection.Add(new GeneralSettingsPropertyPage(this));
            }
        }

        /// <summary>
        /// The event is static, so handlers receive refreshes from every node. The sender passed is
        /// the string "Refresh", not the node.
        /// </summary>
        public static event System.EventHandler OnRefreshEvent;

        protected override void OnRefresh(AsyncStatus status)
        {
            TriggerRefreshEvent();
        }

        public System.Windows.Forms.Control MainControl
        {
            get
            {
                return m_mainControl;
            }
            set
            {
                m_mainControl = value;
            }
        }

        public void SetNew()
        {
            // The flag is cleared right after ShowPropertySheet returns, so only the pages added
            // during that call see it.
            this.m_New = true;
            this.ShowPropertySheet("New TPUID");
            m_New = false;
        }

        /// <summary>
        /// Shows the "TPConnect Setup" sheet (gateway and session manager pages); m_Setup is true
        /// only while the sheet is being opened.
        /// </summary>
        public void SetSetup()
        {
            this.m_Setup = true;
            this.ShowPropertySheet("TPConnect Setup");
            m_Setup = false;
        }

        public void SetListView(TPConnectListView listView)
        {
            m_listView = listView;
        }

        public void TriggerRefreshEvent()
        {
            System.EventHandler handler = OnRefreshEvent;
            if (handler != null)
            {
                handler("Refresh", new System.EventArgs());
            }
        }

        public string GetServerName()
        {
            return m_server;
        }

        public int GetSelectedItem()
        {
            return m_selected;
        }

        /// <summary>
        /// Stores item before opening the sheet so pages can read it through GetSelectedItem. The
        /// value stays until the next call.
        /// </summary>
        public bool ShowPropertySheet(string title, int item)
        {
            m_selected = item;
            return base.ShowPropertySheet(title);
        }

        private bool m_New;
        private bool m_Setup;

        private TPConnectListView m_listView;

        private string m_server;
        private System.Windows.Forms.Control m_mainControl;

        /// <summary>
        /// Starts at 0 and changes only through ShowPropertySheet(title, item).
        /// </summary>
        private int m_selected;
    }
}
