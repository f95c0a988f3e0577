/*
 * Wraps the Windows directory object picker and common query dialogs for choosing computers and
 * printers. ObjectPicker copies a scope description and a global init structure into unmanaged
 * memory, creates the picker COM object and initializes it. It then shows the dialog and unpacks
 * the returned selection list into ADItem records. ComputerPicker builds a computer scope, adding
 * group filters when multi-select is allowed, and initializes once before its first display.
 * PrinterPicker opens a query window, reads the chosen object paths into DirectoryEntry objects
 * kept in a static list, and yields null on cancel or any failure.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Windows.Forms;

using DalroTo.Common;
using DalroTo.Common.Logging;
using DalroTo.Common.Native;

namespace DalroTo.Common.UIComponents.ObjectPicker
{
	/// <summary>
	/// Flags and enums used by the object picker dialog.
	/// See http://msdn.microsoft.com/library/default.asp?URL=/library/psdk/auds/ds_objp_6r5k.htm
	/// for documentation of those.
	/// </summary>
	public class ObjectPickerFlags
	{
		#region flags used for specifying command related parameters
		/// <summary>
		/// Values for DSOP_INIT_INFO.flOptions; Init uses 0x2 alone for single selection and
		/// 0x1|0x2 = 0x3 for multi-select.
		/// </summary>
		public enum DSOP_INIT_INFO_FLAGS : uint
		{
			DSOP_FLAG_MULTISELECT                   = 0x00000001,
			DSOP_FLAG_SKIP_TARGET_COMPUTER_DC_CHECK = 0x00000002,
		}
		#endregion

		#region flags used for specifying scope related parameters
		public enum DSOP_SCOPE_INIT_INFO_FLAGS : uint
		{
			DSOP_SCOPE_FLAG_STARTING_SCOPE             = 0x00000001,
			DSOP_SCOPE_FLAG_WANT_PROVIDER_WINNT        = 0x00000002,
			DSOP_SCOPE_FLAG_WANT_PROVIDER_LDAP         = 0x00000004,
			DSOP_SCOPE_FLAG_WANT_PROVIDER_GC           = 0x00000008,
			DSOP_SCOPE_FLAG_WANT_SID_PATH              = 0x00000010,
			DSOP_SCOPE_FLAG_WANT_DOWNLEVEL_BUILTIN_PATH = 0x00000020,
			DSOP_SCOPE_FLAG_DEFAULT_FILTER_USERS       = 0x00000040,
			DSOP_SCOPE_FLAG_DEFAULT_FILTER_GROUPS      = 0x00000080,
			DSOP_SCOPE_FLAG_DEFAULT_FILTER_COMPUTERS   = 0x00000100,
			DSOP_SCOPE_FLAG_DEFAULT_FILTER_CONTACTS    = 0x00000200,
		}

		/// <summary>
		/// Bits for the scope's flType; ComputerPicker sets every member except TARGET_COMPUTER,
		/// giving 0x3FE.
		/// </summary>
		public enum DSOP_SCOPE_TYPE_FLAGS : uint
		{
			DSOP_SCOPE_TYPE_TARGET_COMPUTER          = 0x00000001,
			DSOP_SCOPE_TYPE_UPLEVEL_JOINED_DOMAIN    = 0x00000002,
			DSOP_SCOPE_TYPE_DOWNLEVEL_JOINED_DOMAIN  = 0x00000004,
			DSOP_SCOPE_TYPE_ENTERPRISE_DOMAIN        = 0x00000008,
			DSOP_SCOPE_TYPE_GLOBAL_CATALOG           = 0x00000010,
			DSOP_SCOPE_TYPE_EXTERNAL_UPLEVEL_DOMAIN  = 0x00000020,
			DSOP_SCOPE_TYPE_EXTERNAL_DOWNLEVEL_DOMAIN= 0x00000040,
			DSOP_SCOPE_TYPE_WORKGROUP                = 0x00000080,
			DSOP_SCOPE_TYPE_USER_ENTERED_UPLEVEL_SCOPE = 0x00000100,
			DSOP_SCOPE_TYPE_USER_ENTERED_DOWNLEVEL_SCOPE = 0x00000200,
		}
		#endregion

		#region flags used for specifying filter related parameters
		//uplevel
		public enum DSOP_FILTER_FLAGS_FLAGS : uint
		{
			DSOP_FILTER_INCLUDE_ADVANCED_VIEW        = 0x00000001,
			DSOP_FILTER_USERS                        = 0x00000002,
			DSOP_FILTER_BUILTIN_GROUPS               = 0x00000004,
			DSOP_FILTER_WELL_KNOWN_PRINCIPALS        = 0x00000008,
			DSOP_FILTER_UNIVERSAL_GROUPS_DL          = 0x00000010,
			DSOP_FILTER_UNIVERSAL_GROUPS_SE          = 0x00000020,
			DSOP_FILTER_GLOBAL_GROUPS_DL             = 0x00000040,
			DSOP_FILTER_GLOBAL_GROUPS_SE             = 0x00000080,
			DSOP_FILTER_DOMAIN_LOCAL_GROUPS_DL       = 0x00000100,
			DSOP_FILTER_DOMAIN_LOCAL_GROUPS_SE       = 0x00000200,
			DSOP_FILTER_CONTACTS                     = 0x00000400,
			DSOP_FILTER_COMPUTERS                    = 0x00000800
		}

		//downlevel
		public enum DSOP_DOWNLEVEL_FLAGS : uint
		{
			/// <summary>
			/// Every downlevel value carries the 0x80000000 bit, so ComputerPicker's 0x80000008
			/// equals FILTER_COMPUTERS and 0x8000000E equals LOCAL_GROUPS|GLOBAL_GROUPS|COMPUTERS.
			/// </summary>
			DSOP_DOWNLEVEL_FILTER_USERS                   = 0x80000001,
			DSOP_DOWNLEVEL_FILTER_LOCAL_GROUPS            = 0x80000002,
			DSOP_DOWNLEVEL_FILTER_GLOBAL_GROUPS           = 0x80000004,
			DSOP_DOWNLEVEL_FILTER_COMPUTERS               = 0x80000008,
			DSOP_DOWNLEVEL_FILTER_WORLD                   = 0x80000010,
			DSOP_DOWNLEVEL_FILTER_AUTHENTICATED_USER      = 0x80000020,
			DSOP_DOWNLEVEL_FILTER_ANONYMOUS               = 0x80000040,
			DSOP_DOWNLEVEL_FILTER_BATCH                   = 0x80000080,
			DSOP_DOWNLEVEL_FILTER_CREATOR_OWNER           = 0x80000100,
			DSOP_DOWNLEVEL_FILTER_CREATOR_GROUP           = 0x80000200,
			DSOP_DOWNLEVEL_FILTER_DIALUP                  = 0x80000400,
			DSOP_DOWNLEVEL_FILTER_INTERACTIVE             = 0x80000800,
			DSOP_DOWNLEVEL_FILTER_NETWORK                 = 0x80001000,
			DSOP_DOWNLEVEL_FILTER_SERVICE                 = 0x80002000,
			DSOP_DOWNLEVEL_FILTER_SYSTEM                  = 0x80004000,
			DSOP_DOWNLEVEL_FILTER_EXCLUDE_BUILTIN_GROUPS  = 0x80008000,
			DSOP_DOWNLEVEL_FILTER_TERMINAL_SERVER         = 0x80010000,
			DSOP_DOWNLEVEL_FILTER_ALL_WELLKNOWN_SIDS      = 0x80020000,
			DSOP_DOWNLEVEL_FILTER_LOCAL_SERVICE           = 0x80040000,
			DSOP_DOWNLEVEL_FILTER_NETWORK_SERVICE         = 0x80080000,
			DSOP_DOWNLEVEL_FILTER_REMOTE_LOGON            = 0x80100000
		}
		#endregion

		// See http://msdn.microsoft.com/library/default.asp?URL=/library/psdk/shellcc/shell/commondlg/comodlgs/cmndqry.htm
		// for documentation for these.
		#region DSQUERY flags
		public enum DSQPF_FLAGS : int
		{
			DSQPF_NOSAVE = 1,
			DSQPF_SAVELOCATION = 2,
			DSQPF_SHOWHIDDENOBJECTS = 4,
			DSQPF_ENABLEADMINFEATURES = 8,
			DSQPF_ENABLEADVANCEDFEATURES = 16,
			DSQPF_HASCREDENTIALS = 32,
			DSQPF_NOCHOOSECOLUMNS = 64
		}
		#endregion

		#region OPENQUERYWINDOW flags
		public enum QQWF_FLAGS : int
		{
			OQWF_OKCANCEL = 1,
			OQWF_DEFAULTFORM = 2,
			OQWF_SINGLESELECT = 4,
			OQWF_LOADQUERY = 8,
			OQWF_REMOVESCOPES = 16,
			OQWF_REMOVEFORMS = 32,
			OQWF_ISSUEONOPEN = 64,
			OQWF_SHOWOPTIONAL = 128,
			OQWF_SAVEQUERYONOK = 512,
			OQWF_HIDEMENUS = 1024,
			OQWF_HIDESEARCHUI = 2048,
			/// <summary>
			/// The unchecked cast is required because 0x80000000 exceeds int.MaxValue; the member
			/// becomes int.MinValue.
			/// </summary>
			OQWF_PARAMISPROPERTYBAG = unchecked((int)0x80000000)
		}
		#endregion

	}


	/// <summary>
	/// Wrapper for certain important Object Picker API functions and data structures.
	/// See the 'active directory' section of the platform SDK (which comes with Visual Studio)
	/// for the documentation of this interface.
	/// </summary>
	public partial class ObjectPicker
	{
		#region other useful structures
		/// <summary>
		/// Item to be returned.
		/// AD item with all paths
		/// </summary>
		public class ADItem
		{
			/// <summary>
			/// ProcessPickerResult fills these four fields from pwzName, pwzClass, pwzADsPath and
			/// pwzUPN of one DS_SELECTION.
			/// </summary>
			public string Name;
			public string ClassName;
			public string Path;
			public string UPN;
		}
		#endregion // other useful structures

		#region COM imports
		/// <summary>
		/// Interface to the IDsObjectPicker interface.
		/// </summary>
		[ComImport, Guid("0c87e64e-3b7a-11d2-b9e0-00c04fd8dbf7"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
		protected interface IDsObjectPicker
		{
			/// <summary>
			/// For an IUnknown-based COM import, declaration order must match the native vtable, so
			/// Initialize has to stay ahead of InvokeDialog; Init calls Initialize before
			/// ShowPicker may call InvokeDialog.
			/// </summary>
			void Initialize(
				IntPtr pInitInfo);

			void InvokeDialog(
				IntPtr hwndParent,
				[Out] out System.Runtime.InteropServices.ComTypes.IDataObject ppdoSelections);
		}

		/// <summary>
		/// Interface to the IID_ICommonQuery interface.
		/// </summary>
		[ComImport, Guid("ab50dec0-6f1d-11d0-a1c4-00aa00c16e65"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
		protected interface IID_ICommonQuery
		{
			/// <summary>
			/// ShowPrinterPicker passes the parent window handle, a pointer to a marshalled
			/// OPENQUERYWINDOW, and receives the selection as a data object.
			/// </summary>
			void OpenQueryWindow(
				IntPtr __unnamed000,
				IntPtr __unnamed001,
				[Out] out System.Runtime.InteropServices.ComTypes.IDataObject __unnamed002);
		}
		#endregion // COM imports

		#region member variables
		/// <summary>
		/// Stays null until Init completes; Init clears it first and again on failure, and
		/// ShowPicker returns null while it is null.
		/// </summary>
		protected IDsObjectPicker objectPickerInstance;
		#endregion

		/// <summary>
		/// initialize object picker
		/// </summary>
		/// <param name="scopeInfo">initial state structure</param>
		/// <param name="singleSelection">true if single selection only</param>
		protected void Init(ObjectPickerTypes.DSOP_SCOPE_INIT_INFO scopeInfo, 
									bool singleSelection)
		{
			// The two pointers and two flags let the finally block destroy only structures that
			// were actually marshalled and free only blocks that were actually allocated,
			// whichever step throws.
			IntPtr ptrScopeInitInfo = IntPtr.Zero;
			IntPtr ptrInitInfo = IntPtr.Zero;
			bool scopeInfoIsValid = false;
			bool initInfoIsValid = false;
			objectPickerInstance = null;
			try
			{
				// Allocate COM memory and copy from scopeInitInfo
				ptrScopeInitInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ObjectPickerTypes.DSOP_SCOPE_INIT_INFO)));
				ptrInitInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ObjectPickerTypes.DSOP_INIT_INFO)));
				// fDeleteOld is false because the freshly allocated block holds no earlier
				// structure whose contents would need releasing.
				Marshal.StructureToPtr(scopeInfo, ptrScopeInitInfo, false);
				scopeInfoIsValid = true;

				// init global init structure
				ObjectPickerTypes.DSOP_INIT_INFO initInfo = new ObjectPickerTypes.DSOP_INIT_INFO();
				initInfo.cbSize = (uint)Marshal.SizeOf(initInfo);
				initInfo.pwzTargetComputer = null; // null for local computer
				// One scope entry, and aDsScopeInfos points at the single block marshalled above.
				initInfo.cDsScopeInfos = 1;
				initInfo.aDsScopeInfos = ptrScopeInitInfo;
				if (singleSelection)
				{
					initInfo.flOptions = (uint)ObjectPickerFlags.DSOP_INIT_INFO_FLAGS.DSOP_FLAG_SKIP_TARGET_COMPUTER_DC_CHECK;
				}
				else
				{
					initInfo.flOptions = (uint)(ObjectPickerFlags.DSOP_INIT_INFO_FLAGS.DSOP_FLAG_MULTISELECT | 
																ObjectPickerFlags.DSOP_INIT_INFO_FLAGS.DSOP_FLAG_SKIP_TARGET_COMPUTER_DC_CHECK);
				}
				// No extra attributes are requested, so the attribute-name array pointer stays
				// zero.
				initInfo.cAttributesToFetch = 0;
				initInfo.apwzAttributeNames = IntPtr.Zero;

				// Allocate COM memory and copy from initInfo
				Marshal.StructureToPtr(initInfo, ptrInitInfo, false);
				initInfoIsValid = true;

				// COM initialisation code
				objectPickerInstance = (IDsObjectPicker)new ObjectPickerDialog();
			
				// and initialize
				objectPickerInstance.Initialize(ptrInitInfo);
			}
			catch (Exception ex)
			{
				objectPickerInstance = null;
				DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "ObjectPicker.cpp", 80, "Object picker initialization failed with error '{0}'.", new object[] { ex.Message.ToString() });
				// The failure is logged, the instance is already reset to null, and the exception
				// is rethrown to the caller.
				throw ex;
			}
			finally
			{
				// Each structure is destroyed before its memory is freed, because DestroyStructure
				// reads the block to release what StructureToPtr allocated for its fields.
				if (initInfoIsValid)
				{
					Marshal.DestroyStructure(ptrInitInfo, typeof(ObjectPickerTypes.DSOP_INIT_INFO));
				}

				if (ptrInitInfo != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(ptrInitInfo);
				}

				if (scopeInfoIsValid)
				{
					Marshal.DestroyStructure(ptrScopeInitInfo, typeof(ObjectPickerTypes.DSOP_SCOPE_INIT_INFO));
				}

				if (ptrScopeInitInfo != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(ptrScopeInitInfo);
				}
			}
		}

		/// <summary>
		/// Showes picker
		/// </summary>
		/// <param name="parentWindow">dialog parent window</param>
		protected ADItem[] ShowPicker(IntPtr parentWindow)
		{
			// Returns null when Init never ran or failed, without showing anything.
			if (objectPickerInstance == null) 
				return null;

			System.Runtime.InteropServices.ComTypes.IDataObject dataObject = null;
			try
			{
				objectPickerInstance.InvokeDialog(parentWindow, out dataObject);
			}
			catch (Exception ex)
			{
				DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "ObjectPicker.cpp", 115, "Object picker dialog failed with error '{0}'.", new object[] { ex.Message });
				throw ex;
			}

			// A null data object from the dialog is reported as null rather than passed to
			// ProcessPickerResult, which would throw.
			if (dataObject == null) 
				return null;

			return ProcessPickerResult(dataObject);
		}

		/// <summary>
		/// constructor
		/// </summary>
		protected ObjectPicker()
		{}

		/// <summary>
		/// simple validation check 
		/// </summary>
		/// <param name="dataObject"></param>
		protected ADItem[] ProcessPickerResult(System.Runtime.InteropServices.ComTypes.IDataObject dataObject)
		{
			if (dataObject == null) 
			{
				throw new ArgumentException("Invalid dataObject specified.");
			}

			System.Runtime.InteropServices.ComTypes.STGMEDIUM stgMedium = new System.Runtime.InteropServices.ComTypes.STGMEDIUM();
			stgMedium.tymed = System.Runtime.InteropServices.ComTypes.TYMED.TYMED_HGLOBAL;
			stgMedium.unionmember = IntPtr.Zero;
			stgMedium.pUnkForRelease = null;
			System.Runtime.InteropServices.ComTypes.FORMATETC format = new System.Runtime.InteropServices.ComTypes.FORMATETC();
			// DataFormats.GetFormat registers the clipboard format by name if needed and returns
			// its id, which GetData must match.
			format.cfFormat = (short)DataFormats.GetFormat("CFSTR_DSOP_DS_SELECTION_LIST").Id;
			format.ptd = IntPtr.Zero;
			format.dwAspect = System.Runtime.InteropServices.ComTypes.DVASPECT.DVASPECT_CONTENT;
			// An lindex of -1 asks for the entire data rather than a single piece.
			format.lindex = -1;
			format.tymed = System.Runtime.InteropServices.ComTypes.TYMED.TYMED_HGLOBAL;

			IntPtr ptrData = IntPtr.Zero;
			bool globalGetDataSucceeded = false;
			
			try
			{
				// If GetData throws, globalGetDataSucceeded stays false so the medium is not
				// released in finally.
				dataObject.GetData(ref format, out stgMedium);
				globalGetDataSucceeded = true;
				
				// GlobalLock maps the HGLOBAL in the medium to a readable address; the finally
				// block unlocks it whenever it is non-zero.
				ptrData = Kernel32.GlobalLock(stgMedium.unionmember);
				long lngData = ptrData.ToInt64();

				// Get the first four bytes, which indicate the number of structs to be returned
				IntPtr ptrInt = new IntPtr(lngData);
				int itemsReturned = Marshal.ReadInt32(ptrInt);
				
				// If no items where returned, return null.
				if (itemsReturned == 0)
				{
					// Zero selections produce null, not an empty array, so callers see the same
					// result as a null data object.
					return null;
				}

				// Allocate an array to hold the returned items.
				ADItem[] returnItems = new ADItem[itemsReturned];
				
				// Set the pointer past the two leading dwords of the selection list.
				lngData += (Marshal.SizeOf(typeof(UInt32)) * 2);

				for (int curItem = 0; curItem < itemsReturned; curItem++)
				{
					IntPtr ptrStruct = new IntPtr(lngData);

					ObjectPickerTypes.DS_SELECTION dsSelection = (ObjectPickerTypes.DS_SELECTION)Marshal.PtrToStructure(ptrStruct, typeof(ObjectPickerTypes.DS_SELECTION));
					
					// Entries are contiguous, so item k is read at offset 8 + k *
					// SizeOf(DS_SELECTION); the marshalled size must match the native layout or
					// later items are read from the wrong place.
					lngData += Marshal.SizeOf(typeof(ObjectPickerTypes.DS_SELECTION));
					
					returnItems[curItem] = new ADItem();
					returnItems[curItem].Name      = dsSelection.pwzName;
					returnItems[curItem].ClassName = dsSelection.pwzClass;
					returnItems[curItem].Path      = dsSelection.pwzADsPath;
					returnItems[curItem].UPN       = dsSelection.pwzUPN;
				}
				return returnItems;
			}
			finally
			{
				if (ptrData != IntPtr.Zero)
				{
					Kernel32.GlobalUnlock(ptrData);
				}
				// The medium is released only after a successful GetData and after unlocking, so
				// the block is no longer in use when it is freed.
				if (globalGetDataSucceeded) 
				{
					// indicate we are finished with this object
					Ole32.ReleaseStgMedium(ref stgMedium);
				}
			}
		}
	} // ObjectPicker class


	/// <summary>
	/// Shows object picker dialog with given parameters.
	/// </summary>
	public class ComputerPicker : ObjectPicker
	{
		/// <summary>
		/// Init runs once, lazily, on the first ShowComputerPickerAD call; if Init throws, the flag
		/// stays false and the next call retries.
		/// </summary>
		protected bool isInitialized = false;
		/// <summary>
		/// Built entirely in the constructor; Init later copies it into unmanaged memory.
		/// </summary>
		protected ObjectPickerTypes.DSOP_SCOPE_INIT_INFO scopeInitInfo;
		protected bool singleSelection;

		public ComputerPicker(bool singleSelection)
		{
			this.singleSelection = singleSelection;
			// All scope types except the target computer:
			// 0x2|0x4|0x8|0x10|0x20|0x40|0x80|0x100|0x200 = 0x3FE.
			scopeInitInfo.flType = (uint)(ObjectPickerFlags.DSOP_SCOPE_TYPE_FLAGS.DSOP_SCOPE_TYPE_UPLEVEL_JOINED_DOMAIN |
														ObjectPickerFlags.DSOP_SCOPE_TYPE_FLAGS.DSOP_SCOPE_TYPE_DOWNLEVEL_JOINED_DOMAIN |
														ObjectPickerFlags.DSOP_SCOPE_TYPE_FLAGS.DSOP_SCOPE_TYPE_ENTERPRISE_DOMAIN |
														ObjectPickerFlags.DSOP_SCOPE_TYPE_FLAGS.DSOP_SCOPE_TYPE_GLOBAL_CATALOG |
														ObjectPickerFlags.DSOP_SCOPE_TYPE_FLAGS.DSOP_SCOPE_TYPE_EXTERNAL_UPLEVEL_DOMAIN |
														ObjectPickerFlags.DSOP_SCOPE_TYPE_FLAGS.DSOP_SCOPE_TYPE_EXTERNAL_DOWNLEVEL_DOMAIN |
														ObjectPickerFlags.DSOP_SCOPE_TYPE_FLAGS.DSOP_SCOPE_TYPE_WORKGROUP |
														ObjectPickerFlags.DSOP_SCOPE_TYPE_FLAGS.DSOP_SCOPE_TYPE_USER_ENTERED_UPLEVEL_SCOPE |
														ObjectPickerFlags.DSOP_SCOPE_TYPE_FLAGS.DSOP_SCOPE_TYPE_USER_ENTERED_DOWNLEVEL_SCOPE);
			// WinNT provider and computers as the default filter give 0x2|0x100 = 0x102.
			scopeInitInfo.flScope = (uint)(ObjectPickerFlags.DSOP_SCOPE_INIT_INFO_FLAGS.DSOP_SCOPE_FLAG_WANT_PROVIDER_WINNT |
														ObjectPickerFlags.DSOP_SCOPE_INIT_INFO_FLAGS.DSOP_SCOPE_FLAG_DEFAULT_FILTER_COMPUTERS);
			// Advanced view plus computers in both uplevel modes: 0x1|0x800 = 0x801.
			scopeInitInfo.FilterFlags.Uplevel.flBothModes =  (uint)(ObjectPickerFlags.DSOP_FILTER_FLAGS_FLAGS.DSOP_FILTER_INCLUDE_ADVANCED_VIEW | ObjectPickerFlags.DSOP_FILTER_FLAGS_FLAGS.DSOP_FILTER_COMPUTERS);
			scopeInitInfo.FilterFlags.flDownlevel = 0x80000008;
			// Multi-select also offers groups: flScope grows to 0x102|0x4|0x80 = 0x186, and
			// flBothModes to 0x801|0x40|0x80|0x100|0x200 = 0xBC1.
			if (!singleSelection)
			{
				scopeInitInfo.flScope |= (uint)(ObjectPickerFlags.DSOP_SCOPE_INIT_INFO_FLAGS.DSOP_SCOPE_FLAG_WANT_PROVIDER_LDAP |
																ObjectPickerFlags.DSOP_SCOPE_INIT_INFO_FLAGS.DSOP_SCOPE_FLAG_DEFAULT_FILTER_GROUPS);
				scopeInitInfo.FilterFlags.Uplevel.flBothModes |= (uint)(ObjectPickerFlags.DSOP_FILTER_FLAGS_FLAGS.DSOP_FILTER_GLOBAL_GROUPS_DL |
																ObjectPickerFlags.DSOP_FILTER_FLAGS_FLAGS.DSOP_FILTER_GLOBAL_GROUPS_SE |
																ObjectPickerFlags.DSOP_FILTER_FLAGS_FLAGS.DSOP_FILTER_DOMAIN_LOCAL_GROUPS_DL |
																ObjectPickerFlags.DSOP_FILTER_FLAGS_FLAGS.DSOP_FILTER_DOMAIN_LOCAL_GROUPS_SE);
				scopeInitInfo.FilterFlags.flDownlevel = 0x8000000E;
			}
			// cbSize is taken from the marshalled size of the scope structure.
			scopeInitInfo.cbSize = (uint)Marshal.SizeOf(typeof(ObjectPickerTypes.DSOP_SCOPE_INIT_INFO));
			scopeInitInfo.pwzADsPath = null;
			scopeInitInfo.pwzDcName = null;
			scopeInitInfo.hr = 0;
		}

		/// <summary>
		/// simple computer picker
		/// returns only computer names
		/// </summary>
		/// <param name="parentWindow"></param>		
		/// <returns>computer names</returns>
		public string[] ShowComputerPicker(IntPtr parentWindow) 
		{
			// A null result, whether from no instance, no data object or zero selections, passes
			// straight through as null.
			ADItem[] res = ShowComputerPickerAD(parentWindow);
			if (res == null)
				return null;

			int count = res.Length;
			string[] computerList = new string[count];

			for(int i=0;i<res.Length;i++)
			{
				// Only the Name of each selected item is kept, in the order the picker returned
				// them.
				computerList[i] = res[i].Name;
			}
			return computerList;
		}

		/// <summary>
		/// simple computer picker
		/// returns full AD item information
		/// </summary>
		/// <param name="parentWindow"></param>		
		/// <returns>AD items</returns>
		public ADItem[] ShowComputerPickerAD(IntPtr parentWindow) 
		{
			if (!isInitialized)
			{
				Init(scopeInitInfo, singleSelection);
				isInitialized = true;
			}
			// Each later call reuses the same initialized picker instance and scope settings.
			return ShowPicker(parentWindow);
		}
	}
  
  public class PrinterPicker : ObjectPicker
  {
    /// <summary>
    /// Shared by all PrinterPicker instances; each query replaces it, and ShowPrinterPicker returns
    /// this same list, so a later call can replace the list an earlier caller received.
    /// </summary>
    private static List<System.DirectoryServices.DirectoryEntry> m_PrinterEntry;
    /// <summary>
    /// Reads the DsObjectNames block from the query result and builds one DirectoryEntry per name;
    /// any exception leaves the static list null instead of propagating.
    /// </summary>
    private static void CommonQueryResult(System.Runtime.InteropServices.ComTypes.IDataObject dataObject)
    {
      if (dataObject == null)
      {
			  throw new ArgumentException("Invalid IDataObject specified.");
  		}

      System.Runtime.InteropServices.ComTypes.STGMEDIUM stgMedium = new System.Runtime.InteropServices.ComTypes.STGMEDIUM();
      stgMedium.tymed = System.Runtime.InteropServices.ComTypes.TYMED.TYMED_HGLOBAL;
      stgMedium.unionmember = IntPtr.Zero;
      stgMedium.pUnkForRelease = null;
      System.Runtime.InteropServices.ComTypes.FORMATETC format = new System.Runtime.InteropServices.ComTypes.FORMATETC();
      format.cfFormat = (short)DataFormats.GetFormat("DsObjectNames").Id;
      format.ptd = IntPtr.Zero;
      format.dwAspect = System.Runtime.InteropServices.ComTypes.DVASPECT.DVASPECT_CONTENT;
      format.lindex = -1;
      format.tymed = System.Runtime.InteropServices.ComTypes.TYMED.TYMED_HGLOBAL;
      
      IntPtr data = IntPtr.Zero;
      long totalLength = 0;
      bool stgMediumIsValid = false;

      try
      {
        dataObject.GetData(ref format, out stgMedium);
        stgMediumIsValid = true;

			  data = Kernel32.GlobalLock(stgMedium.unionmember);
			  // The locked base address is kept because every name offset in the block is relative
			  // to it.
			  totalLength = (long)data.ToInt64();

        IntPtr offsetPtr = new IntPtr(totalLength);
        ObjectPickerTypes.DSOBJECTNAMES dsonames = (ObjectPickerTypes.DSOBJECTNAMES)Marshal.PtrToStructure(offsetPtr, typeof(ObjectPickerTypes.DSOBJECTNAMES));

        m_PrinterEntry = new List<System.DirectoryServices.DirectoryEntry>();

        // At most 500 entries are read: cItems 3 gives 3 entries, cItems 800 gives 500.
        for (int index = 0; index < Math.Min((int)dsonames.cItems, 500); index++)
        {
          // Each name sits at the base plus its offsetName, so with a base of 0x1000 and
          // offsetName 0x40 the string is read at 0x1040.
          IntPtr pszPtr = new IntPtr(dsonames.aObjects[index].offsetName + totalLength);
          System.DirectoryServices.DirectoryEntry mydir = new System.DirectoryServices.DirectoryEntry(Marshal.PtrToStringUni(pszPtr));

          m_PrinterEntry.Add(mydir);
        }
      }
		  catch (Exception)
		  {
        // Any failure, including a partially built list, is discarded by setting the list to null;
        // the finally block still unlocks and releases.
        m_PrinterEntry = null;
		  }
		  finally
      {
      if (data != IntPtr.Zero)
      {
        Kernel32.GlobalUnlock(data);
      }
        if (stgMediumIsValid)
        {
          Ole32.ReleaseStgMedium(ref stgMedium);
        }
		  }
    }

    public List<System.DirectoryServices.DirectoryEntry> ShowPrinterPicker(IntPtr parentWindow)
    {
      // Both structures are filled in managed form, copied into two unmanaged blocks, and handed
      // to the query window by pointer.
      ObjectPickerTypes.OPENQUERYWINDOW openQueryWindow = new ObjectPickerTypes.OPENQUERYWINDOW();
      ObjectPickerTypes.DSQUERYINITPARAMS dsQueryInitParams = new ObjectPickerTypes.DSQUERYINITPARAMS();
      IntPtr ptrOWTemp = IntPtr.Zero;
      IntPtr ptrDSInitTemp = IntPtr.Zero;

      try
      {
        ptrOWTemp = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ObjectPickerTypes.OPENQUERYWINDOW)));
        ptrDSInitTemp = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ObjectPickerTypes.DSQUERYINITPARAMS)));

        openQueryWindow.cbStruct = (uint)Marshal.SizeOf(openQueryWindow);
        dsQueryInitParams.cbStruct = (uint)Marshal.SizeOf(dsQueryInitParams);
        // NOSAVE is the only query parameter flag set.
        dsQueryInitParams.dwFlags = (uint)ObjectPickerFlags.DSQPF_FLAGS.DSQPF_NOSAVE;
			  // The default location, scope, credentials and server are all passed as empty
			  // strings.
			  string szTemp = "";
			  dsQueryInitParams.pDefaultSaveLocation = szTemp;
			  dsQueryInitParams.pDefaultScope = szTemp;
			  dsQueryInitParams.pPassword = szTemp;
			  dsQueryInitParams.pServer = szTemp;
			  dsQueryInitParams.pUserName = szTemp;
        // Hide menus, remove forms, default form and OK/Cancel combine to 1024|32|2|1 = 1059.
        openQueryWindow.dwFlags = (uint)ObjectPickerFlags.QQWF_FLAGS.OQWF_HIDEMENUS | (uint)ObjectPickerFlags.QQWF_FLAGS.OQWF_REMOVEFORMS | (uint)ObjectPickerFlags.QQWF_FLAGS.OQWF_DEFAULTFORM | (uint)ObjectPickerFlags.QQWF_FLAGS.OQWF_OKCANCEL;
        Guid testGuid = new Guid(0x8a23e65e, 0x31c2, 0x11d0, 0x89, 0x1c, 0x00, 0xa0, 0x24,0xab, 0x2d, 0xbb);
        openQueryWindow.clsidHandler = testGuid;
        Guid ptrGuid = new Guid(0xb577f070, 0x7ee2, 0x11d0, 0x91, 0x3f, 0, 0xaa, 0, 0xc1, 0x6e, 0x65);
        openQueryWindow.clsidDefaultForm = ptrGuid;
        openQueryWindow.pFormParameters = IntPtr.Zero;
        // The handler parameters are marshalled first so their pointer can be stored in
        // openQueryWindow before that structure is copied.
        Marshal.StructureToPtr(dsQueryInitParams, ptrDSInitTemp, false);
        openQueryWindow.pHandlerParameters = ptrDSInitTemp;

        ObjectPicker.IID_ICommonQuery myCmQ = (ObjectPicker.IID_ICommonQuery)new ObjectPicker.CommonQuery();
        // StructureToPtr copies the current field values, so every openQueryWindow field must be
        // set before this line.
        Marshal.StructureToPtr(openQueryWindow, ptrOWTemp, false);
        System.Runtime.InteropServices.ComTypes.IDataObject ppdObjOut;
        myCmQ.OpenQueryWindow(parentWindow, ptrOWTemp, out ppdObjOut);

			  // No data object means the list is set to null; otherwise CommonQueryResult rebuilds
			  // it.
			  if (ppdObjOut != null)
			  {
				  CommonQueryResult(ppdObjOut);
			  }
			  else
			  {
				  m_PrinterEntry = null;
			  }
      }
      catch(Exception)
      {
        // Any exception while preparing or showing the window also yields null; the finally block
        // still frees both unmanaged blocks.
        m_PrinterEntry = null;
      }
      finally
      {
        if(ptrOWTemp != IntPtr.Zero)
          Marshal.FreeHGlobal(ptrOWTemp);
        if(ptrDSInitTemp != IntPtr.Zero)
          Marshal.FreeHGlobal(ptrDSInitTemp); 
      }
      // Returns the static list: null on a missing result or failure, otherwise the entries
      // CommonQueryResult built.
      return m_PrinterEntry;
    }
  } // PrinterPicker class
}
