/*
 * Flag sets for a directory object picker: which path providers, search locations and object kinds
 * to offer; members combine by bitwise OR.
 */
using System;

namespace DalroTo.MMC.CoreUI.ThirdParty.ActiveDirectoryObjectPicker
{
	/// <summary>
	/// ADsPathsProviders Enum.
	/// </summary>
	[Flags]
	public enum ADsPathsProviders
	{
		Default					= 0,
		WinNT					= 2,
		LDAP					= 4,
		GC						= 8,
		SIDPath					= 16,
		DownlevelBuiltinPath	= 32,
		/// <summary>
		/// Same value 32 as DownlevelBuiltinPath, so both names mean one flag.
		/// </summary>
		[Obsolete("Use DownlevelBuiltinPath instead.")]
		DownlevelBuildinPath	= 32,
	}

	/// <summary>
	/// Locations Enum.
	/// </summary>
	[Flags]
	public enum Locations
	{
		None				= 0,
		LocalComputer		= 1,
		JoinedDomain		= 2,
		EnterpriseDomain	= 4,
		GlobalCatalog		= 8,
		ExternalDomain		= 16,
		Workgroup			= 32,
		UserEntered			= 64,
		/// <summary>
		/// All seven location bits: 1+2+4+8+16+32+64 = 127.
		/// </summary>
		All					= 127,
	}

	/// <summary>
	/// ObjectTypes Enum.
	/// </summary>
	[Flags]
	public enum ObjectTypes
	{
		None				= 0,
		Users				= 1,
		Groups				= 2,
		Computers			= 4,
		Contacts			= 8,
		BuiltInGroups		= 16,
		WellKnownPrincipals	= 32,
		/// <summary>
		/// All six kind bits: 1+2+4+8+16+32 = 63.
		/// </summary>
		All					= 63,
	}
}
