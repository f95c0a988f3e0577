/*
 * The structures are blittable or carry Unicode strings, so they can be marshaled to and from the
 * COM picker and query window unchanged. The picker reads DSOP_INIT_INFO, which points to an
 * unmanaged array of DSOP_SCOPE_INIT_INFO, and reports each chosen object as a DS_SELECTION.
 * OPENQUERYWINDOW opens the query window, with DSQUERYINITPARAMS passed through its handler
 * pointer, and DSOBJECTNAMES carries the objects it returns. Field order and types must stay as
 * they are, since the native side reads by position.
 */
using System;
using System.Runtime.InteropServices;

namespace DalroTo.Common.UIComponents.ObjectPicker
{
    /// <summary>
    /// The Windows SDK structures of the directory object picker (objsel.h) and the directory query
    /// window (cmnquery.h, dsquery.h), in their native layouts.
    /// </summary>
    [ComVisible(false)]
    public class ObjectPickerTypes
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct DSOP_UPLEVEL_FILTER_FLAGS
        {
            /// <summary>
            /// Filters that apply to uplevel scopes in any domain mode.
            /// </summary>
            public uint flBothModes;
            public uint flMixedModeOnly;
            public uint flNativeModeOnly;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DSOP_FILTER_FLAGS
        {
            /// <summary>
            /// Filters for uplevel scopes, then the single flag set for downlevel scopes.
            /// </summary>
            public DSOP_UPLEVEL_FILTER_FLAGS Uplevel;
            public uint flDownlevel;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DSOP_SCOPE_INIT_INFO
        {
            /// <summary>
            /// Must hold the struct's own size, as Marshal.SizeOf gives it.
            /// </summary>
            public uint cbSize;
            public uint flType;
            public uint flScope;
            public DSOP_FILTER_FLAGS FilterFlags;
            /// <summary>
            /// Marshaled as pointers to null-terminated UTF-16 strings; null passes a null pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pwzDcName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pwzADsPath;
            /// <summary>
            /// Filled in by the picker with the result for this scope.
            /// </summary>
            public int hr;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DSOP_INIT_INFO
        {
            /// <summary>
            /// Must hold the struct's own size, as Marshal.SizeOf gives it.
            /// </summary>
            public uint cbSize;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pwzTargetComputer;
            /// <summary>
            /// Count of the entries at aDsScopeInfos.
            /// </summary>
            public uint cDsScopeInfos;
            /// <summary>
            /// Unmanaged memory holding cDsScopeInfos scope structs back to back; the caller
            /// allocates and frees it.
            /// </summary>
            public IntPtr aDsScopeInfos;
            public uint flOptions;
            /// <summary>
            /// Count of the string pointers at apwzAttributeNames.
            /// </summary>
            public uint cAttributesToFetch;
            /// <summary>
            /// Unmanaged array of pointers to attribute names; null when no attributes are fetched.
            /// </summary>
            public IntPtr apwzAttributeNames;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DS_SELECTION
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pwzName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pwzADsPath;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pwzClass;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pwzUPN;
            /// <summary>
            /// Points to one VARIANT per requested attribute, in the order of apwzAttributeNames.
            /// </summary>
            public IntPtr pvarFetchedAttributes;
            /// <summary>
            /// The scope type in which the object was found.
            /// </summary>
            public uint flScopeType;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DSOBJECT
        {
            public uint dwFlags;
            public uint dwProviderFlags;
            /// <summary>
            /// Byte offsets from the start of the DSOBJECTNAMES block to the object's name and
            /// class strings.
            /// </summary>
            public uint offsetName;
            public uint offsetClass;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DSOBJECTNAMES
        {
            public Guid clsidNamespace;
            /// <summary>
            /// Number of valid entries in aObjects.
            /// </summary>
            public uint cItems;
            /// <summary>
            /// The native array is variable in length; marshaling reads a fixed 500 entries, of
            /// which only the first cItems describe objects.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 500)]
            public DSOBJECT[] aObjects;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct OPENQUERYWINDOW
        {
            /// <summary>
            /// Must hold the struct's own size, as Marshal.SizeOf gives it.
            /// </summary>
            public uint cbStruct;
            public uint dwFlags;
            public Guid clsidHandler;
            /// <summary>
            /// Points to the handler's own parameters, such as a DSQUERYINITPARAMS for the
            /// directory query handler.
            /// </summary>
            public IntPtr pHandlerParameters;
            public Guid clsidDefaultForm;
            public IntPtr pPersistQuery;
            public IntPtr pFormParameters;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DSQUERYINITPARAMS
        {
            /// <summary>
            /// Must hold the struct's own size, as Marshal.SizeOf gives it.
            /// </summary>
            public uint cbStruct;
            public uint dwFlags;
            /// <summary>
            /// Unicode strings marshaled as pointers; a null field passes a null pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pDefaultScope;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pDefaultSaveLocation;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pUserName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pPassword;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pServer;
        }
    }

    public partial class ObjectPicker
    {
        /// <summary>
        /// CLSID_DsObjectPicker: Windows creates the picker through COM.
        /// </summary>
        [ComImport, Guid("17D6CCD8-3B7B-11D2-B9E0-00C04FD8DBF7")]
        protected class ObjectPickerDialog
        {
        }

        /// <summary>
        /// CLSID_CommonQuery: the directory query window.
        /// </summary>
        [ComImport, Guid("83BC5EC0-6F2A-11D0-A1C4-00AA00C16E65")]
        protected class CommonQuery
        {
        }
    }
}
