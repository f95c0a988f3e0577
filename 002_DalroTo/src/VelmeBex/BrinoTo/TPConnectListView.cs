/*
 * Shows the sessions of the console's server as an MMC list and lets the user add, edit, delete
 * and push them to other servers. OnInitialize must run first: it links the view to its
 * TPConnectNode, reads the server name and creates the WMIMethods used by Refresh, OnDelete and
 * SendConf. New and setup actions are forwarded to the node, and editing opens this view's
 * property sheet. Send Configuration hands the local setup and sessions to ChangeServerData for
 * each chosen server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows.Forms;

using Microsoft.ManagementConsole;

using DalroTo.Common.UIComponents.ObjectPicker;
using DalroTo.Common;

namespace Dalroto.VelmeBex.BrinoTo
{
    public class TPConnectListView : MmcListView
    {
        private const string SourceFile = "W:\\ws\\BrinoTo_20230223_154536_CET\\BrinoTo\\TPConnectListView.cpp";

        public TPConnectListView()
        {
        }

        /// <summary>
        /// Rebuilds all rows from a fresh session query. The rows are cleared first, so a failed
        /// query leaves the list empty rather than stale.
        /// </summary>
        public void Refresh()
        {
            ResultNodes.Clear();
            ManagementObjectCollection instances = m_wmimethods.GetInstances();
            if (instances == null)
            {
                 CDbgLog.GetInstance().Log(SourceFile, 118, LogLevel.Error, "Refresh failed", new object[] { });
                return;
            }
            foreach (ManagementObject obj in instances)
            {
                ResultNode row = new ResultNode();
                
                row.ImageIndex = 1;
                // Each row shows TPUID as the node name, then key and connected state as
                // sub-items, matching the column order set in OnInitialize.
                row.DisplayName = obj["TPUID"].ToString();
                row.SubItemDisplayNames.Add(obj["AuthKey"].ToString());
                row.SubItemDisplayNames.Add(obj["IsConnected"].ToString());

                ResultNodes.Add(row);
            }

            GC.Collect();
        }

        protected override void OnInitialize(AsyncStatus status)
        {
            CDbgLog.GetInstance().Log(SourceFile, 48, LogLevel.Debug, "Initialize ListView", new object[] { });

            base.OnInitialize(status);

            (base.ScopeNode as TPConnectNode).SetListView(this);
            string server = (base.ScopeNode as TPConnectNode).GetServerName();
            m_server = server;
            m_wmimethods = new WMIMethods(server);
            base.Columns[0].Title = "TPUID";
            base.Columns[0].SetWidth(200);
            base.Columns.Add(new MmcListViewColumn("AuthKey", 200));
            base.Columns.Add(new MmcListViewColumn("Conected", 100));
            // Refresh runs only after m_wmimethods has been created above.
            Refresh();
            
            base.ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("&New", "Add a new TPUID", 1));
            base.ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("&Properties", "Show properties of TPConnect Service", 2));
            base.ActionsPaneItems.Add(new ActionSeparator());
            base.ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Send Configuration...", "Send Configuration to Server", 3));
        }

        protected override void OnAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
        {
            // Actions are told apart by the ImageIndex they were created with: 1 for a new TPUID,
            // 2 for service setup and 3 for send configuration.
            switch (action.ImageIndex)
            {
                case 1:
                    ((TPConnectNode)this.ScopeNode).SetNew();
                    break;
                case 2:
                    ((TPConnectNode)this.ScopeNode).SetSetup();
                    break;
                case 3:
                    string[] szServerNames = new ComputerPicker( true ).ShowComputerPicker( IntPtr.Zero );
                    
                    // Only the first picked entry is used, and SendConf splits it on ';', so it
                    // can hold several names. A null or empty pick does nothing.
                    if( szServerNames != null && szServerNames[0] != "" )
                    {
                        SendConf( szServerNames[0] );
                    }
                    break;
                default:
                    break;
            }
        }

        protected override void OnSelectionChanged(SyncStatus status)
        {
            switch (base.SelectedNodes.Count)
            {
                case 0:
                    base.SelectionData.Clear();
                    base.SelectionData.ActionsPaneItems.Clear();
                    break;

                default:
                    // Any selection, single or multiple, gets the Edit action and the Delete verb.
                    // The property data uses the first selected node.
                    base.SelectionData.Update(base.SelectedNodes[0], base.SelectedNodes.Count > 1, null, null);
                    base.SelectionData.ActionsPaneItems.Clear();
                    base.SelectionData.ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("&Edit", "Edit the selected TPUID", 1));
                    base.SelectionData.EnabledStandardVerbs = StandardVerbs.Delete;
                    break;
            }
        }

        protected override void OnSelectionAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
        {
            switch (action.ImageIndex)
            {
                case 1:
                    base.SelectionData.ShowPropertySheet("Edit TPUID");
                    break;
                default:
                    break;
            }
        }

        protected override void OnAddPropertyPages(PropertyPageCollection propertyPageCollection)
        {
            if (base.SelectedNodes.Count == 0)
            {
                throw new Exception("there should be at least one selection");
            }
            // Passes false here, where TPConnectNode passes true for the New action.
            propertyPageCollection.Add(new NewTPUIDPropPage(false, this, m_server));
        }

        protected override void OnDelete(SyncStatus status)
        {
            // Nodes are deleted in selection order, and the loop stops at the first WMI failure.
            // Earlier nodes stay deleted, while the failed node and any later ones stay listed.
            foreach (ResultNode node in base.SelectedNodes)
            {
                if (!m_wmimethods.DeleteInstance((UInt32)Convert.ToInt32(node.DisplayName)).IsSuccess())
                {
                    CDbgLog.GetInstance().Log(SourceFile, 195, LogLevel.Error, "DeleteInstance failed", new object[] { });
                    break;
                }

                base.ResultNodes.Remove(node);
            }
        }

        protected void SendConf(string serverNames)
        {
            // Each name gets its own ChangeServerData, which does the whole sync in its
            // constructor. The local setup and sessions are queried again for every target, and an
            // exception from one target ends the loop for the rest.
            string[] names = serverNames.Split(';');

            for (int i = 0; i < names.Length; ++i)
            {
                ChangeServerData data = new ChangeServerData(names[i], m_wmimethods.GetSetupData(), m_wmimethods.GetInstances());
            }
        }

        private WMIMethods m_wmimethods;
        private string m_server;
    }
}
