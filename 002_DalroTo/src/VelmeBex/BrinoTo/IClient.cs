/*
 * Declares what a client record holds: an address, two identifiers, the start and end times of its
 * last connection, and combinable status flags.
 */
using System;

namespace Dalroto.VelmeBex.BrinoTo
{
	[ Flags ]
	public enum ClientStatus : ushort
	{
		Valid = 0x0001,
		Connected = 0x0002,
		Locked = 0x0004,
		ThinClient = 0x0008,
		/// <summary>
		/// Because all 16 bits are set, testing any single flag against this value is true.
		/// </summary>
		InvalidStatus = 0xFFFF
	}

	public interface IClient
	{
		string Address
		{
			get;
			set;
		}

		uint TPUID
		{
			get;
			set;
		}

		string AuthId
		{
			get;
			set;
		}

		DateTime LastConnectionStartTime
		{
			get;
			set;
		}

		DateTime LastConnectionEndTime
		{
			get;
			set;
		}

		ClientStatus StatusFlags
		{
			get;
			set;
		}
	}
}
