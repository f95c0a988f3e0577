using System;
using System.Runtime.InteropServices;
namespace DalroTo.VelmeBex.INC
{
	/// <summary>
	/// The COM interface of an add-on snap-in, as registered by LorlaTia's installer.
	/// </summary>
	[Guid("CC1D2F8C-5E32-4DEF-95D4-1B31F8E00357")]
	public interface ITPSnapInExt
	{
		void AddMachine([In] string machineName, out UInt64 hNode);
		void RemoveMachine([In] UInt64 hNode);
	};
}
