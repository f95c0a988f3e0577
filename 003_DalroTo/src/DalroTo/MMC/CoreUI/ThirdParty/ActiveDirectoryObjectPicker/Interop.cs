/*
 * Declares COM interop types for the Windows directory object picker. IDsObjectPicker is
 * initialized first and then shown. The dialog returns its selection through the OLE IDataObject,
 * and IADsNameTranslate converts names between formats. The structs use sequential layout so their
 * fields marshal in declaration order, and LPWStr strings travel as pointers to wide strings.
 * Methods marked PreserveSig return the raw HRESULT instead of throwing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DSOP_FILTER_FLAGS = DalroTo.Common.UIComponents.ObjectPicker.ObjectPickerTypes.DSOP_FILTER_FLAGS;
using DSOP_INIT_INFO = DalroTo.Common.UIComponents.ObjectPicker.ObjectPickerTypes.DSOP_INIT_INFO;

namespace DalroTo.MMC.CoreUI.ThirdParty.ActiveDirectoryObjectPicker
{
	/// <summary>
	/// DSOP_SCOPE_INIT_INFO structure.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	internal struct DSOP_SCOPE_INIT_INFO
	{
		/// <summary>
		/// cbSize must hold the marshaled size of this struct, e.g.
		/// Marshal.SizeOf(typeof(DSOP_SCOPE_INIT_INFO)), before the native side reads it.
		/// </summary>
		public uint					cbSize;
		public uint					flType;
		public uint					flScope;
		public DSOP_FILTER_FLAGS	FilterFlags;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string				pwzDcName;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string				pwzADsPath;
		/// <summary>
		/// Output field: the picker writes back a result code for this scope during initialization.
		/// </summary>
		public uint					hr;
	}

	/// <summary>
	/// DS_SELECTION structure.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	internal struct DS_SELECTION
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public string	pwzName;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string	pwzADsPath;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string	pwzClass;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string	pwzUPN;
		/// <summary>
		/// Raw pointer to fetched attribute values, left unmarshaled so the caller reads them
		/// itself.
		/// </summary>
		public IntPtr	pvarFetchedAttributes;
		public uint		flScopeType;
	}

	/// <summary>
	/// DVASPECT Enum.
	/// </summary>
	internal enum DVASPECT
	{
		/// <summary>
		/// One bit per aspect; FORMATETC.dwAspect carries these as uint.
		/// </summary>
		DVASPECT_CONTENT	= 1,
		DVASPECT_THUMBNAIL	= 2,
		DVASPECT_ICON		= 4,
		DVASPECT_DOCPRINT	= 8,
	}

	/// <summary>
	/// FORMATETC structure.
	/// </summary>
	internal struct FORMATETC
	{
		public int		cfFormat;
		/// <summary>
		/// A zero pointer asks for device-independent data.
		/// </summary>
		public IntPtr	ptd;
		public uint		dwAspect;
		/// <summary>
		/// -1 requests all of the data rather than one piece.
		/// </summary>
		public int		lindex;
		public uint		tymed;
	}

	/// <summary>
	/// STGMEDIUM structure.
	/// </summary>
	internal struct STGMEDIUM
	{
		public uint		tymed;
		/// <summary>
		/// Holds the data when tymed names HGLOBAL; pUnkForRelease then decides how it is freed, as
		/// with ReleaseStgMedium.
		/// </summary>
		public IntPtr	hGlobal;
		public IntPtr	pUnkForRelease;
	}

	/// <summary>
	/// IADsNameTranslate interface.
	/// </summary>
	[Guid("B1B272A3-3625-11D1-A3A4-00C04FB950DC")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	internal interface IADsNameTranslate
	{
		[DispId(1)]
		int ChaseReferral { set; }

		/// <summary>
		/// DispIds, not declaration order, route these late-bound IDispatch calls.
		/// </summary>
		[DispId(5)]
		string Get(int lnFormatType);

		[DispId(7)]
		object GetEx(int lnFormatType);

		/// <summary>
		/// Init or InitEx binds to a directory first; then Set takes a name in one format and Get
		/// returns it in another.
		/// </summary>
		[DispId(2)]
		void Init(int lnSetType, string bstrADsPath);

		[DispId(3)]
		void InitEx(int lnSetType, string bstrADsPath, string bstrUserID, string bstrDomain, string bstrPassword);

		[DispId(4)]
		void Set(int lnSetType, string bstrADsPath);

		[DispId(6)]
		void SetEx(int lnFormatType, object pVar);
	}

	/// <summary>
	/// IDataObject interface.
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("0000010e-0000-0000-C000-000000000046")]
	internal interface IDataObject
	{
		/// <summary>
		/// Declaration order must match the native vtable, since IUnknown calls go by slot; GetData
		/// returns the raw HRESULT, which must be 0 (S_OK) before pMedium is read.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetData(ref FORMATETC pFormatEtc, ref STGMEDIUM pMedium);

		/// <summary>
		/// Lacks PreserveSig, so a failing HRESULT is raised as an exception.
		/// </summary>
		void GetDataHere(ref FORMATETC pFormatEtc, ref STGMEDIUM pMedium);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int QueryGetData(IntPtr pFormatEtc);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetCanonicalFormatEtc(IntPtr pFormatEtcIn, IntPtr pFormatEtcOut);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetData(IntPtr pFormatEtc, IntPtr pMedium, int release);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int EnumFormatEtc(uint direction, IntPtr ppEnumFormatEtc);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int DAdvise(IntPtr pFormatEtc, uint advf, IntPtr pAdvSink, ref uint connection);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int DUnadvise(uint connection);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int EnumDAdvise(IntPtr ppEnumAdvise);
	}

	/// <summary>
	/// IDsObjectPicker interface.
	/// </summary>
	[ComImport]
	[Guid("0C87E64E-3B7A-11D2-B9E0-00C04FD8DBF7")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IDsObjectPicker
	{
		/// <summary>
		/// Returns the HRESULT; it must succeed before InvokeDialog is called.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int Initialize(ref DSOP_INIT_INFO pInitInfo);

		/// <summary>
		/// Returns S_OK with lpDataObject set when the user confirms, S_FALSE when the user
		/// cancels.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int InvokeDialog(IntPtr HWND, out IDataObject lpDataObject);
	}
}
