/*
 * Drives the Windows directory object picker dialog through COM. ObjectPickerFlags holds the flag
 * values used to fill its configuration structures. ObjectPicker marshals one scope description
 * plus init options into unmanaged memory and initializes the COM picker with them. It then shows
 * the dialog and copies each selection from the returned selection list into ADItem objects.
 * ComputerPicker fixes the scope to computers (plus groups for multiple selection), initializes on
 * its first show and can reduce the result to names; ShowPicker returns null until Init has
 * succeeded.
 */
#region Using Directives

using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using DalroTo.Common.Logging;
using DalroTo.Common.Native;
using IDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

#endregion

namespace DalroTo.Common.UIComponents.ObjectPicker
{
    [ComVisible(false)]
    public class ObjectPickerFlags
    {
        /// <summary>
        /// Each value combines the 0x80000000 bit with one distinct lower bit, so several can be
        /// ORed into FilterFlags.flDownlevel and the high bit stays set.
        /// </summary>
        public enum DSOP_DOWNLEVEL_FLAGS : uint
        {
            DSOP_DOWNLEVEL_FILTER_USERS = 0x80000001u,
            DSOP_DOWNLEVEL_FILTER_LOCAL_GROUPS = 0x80000002u,
            DSOP_DOWNLEVEL_FILTER_GLOBAL_GROUPS = 0x80000004u,
            DSOP_DOWNLEVEL_FILTER_COMPUTERS = 0x80000008u,
            DSOP_DOWNLEVEL_FILTER_WORLD = 0x80000010u,
            DSOP_DOWNLEVEL_FILTER_AUTHENTICATED_USER = 0x80000020u,
            DSOP_DOWNLEVEL_FILTER_ANONYMOUS = 0x80000040u,
            DSOP_DOWNLEVEL_FILTER_BATCH = 0x80000080u,
            DSOP_DOWNLEVEL_FILTER_CREATOR_OWNER = 0x80000100u,
            DSOP_DOWNLEVEL_FILTER_CREATOR_GROUP = 0x80000200u,
            DSOP_DOWNLEVEL_FILTER_DIALUP = 0x80000400u,
            DSOP_DOWNLEVEL_FILTER_INTERACTIVE = 0x80000800u,
            DSOP_DOWNLEVEL_FILTER_NETWORK = 0x80001000u,
            DSOP_DOWNLEVEL_FILTER_SERVICE = 0x80002000u,
            DSOP_DOWNLEVEL_FILTER_SYSTEM = 0x80004000u,
            DSOP_DOWNLEVEL_FILTER_EXCLUDE_BUILTIN_GROUPS = 0x80008000u,
            DSOP_DOWNLEVEL_FILTER_TERMINAL_SERVER = 0x80010000u,
            DSOP_DOWNLEVEL_FILTER_ALL_WELLKNOWN_SIDS = 0x80020000u,
            DSOP_DOWNLEVEL_FILTER_LOCAL_SERVICE = 0x80040000u,
            DSOP_DOWNLEVEL_FILTER_NETWORK_SERVICE = 0x80080000u,
            DSOP_DOWNLEVEL_FILTER_REMOTE_LOGON = 0x80100000u
        }

        /// <summary>
        /// Uplevel filter bits, ORed into FilterFlags.Uplevel.flBothModes by ComputerPicker.
        /// </summary>
        public enum DSOP_FILTER_FLAGS_FLAGS : uint
        {
            DSOP_FILTER_INCLUDE_ADVANCED_VIEW = 0x00000001u,
            DSOP_FILTER_USERS = 0x00000002u,
            DSOP_FILTER_BUILTIN_GROUPS = 0x00000004u,
            DSOP_FILTER_WELL_KNOWN_PRINCIPALS = 0x00000008u,
            DSOP_FILTER_UNIVERSAL_GROUPS_DL = 0x00000010u,
            DSOP_FILTER_UNIVERSAL_GROUPS_SE = 0x00000020u,
            DSOP_FILTER_GLOBAL_GROUPS_DL = 0x00000040u,
            DSOP_FILTER_GLOBAL_GROUPS_SE = 0x00000080u,
            DSOP_FILTER_DOMAIN_LOCAL_GROUPS_DL = 0x00000100u,
            DSOP_FILTER_DOMAIN_LOCAL_GROUPS_SE = 0x00000200u,
            DSOP_FILTER_CONTACTS = 0x00000400u,
            DSOP_FILTER_COMPUTERS = 0x00000800u,
        }

        /// <summary>
        /// Bits for flOptions in the init structure: Init always sets the DC check skip bit and
        /// adds the multiselect bit only for multiple selection.
        /// </summary>
        public enum DSOP_INIT_INFO_FLAGS : uint
        {
            DSOP_FLAG_MULTISELECT = 0x00000001u,
            DSOP_FLAG_SKIP_TARGET_COMPUTER_DC_CHECK = 0x00000002u
        }

        /// <summary>
        /// Bits for flScope; ComputerPicker picks its providers and default filters from these.
        /// </summary>
        public enum DSOP_SCOPE_INIT_INFO_FLAGS : uint
        {
            DSOP_SCOPE_FLAG_STARTING_SCOPE = 0x00000001u,
            DSOP_SCOPE_FLAG_WANT_PROVIDER_WINNT = 0x00000002u,
            DSOP_SCOPE_FLAG_WANT_PROVIDER_LDAP = 0x00000004u,
            DSOP_SCOPE_FLAG_WANT_PROVIDER_GC = 0x00000008u,
            DSOP_SCOPE_FLAG_WANT_SID_PATH = 0x00000010u,
            DSOP_SCOPE_FLAG_WANT_DOWNLEVEL_BUILTIN_PATH = 0x00000020u,
            DSOP_SCOPE_FLAG_DEFAULT_FILTER_USERS = 0x00000040u,
            DSOP_SCOPE_FLAG_DEFAULT_FILTER_GROUPS = 0x00000080u,
            DSOP_SCOPE_FLAG_DEFAULT_FILTER_COMPUTERS = 0x00000100u,
            DSOP_SCOPE_FLAG_DEFAULT_FILTER_CONTACTS = 0x00000200u
        }

        /// <summary>
        /// Bits for flType; ComputerPicker ORs together every value here except the target computer
        /// one.
        /// </summary>
        public enum DSOP_SCOPE_TYPE_FLAGS : uint
        {
            DSOP_SCOPE_TYPE_TARGET_COMPUTER = 0x00000001u,
            DSOP_SCOPE_TYPE_UPLEVEL_JOINED_DOMAIN = 0x00000002u,
            DSOP_SCOPE_TYPE_DOWNLEVEL_JOINED_DOMAIN = 0x00000004u,
            DSOP_SCOPE_TYPE_ENTERPRISE_DOMAIN = 0x00000008u,
            DSOP_SCOPE_TYPE_GLOBAL_CATALOG = 0x00000010u,
            DSOP_SCOPE_TYPE_EXTERNAL_UPLEVEL_DOMAIN = 0x00000020u,
            DSOP_SCOPE_TYPE_EXTERNAL_DOWNLEVEL_DOMAIN = 0x00000040u,
            DSOP_SCOPE_TYPE_WORKGROUP = 0x00000080u,
            DSOP_SCOPE_TYPE_USER_ENTERED_UPLEVEL_SCOPE = 0x00000100u,
            DSOP_SCOPE_TYPE_USER_ENTERED_DOWNLEVEL_SCOPE = 0x00000200u,
        }

        public enum QQWF_FLAGS
        {
            OQWF_OKCANCEL = 0x00000001,
            OQWF_DEFAULTFORM = 0x00000002,
            OQWF_SINGLESELECT = 0x00000004,
            OQWF_LOADQUERY = 0x00000008,
            OQWF_REMOVESCOPES = 0x00000010,
            OQWF_REMOVEFORMS = 0x00000020,
            OQWF_ISSUEONOPEN = 0x00000040,
            OQWF_SHOWOPTIONAL = 0x00000080,
            OQWF_SAVEQUERYONOK = 0x00000200,
            OQWF_HIDEMENUS = 0x00000400,
            OQWF_HIDESEARCHUI = 0x00000800,
            OQWF_PARAMISPROPERTYBAG = unchecked((int)0x80000000)
        }

        public enum DSQPF_FLAGS
        {
            DSQPF_NOSAVE = 0x00000001,
            DSQPF_SAVELOCATION = 0x00000002,
            DSQPF_SHOWHIDDENOBJECTS = 0x00000004,
            DSQPF_ENABLEADMINFEATURES = 0x00000008,
            DSQPF_ENABLEADVANCEDFEATURES = 0x00000010,
            DSQPF_HASCREDENTIALS = 0x00000020,
            DSQPF_NOCHOOSECOLUMNS = 0x00000040,
        }
    };

    [ComVisible(false)]
    public partial class ObjectPicker
    {
        /// <summary>
        /// Bound by its IID; as with any IUnknown-based interop interface, the method order must
        /// match the native vtable, so these two methods cannot be reordered.
        /// </summary>
        [ComImport, Guid("0C87E64E-3B7A-11D2-B9E0-00C04FD8DBF7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        protected interface IDsObjectPicker
        {
            /// <summary>
            /// Receives a pointer to a marshaled init structure; see Init for how it is built and
            /// freed.
            /// </summary>
            void Initialize([In] IntPtr pInitInfo);
            void InvokeDialog([In] IntPtr hwndParent, out IDataObject ppdoSelections);
        }

        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("ab50dec0-6f1d-11d0-a1c4-00aa00c16e65")]
        protected interface IID_ICommonQuery
        {
            void OpenQueryWindow(IntPtr hwnd, IntPtr q, out IDataObject dataObject);
        }

        /// <summary>
        /// Managed copy of one selection; its strings are managed objects, so they stay valid after
        /// the native selection list is released.
        /// </summary>
        public class ADItem
        {
            public string Name;
            public string ClassName;
            public string Path;
            public string UPN;
        }

        /// <summary>
        /// Null until Init succeeds and reset to null when Init fails; ShowPicker treats null as
        /// not initialized.
        /// </summary>
        protected IDsObjectPicker objectPickerInstance;

        protected ObjectPicker()
        {
        }

        /// <summary>
        /// Copies scopeInfo and a freshly built init structure into two HGlobal blocks, creates the
        /// picker and passes it the init pointer. The finally block frees both blocks whether or
        /// not Initialize succeeds, so the unmanaged data exists only around that call.
        /// </summary>
        protected void Init(ObjectPickerTypes.DSOP_SCOPE_INIT_INFO scopeInfo, [MarshalAs(UnmanagedType.U1)]bool singleSelection)
        {
            const bool OP_INITIALIZED = true;

            this.objectPickerInstance = null;
            var mem1 = IntPtr.Zero;
            var mem2 = IntPtr.Zero;
            // These flags record whether StructureToPtr completed for each block, so
            // DestroyStructure runs only on memory that holds a marshaled structure. mem1 and mem2
            // stay Zero until their allocation succeeds.
            var scopeInfoMarshaled = false;
            var initInfoMarshaled = false;
            try
            {
                var scopeInfRef = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ObjectPickerTypes.DSOP_SCOPE_INIT_INFO)));
                mem1 = scopeInfRef;
                var ptrInitInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ObjectPickerTypes.DSOP_INIT_INFO)));
                mem2 = ptrInitInfo;
                Marshal.StructureToPtr(scopeInfo, mem1, false);
                scopeInfoMarshaled = true;
                var initInfo = new ObjectPickerTypes.DSOP_INIT_INFO();
                // cbSize is the marshaled size of the init structure, not its managed size.
                initInfo.cbSize = (uint)Marshal.SizeOf(initInfo);
                initInfo.pwzTargetComputer = null;
                // Exactly one scope entry: the block at mem1.
                initInfo.cDsScopeInfos = 1;
                initInfo.aDsScopeInfos = mem1;
                // With singleSelection true only the DC check skip bit is set; with false the
                // multiselect bit is added, giving 0x2 versus 0x3.
                initInfo.flOptions = singleSelection == OP_INITIALIZED ? (uint)ObjectPickerFlags.DSOP_INIT_INFO_FLAGS.DSOP_FLAG_SKIP_TARGET_COMPUTER_DC_CHECK :
                  (uint)(ObjectPickerFlags.DSOP_INIT_INFO_FLAGS.DSOP_FLAG_MULTISELECT | ObjectPickerFlags.DSOP_INIT_INFO_FLAGS.DSOP_FLAG_SKIP_TARGET_COMPUTER_DC_CHECK);
                // No extra attributes are requested; ProcessPickerResult reads only the name,
                // class, path and UPN fields.
                initInfo.cAttributesToFetch = 0;
                initInfo.apwzAttributeNames = IntPtr.Zero;
                Marshal.StructureToPtr(initInfo, ptrInitInfo, false);
                initInfoMarshaled = true;
                // If the created object does not expose IDsObjectPicker, the as-cast yields null
                // and the Initialize call throws, which the catch handles like any other failure.
                this.objectPickerInstance = new ObjectPickerDialog() as IDsObjectPicker;
                objectPickerInstance.Initialize(ptrInitInfo);
            }
            catch (Exception e)
            {
                // Leaves the instance null so ShowPicker returns null, then rethrows after
                // logging.
                this.objectPickerInstance = null;
                DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "ObjectPicker.cpp", 80, "Object picker initialization failed with error '{0}'.", e.Message.ToString());
                throw e;
            }
            finally
            {
                if (initInfoMarshaled == true)
                {
                    // DestroyStructure frees memory the marshaler allocated for the structure's
                    // fields, such as string copies; it must come before FreeHGlobal releases the
                    // block itself.
                    Marshal.DestroyStructure(mem2, typeof(ObjectPickerTypes.DSOP_INIT_INFO));
                }

                if (mem2 != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(mem2);
                }

                if (scopeInfoMarshaled == true)
                {
                    Marshal.DestroyStructure(mem1, typeof(ObjectPickerTypes.DSOP_SCOPE_INIT_INFO));
                }

                if (mem1 != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(mem1);
                }
            }
        }

        /// <summary>
        /// Returns null when Init has not succeeded or when the dialog gives back no data object;
        /// dialog errors are logged and rethrown.
        /// </summary>
        protected ADItem[] ShowPicker(IntPtr parentWindow)
        {
            if (objectPickerInstance == null)
                return null;

            IDataObject dataObject = null;
            try
            {
                objectPickerInstance.InvokeDialog(parentWindow, out dataObject);
            }
            catch (Exception e)
            {
                DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "ObjectPicker.cpp", 115, "Object picker dialog failed with error '{0}'.", e.Message.ToString());
                throw e;
            }

            return dataObject != null ? ProcessPickerResult(dataObject) : null;
        }

        /// <summary>
        /// Reads the selection list from the HGLOBAL held by the data object and converts each
        /// entry into an ADItem.
        /// </summary>
        protected ADItem[] ProcessPickerResult(IDataObject dataObject)
        {
            if (dataObject == null)
            {
                throw (new ArgumentException("Invalid dataObject specified."));
            }

            var medium = new STGMEDIUM();
            medium.tymed = TYMED.TYMED_HGLOBAL;
            medium.unionmember = IntPtr.Zero;
            medium.pUnkForRelease = null;

            var fetc = new FORMATETC();
            // DataFormats.GetFormat registers a clipboard format under the name shown, or returns
            // it if already registered; its Id names the format in the GetData request.
            fetc.cfFormat = (short)DataFormats.GetFormat("CFSTR_DSOP_DS_SELECTION_LIST").Id;
            fetc.ptd = IntPtr.Zero;
            fetc.dwAspect = DVASPECT.DVASPECT_CONTENT;
            // An lindex of -1 requests all of the data, and TYMED_HGLOBAL asks for a global memory
            // handle, which the code below locks to read.
            fetc.lindex = -1;
            fetc.tymed = TYMED.TYMED_HGLOBAL;
            var mem = IntPtr.Zero;
            var dataLocked = false;
            try
            {
                dataObject.GetData(ref fetc, out medium);
                // Set once GetData has returned a medium, so the finally releases the medium only
                // when one was obtained; if GetData throws, nothing has been locked.
                dataLocked = true;
                var ptr = Kernel32.GlobalLock(medium.unionmember);
                mem = ptr;
                var baseAddr = mem.ToInt64();
                var currItem = new IntPtr(baseAddr);
                // The block starts with a 32-bit item count. A count of 0 returns null rather than
                // an empty array, and the finally still unlocks and releases the medium.
                var count = (int)Marshal.ReadInt32(currItem);
                if (count == 0)
                {
                    return null;
                }

                var items = new ADItem[count];

                // Skips the two leading 32-bit values (8 bytes) to reach the first DS_SELECTION.
                // For a count of 2 at base address B and a DS_SELECTION size of S, entries are
                // read at B+8 and B+8+S.
                baseAddr += (Marshal.SizeOf(typeof(uint)) * 2);
                for (var i = 0; i < count; ++i)
                {
                    currItem = new IntPtr(baseAddr);
                    // PtrToStructure turns the native string pointers into managed strings, so the
                    // ADItems do not depend on the medium after it is released below.
                    var selection = (ObjectPickerTypes.DS_SELECTION)Marshal.PtrToStructure(currItem, typeof(ObjectPickerTypes.DS_SELECTION));
                    baseAddr += Marshal.SizeOf(typeof(ObjectPickerTypes.DS_SELECTION));
                    items[i] = new ADItem();
                    items[i].Name = selection.pwzName;
                    items[i].ClassName = selection.pwzClass;
                    items[i].Path = selection.pwzADsPath;
                    items[i].UPN = selection.pwzUPN;
                }

                return items;
            }
            finally
            {
                // Unlocking comes before ReleaseStgMedium, which frees the handle.
                if (mem != IntPtr.Zero)
                {
                    Kernel32.GlobalUnlock(mem);
                }

                if (dataLocked == true)
                {
                    Ole32.ReleaseStgMedium(ref medium);
                }
            }
        }
    }

    /// <summary>
    /// Builds a fixed scope description in the constructor and runs Init only on the first show.
    /// </summary>
    [ComVisible(false)]
    public class ComputerPicker : ObjectPicker
    {
        /// <summary>
        /// Set only after Init returns without throwing, so a failed Init is tried again on the
        /// next show.
        /// </summary>
        protected bool isInitialized;
        protected bool singleSelection;
        /// <summary>
        /// As a struct field, every member not set in the constructor stays zero. It is passed to
        /// Init by value once, so later changes to it do not affect an initialized picker.
        /// </summary>
        protected ObjectPickerTypes.DSOP_SCOPE_INIT_INFO scopeInitInfo;

        public ComputerPicker([MarshalAs(UnmanagedType.U1)] bool singleSelection)
        {
            isInitialized = false;
            this.singleSelection = singleSelection;
            // All scope types except the target computer one.
            scopeInitInfo.flType = (uint)ObjectPickerFlags.DSOP_SCOPE_TYPE_FLAGS.DSOP_SCOPE_TYPE_UPLEVEL_JOINED_DOMAIN |
                                   (uint)ObjectPickerFlags.DSOP_SCOPE_TYPE_FLAGS.DSOP_SCOPE_TYPE_DOWNLEVEL_JOINED_DOMAIN |
                                   (uint)ObjectPickerFlags.DSOP_SCOPE_TYPE_FLAGS.DSOP_SCOPE_TYPE_ENTERPRISE_DOMAIN |
                                   (uint)ObjectPickerFlags.DSOP_SCOPE_TYPE_FLAGS.DSOP_SCOPE_TYPE_GLOBAL_CATALOG |
                                   (uint)ObjectPickerFlags.DSOP_SCOPE_TYPE_FLAGS.DSOP_SCOPE_TYPE_EXTERNAL_UPLEVEL_DOMAIN |
                                   (uint)ObjectPickerFlags.DSOP_SCOPE_TYPE_FLAGS.DSOP_SCOPE_TYPE_EXTERNAL_DOWNLEVEL_DOMAIN |
                                   (uint)ObjectPickerFlags.DSOP_SCOPE_TYPE_FLAGS.DSOP_SCOPE_TYPE_WORKGROUP |
                                   (uint)ObjectPickerFlags.DSOP_SCOPE_TYPE_FLAGS.DSOP_SCOPE_TYPE_USER_ENTERED_UPLEVEL_SCOPE |
                                   (uint)ObjectPickerFlags.DSOP_SCOPE_TYPE_FLAGS.DSOP_SCOPE_TYPE_USER_ENTERED_DOWNLEVEL_SCOPE;
            // Single-selection defaults: the WinNT provider, computers as the default filter, and
            // computers only in both the uplevel and downlevel filters.
            scopeInitInfo.flScope = (uint)ObjectPickerFlags.DSOP_SCOPE_INIT_INFO_FLAGS.DSOP_SCOPE_FLAG_WANT_PROVIDER_WINNT |
                                    (uint)ObjectPickerFlags.DSOP_SCOPE_INIT_INFO_FLAGS.DSOP_SCOPE_FLAG_DEFAULT_FILTER_COMPUTERS;
            scopeInitInfo.FilterFlags.Uplevel.flBothModes = (uint)ObjectPickerFlags.DSOP_FILTER_FLAGS_FLAGS.DSOP_FILTER_INCLUDE_ADVANCED_VIEW |
                                                            (uint)ObjectPickerFlags.DSOP_FILTER_FLAGS_FLAGS.DSOP_FILTER_COMPUTERS;
            scopeInitInfo.FilterFlags.flDownlevel = (uint)ObjectPickerFlags.DSOP_DOWNLEVEL_FLAGS.DSOP_DOWNLEVEL_FILTER_COMPUTERS;
            // Multiple selection replaces all three filter settings. It adds the LDAP provider and
            // the group default filter, global and domain-local groups (DL and SE variants) to the
            // uplevel filter, and local and global groups to the downlevel filter.
            if (!singleSelection)
            {
                scopeInitInfo.flScope = (uint)ObjectPickerFlags.DSOP_SCOPE_INIT_INFO_FLAGS.DSOP_SCOPE_FLAG_WANT_PROVIDER_WINNT |
                                        (uint)ObjectPickerFlags.DSOP_SCOPE_INIT_INFO_FLAGS.DSOP_SCOPE_FLAG_WANT_PROVIDER_LDAP |
                                        (uint)ObjectPickerFlags.DSOP_SCOPE_INIT_INFO_FLAGS.DSOP_SCOPE_FLAG_DEFAULT_FILTER_GROUPS |
                                        (uint)ObjectPickerFlags.DSOP_SCOPE_INIT_INFO_FLAGS.DSOP_SCOPE_FLAG_DEFAULT_FILTER_COMPUTERS;
                scopeInitInfo.FilterFlags.Uplevel.flBothModes = (uint)ObjectPickerFlags.DSOP_FILTER_FLAGS_FLAGS.DSOP_FILTER_INCLUDE_ADVANCED_VIEW |
                                                                (uint)ObjectPickerFlags.DSOP_FILTER_FLAGS_FLAGS.DSOP_FILTER_GLOBAL_GROUPS_DL |
                                                                (uint)ObjectPickerFlags.DSOP_FILTER_FLAGS_FLAGS.DSOP_FILTER_GLOBAL_GROUPS_SE |
                                                                (uint)ObjectPickerFlags.DSOP_FILTER_FLAGS_FLAGS.DSOP_FILTER_DOMAIN_LOCAL_GROUPS_DL |
                                                                (uint)ObjectPickerFlags.DSOP_FILTER_FLAGS_FLAGS.DSOP_FILTER_DOMAIN_LOCAL_GROUPS_SE |
                                                                (uint)ObjectPickerFlags.DSOP_FILTER_FLAGS_FLAGS.DSOP_FILTER_COMPUTERS;
                scopeInitInfo.FilterFlags.flDownlevel = (uint)ObjectPickerFlags.DSOP_DOWNLEVEL_FLAGS.DSOP_DOWNLEVEL_FILTER_LOCAL_GROUPS |
                                                        (uint)ObjectPickerFlags.DSOP_DOWNLEVEL_FLAGS.DSOP_DOWNLEVEL_FILTER_GLOBAL_GROUPS |
                                                        (uint)ObjectPickerFlags.DSOP_DOWNLEVEL_FLAGS.DSOP_DOWNLEVEL_FILTER_COMPUTERS;
            }

            // cbSize uses the marshaled size, matching how Init copies the structure with
            // StructureToPtr.
            scopeInitInfo.cbSize = (uint)Marshal.SizeOf(typeof(ObjectPickerTypes.DSOP_SCOPE_INIT_INFO));
            scopeInitInfo.pwzADsPath = null;
            scopeInitInfo.pwzDcName = null;
            scopeInitInfo.hr = 0;
        }

        /// <summary>
        /// Reduces the selection to names, one per item in the same order; a null from the picker
        /// (not initialized, no data object, or zero items) passes through as null.
        /// </summary>
        public string[] ShowComputerPicker(IntPtr parentWindow)
        {
            var selection = ShowComputerPickerAD(parentWindow);
            if (selection == null)
                return null;

            var result = new string[selection.Length];
            for (var i = 0; i < selection.Length; ++i)
            {
                result[i] = selection[i].Name;
            }

            return result;
        }

        /// <summary>
        /// Initializes once, then shows the dialog; exceptions from Init or the dialog reach the
        /// caller.
        /// </summary>
        public ADItem[] ShowComputerPickerAD(IntPtr parentWindow)
        {
            if (isInitialized == false)
            {
                this.Init(scopeInitInfo, singleSelection);
                isInitialized = true;
            }

            return this.ShowPicker(parentWindow);
        }
    }
}
