/*
 * Mirrors the Win32 notification header for marshaling, with idFrom held pointer-sized underneath
 * but exposed as a uint.
 */
using System;

namespace DalroTo.Common.UIComponents
{
	public struct NMHDR
	{
		public IntPtr hwndFrom;

		/// <summary>
		/// Pointer-sized so the field's width follows the process bitness, as the native header's
		/// does.
		/// </summary>
		private UIntPtr idFromPtr;

		public uint idFrom
		{
			// Truncates to 32 bits, so any higher bits of the stored value are dropped on read.
			get { return (uint)idFromPtr.ToUInt64(); }
			set { idFromPtr = (UIntPtr)value; }
		}

		public uint code;
	}
}
