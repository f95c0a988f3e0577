/*
 * Defines an MMC snap-in scope node that shows one form view and publishes an interface pointer
 * through the console's shared data. The constructor sets the localized titles, then registers
 * TPFormView with TPFormViewContent as the default view. It then stores the IUnknown pointer of
 * EVTERIARegister.Instance as bytes under LorlaTia.ClipboardFormatId, and OnGetSharedData returns
 * those bytes when MMC asks for them. The titles come from LocalizedResources, so they are empty
 * unless it was initialized on the constructing thread.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.ManagementConsole;

namespace DalroTo.VelmeBex
{
    [NodeTypeAttribute("{53F21A59-11E5-4ee3-8ED2-3D4337FC854A}", Description = "Extensible Scope Node")]
    public class TPScopeNode : ScopeNode
    {
        public TPScopeNode() : base(false)
        {
            DalroTo.Common.Logging.DbgLog.GetInstance().Log(DalroTo.Common.Logging.DbgLog.LogLevel.Trace, @"TPScopeNode.cpp", 49, @"Entered TPScopeNode::CTOR()");
            this.DisplayName = DalroTo.Common.Localization.LocalizedResources.GetString(@"SCOPENODE_TITLE");
            this.ImageIndex = 0;

            FormViewDescription viewDescription = new FormViewDescription();
            viewDescription.DisplayName = DalroTo.Common.Localization.LocalizedResources.GetString(@"FRMVIEW_DISPLAY_NAME");
            viewDescription.ViewType = typeof(TPFormView);
            viewDescription.ControlType = typeof(TPFormViewContent);

            this.ViewDescriptions.Add(viewDescription);
            // This is the only view added, so index 0 makes the form view the default.
            this.ViewDescriptions.DefaultIndex = 0;

            PutThisRefIntoClipboard();
            DalroTo.Common.Logging.DbgLog.GetInstance().Log(DalroTo.Common.Logging.DbgLog.LogLevel.Trace, @"TPScopeNode.cpp", 72, @"Leaved TPScopeNode::CTOR()");
        }

        /// <summary>
        /// Returns the bytes that PutThisRefIntoClipboard stored under LorlaTia.ClipboardFormatId,
        /// and marks the status complete first.
        /// </summary>
        protected override byte[] OnGetSharedData(WritableSharedDataItem item, SyncStatus status)
        {
            DalroTo.Common.Logging.DbgLog.GetInstance().Log(DalroTo.Common.Logging.DbgLog.LogLevel.Trace, @"TPScopeNode.cpp", 80, @"Entered TPScopeNode::OnGetSharedData()");
            status.Title = DalroTo.Common.Localization.LocalizedResources.GetString(@"TPSCOPENODE_ONGET_STATUS");
            // Reads back the item the constructor added, using the same format id as the key.
            WritableSharedDataItem result = SharedData.GetItem(LorlaTia.ClipboardFormatId);
            status.Complete(string.Empty, true);
            DalroTo.Common.Logging.DbgLog.GetInstance().Log(DalroTo.Common.Logging.DbgLog.LogLevel.Trace, @"TPScopeNode.cpp", 86, @"Returning TPScopeNode::OnGetSharedData()");
            return result.GetData();
        }

        // we need to stash away a reference to our COM object in a part of global share data
        private void PutThisRefIntoClipboard()
        {
            DalroTo.Common.Logging.DbgLog.GetInstance().Log(DalroTo.Common.Logging.DbgLog.LogLevel.Trace, @"TPScopeNode.cpp", 95, @"Entered TPScopeNode::PutThisRefIntoClipboard()");
            WritableSharedDataItem item = new WritableSharedDataItem(LorlaTia.ClipboardFormatId, false);

            // The shared pointer belongs to the EVTERIARegister singleton, not to this node.
            IntPtr ptrP0 = Marshal.GetIUnknownForObject(EVTERIARegister.Instance);
            // Widening to 64 bits gives the same eight-byte layout in 32-bit and 64-bit processes.
            long lPtrV = ptrP0.ToInt64();
            // Marshal.SizeOf(typeof(long)) is 8, so the buffer always holds eight bytes.
            Byte[] ptrP = new Byte[Marshal.SizeOf(typeof(long))];
            int i = 0;
            while (i < Marshal.SizeOf(typeof(long)))
            {
                // Little endian only
                ptrP[i] = (Byte)(lPtrV & 0xFF);
                // Shifts the next byte down; a pointer of 0x1234 becomes 34 12 00 00 00 00 00 00.
                lPtrV >>= 8;
                ++i;
            }

            item.SetData(ptrP);
            // Adding the item to SharedData is what lets MMC later ask this node for data in that
            // format.
            SharedData.Add(item);
            DalroTo.Common.Logging.DbgLog.GetInstance().Log(DalroTo.Common.Logging.DbgLog.LogLevel.Trace, @"TPScopeNode.cpp", 114, @"Leaved TPScopeNode::PutThisRefIntoClipboard()");
            return;
        }
    }
}
