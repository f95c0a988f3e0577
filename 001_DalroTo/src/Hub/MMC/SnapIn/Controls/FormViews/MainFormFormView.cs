/*
 * Hosts MainFormControl as the form view MMC shows for the main node. At initialization it keeps a
 * typed reference to the hosted control. On each show it enables the node's Refresh verb, so MMC
 * refreshes reach MainNode.OnRefresh. All other lifecycle hooks pass straight to the FormView
 * base.
 */
using Microsoft.ManagementConsole;
using DalroTo.Hub.MMC.SnapIn.Controls.NodeControls;

namespace DalroTo.Hub.MMC.SnapIn.Controls.FormViews
{
    public class MainFormFormView : FormView
    {

        private MainFormControl mainControl_;

        #region ViewBase implementation

        protected override void OnInitialize( AsyncStatus status )
        {
            base.OnInitialize( status );
            // The cast yields null if the hosted control is of another type, so mainControl_ has
            // to be null-checked before use.
            mainControl_ = Control as MainFormControl;
        }

        protected override void OnAction( Action action, AsyncStatus status )
        {
            base.OnAction( action, status );
        }

        protected override void OnDelete( SyncStatus status )
        {
            base.OnDelete( status );
        }

        protected override void OnRefresh( AsyncStatus status )
        {
            base.OnRefresh( status );
        }

        protected override void OnShow()
        {
            base.OnShow();
            // OR-ing keeps any verbs already enabled on the node and adds Refresh.
            ScopeNode.EnabledStandardVerbs |= StandardVerbs.Refresh;
        }

        protected override byte[] OnGetSharedData( object selectionValue, WritableSharedDataItem item, SyncStatus status )
        {
            return base.OnGetSharedData( selectionValue, item, status );
        }

        protected override byte[] OnSaveCustomData( SyncStatus status )
        {
            return base.OnSaveCustomData( status );
        }

        protected override void OnLoadCustomData( AsyncStatus status, byte[] customData )
        {
            base.OnLoadCustomData( status, customData );
        }

        protected override void OnShutdown( SyncStatus status )
        {
            base.OnShutdown( status );
        }
        #endregion

    }
}
