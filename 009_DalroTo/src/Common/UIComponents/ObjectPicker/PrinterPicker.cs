/*
 * Opens the directory common query dialog through a COM object and turns the objects the user
 * picks into DirectoryEntry instances. ShowPrinterPicker builds the window and handler parameter
 * structures in unmanaged memory, opens the dialog, and hands any returned IDataObject to
 * CommonQueryResult. That helper reads a DsObjectNames block from an HGLOBAL and fills a static
 * list from its name offsets. The list is shared by every instance, is replaced on each call, and
 * is set to null whenever nothing comes back or any step throws.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using Microsoft.Win32;
using DalroTo.Common.Native;
using DalroTo.Common.UIComponents.ObjectPicker;

namespace DalroTo.Common.UIComponents.ObjectPicker
{
    [ComVisible(false)]
    public class PrinterPicker : ObjectPicker
    {
        /// <summary>
        /// Shared by all PrinterPicker instances; each call assigns a new list or null, so a list
        /// returned earlier is not changed by later calls.
        /// </summary>
        private static List<DirectoryEntry> m_PrinterEntry;

        /// <summary>
        /// Requires a non-null data object and leaves its result in m_PrinterEntry rather than
        /// returning it.
        /// </summary>
        private static void CommonQueryResult(System.Runtime.InteropServices.ComTypes.IDataObject dataObject)
        {
            if (dataObject == null)
            {
                throw new ArgumentException("Invalid IDataObject specified.");
            }

            // Filled by GetData; the defaults only matter if GetData throws, and then mediumUsed
            // stays false so nothing is released.
            STGMEDIUM stgMedium = default(STGMEDIUM);
            stgMedium.tymed = TYMED.TYMED_HGLOBAL;
            stgMedium.unionmember = IntPtr.Zero;
            stgMedium.pUnkForRelease = null;

            FORMATETC formatEtc = default(FORMATETC);
            // DataFormats.GetFormat registers the named format if it is not yet known, and its id
            // is narrowed to the short that FORMATETC expects.
            formatEtc.cfFormat = (short)DataFormats.GetFormat("DsObjectNames").Id;
            formatEtc.ptd = IntPtr.Zero;
            formatEtc.dwAspect = DVASPECT.DVASPECT_CONTENT;
            formatEtc.lindex = -1;
            formatEtc.tymed = TYMED.TYMED_HGLOBAL;

            IntPtr globalData = IntPtr.Zero;
            long address = 0L;

            bool mediumUsed = false;

            try
            {
                // Get the data based on the requested format.
                dataObject.GetData(ref formatEtc, out stgMedium);
                // Set only after GetData returns, so ReleaseStgMedium runs only on a medium the
                // data object actually filled.
                mediumUsed = true;

                // Note that the data is an HGLOBAL, so the following will work.
                globalData = Kernel32.GlobalLock(stgMedium.unionmember);
                // The block's start is kept as a number because the name offsets are relative to
                // it, e.g. a block at 0x1000 with offsetName 0x40 puts the name at 0x1040.
                address = (long)globalData;
                IntPtr pt = new IntPtr(address);
                ObjectPickerTypes.DSOBJECTNAMES dsObjects = (ObjectPickerTypes.DSOBJECTNAMES)Marshal.PtrToStructure(pt, typeof(ObjectPickerTypes.DSOBJECTNAMES));
                // The loop reads at most 500 entries, so with cItems of 620 only the first 500
                // names are kept.
                m_PrinterEntry = new List<DirectoryEntry>();

                // Parse the data.
                for (int i = 0; i < Math.Min((int)dsObjects.cItems, 500); i++)
                {
                    // Extract the name of the object.
                    pt = new IntPtr(dsObjects.aObjects[i].offsetName + address);
                    // Each name is read as a UTF-16 string at its offset and used as the
                    // DirectoryEntry path.
                    DirectoryEntry de = new DirectoryEntry((string)Marshal.PtrToStringUni(pt));
                    m_PrinterEntry.Add(de);
                }
            }
            catch (Exception)
            {
                // Entries already gathered are discarded, so the caller gets null rather than a
                // partial list.
                m_PrinterEntry = null;
            }
            finally
            {
                // Unlock and release run in this order so the HGLOBAL is unlocked before
                // ReleaseStgMedium frees it.
                if (globalData != IntPtr.Zero)
                {
                    Kernel32.GlobalUnlock(globalData);
                }
                if (mediumUsed)
                {
                    Ole32.ReleaseStgMedium(ref stgMedium);
                }
            }
        }


        /// <summary>
        /// Returns the shared list, or null when the dialog yields no data object or any step
        /// throws.
        /// </summary>
        public List<DirectoryEntry> ShowPrinterPicker(IntPtr parentWindow)
        {
            ObjectPicker.IID_ICommonQuery iiD_ICommonQuery = null;
            System.Runtime.InteropServices.ComTypes.IDataObject dataObject = null;

            ObjectPickerTypes.OPENQUERYWINDOW openQueryWindow = default(ObjectPickerTypes.OPENQUERYWINDOW);
            ObjectPickerTypes.DSQUERYINITPARAMS dsQueryInitParams = default(ObjectPickerTypes.DSQUERYINITPARAMS);
            IntPtr intPtr1 = IntPtr.Zero;
            IntPtr intPtr2 = IntPtr.Zero;

            try
            {
                // Each pointer is saved as soon as it is allocated, so the finally block frees
                // whichever allocations succeeded.
                IntPtr ptrpOpenQueryWindow = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ObjectPickerTypes.OPENQUERYWINDOW))); intPtr1 = ptrpOpenQueryWindow;
                IntPtr ptrpDsQueryInitParams = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ObjectPickerTypes.DSQUERYINITPARAMS))); intPtr2 = ptrpDsQueryInitParams;
                openQueryWindow.cbStruct = (uint)Marshal.SizeOf(openQueryWindow);
                dsQueryInitParams.cbStruct = (uint)Marshal.SizeOf(dsQueryInitParams);
                dsQueryInitParams.dwFlags = 1u;
                dsQueryInitParams.pDefaultSaveLocation = "";
                dsQueryInitParams.pDefaultScope = "";
                dsQueryInitParams.pPassword = "";
                dsQueryInitParams.pServer = "";
                dsQueryInitParams.pUserName = "";
                openQueryWindow.dwFlags = 1059u;
                openQueryWindow.clsidHandler = new Guid(2317608542u, 12738, 4560, 137, 28, 0, 160, 36, 171, 45, 187);
                openQueryWindow.clsidDefaultForm = new Guid(3044536432u, 32482, 4560, 145, 63, 0, 170, 0, 193, 110, 101);
                openQueryWindow.pFormParameters = IntPtr.Zero;
                // The handler parameters are copied out first so their pointer can be stored in
                // openQueryWindow, which is copied last because StructureToPtr takes the values
                // present at the time of the call.
                Marshal.StructureToPtr(dsQueryInitParams, intPtr2, fDeleteOld: false);
                openQueryWindow.pHandlerParameters = intPtr2;
                // Casting the COM object to the interface queries it for that interface.
                iiD_ICommonQuery = (ObjectPicker.IID_ICommonQuery)new CommonQuery();
                Marshal.StructureToPtr(openQueryWindow, intPtr1, fDeleteOld: false);
                iiD_ICommonQuery.OpenQueryWindow(parentWindow, intPtr1, out dataObject);
                // A null data object is handled like an empty result and clears the list.
                if (dataObject != null)
                {
                    CommonQueryResult(dataObject);
                }
                else
                {
                    m_PrinterEntry = null;
                }
            }
            catch (Exception)
            {
                m_PrinterEntry = null;
            }
            finally
            {
                if (intPtr1 != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(intPtr1);
                }
                if (intPtr2 != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(intPtr2);
                }
            }
            // The returned reference is the same object now held in the static field.
            return m_PrinterEntry;
        }
    }
}
