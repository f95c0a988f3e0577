/*
 * Hosts NewTPUIDControl as a property page titled TPUID, in create or edit mode fixed at
 * construction. When editing, initialization loads the sheet's selected result node into the
 * control. Apply and OK pass that same node to the control's UpdateData only when the page is
 * dirty, and return its result.
 */
namespace Dalroto.VelmeBex.BrinoTo
{
    using System.Runtime.InteropServices;

    using DalroTo.Common;
    using Microsoft.ManagementConsole;

    public class NewTPUIDPropPage : PropertyPage
    {
        NewTPUIDControl newTPUIDControl;

        private bool m_bCreateNew;
        private string m_server;

        public NewTPUIDPropPage([MarshalAs(UnmanagedType.U1)] bool createnew, TPConnectListView listView, string server)
        {
            this.m_bCreateNew = createnew;
            this.m_server = server;

            this.Title = "TPUID";
            this.Control = this.newTPUIDControl = new NewTPUIDControl(this, this.m_bCreateNew, listView, m_server);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // In create mode the boxes start empty, so nothing is loaded.
            if (!m_bCreateNew)
            {
                // The cast throws if the sheet's selection object is not a ResultNode.
                this.newTPUIDControl.RefreshData((ResultNode)(object)base.ParentSheet.SelectionObject);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool OnApply()
        {
            bool retVal = true;
            if (base.Dirty)
            {
                // A false result from UpdateData becomes the page's Apply result.
                retVal = newTPUIDControl.UpdateData((ResultNode)(object)base.ParentSheet.SelectionObject);

            }
            return retVal;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool OnOK()
        {
            return OnApply();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool QueryCancel()
        {
            return true;
        }

        protected override void OnCancel()
        { }

        protected override void OnDestroy()
        {
        }

    }
}
