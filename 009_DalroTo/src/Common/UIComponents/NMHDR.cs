using System;

namespace DalroTo.Common.UIComponents
{
	/// <summary>
	/// Field order and types follow the native notification header, since instances are read from
	/// message pointers.
	/// </summary>
	public struct NMHDR
	{
		public IntPtr hwndFrom;

		public uint idFrom;

		public uint code;
	}
}
