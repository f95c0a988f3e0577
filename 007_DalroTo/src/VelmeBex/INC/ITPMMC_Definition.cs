/*
 * Declares two interfaces with fixed GUIDs: one adds and removes machines through a UInt64 node
 * handle, and the other registers an extension by name, singleton flag, GUID string, priority and
 * image bytes.
 */
using System;
using System.Runtime.InteropServices;
namespace DalroTo.VelmeBex.INC
{
	[Guid("CC1D2F8E-5E32-4DEF-95D4-1B31F8E00357")]
	public interface ITPSnapInExtNET 
	{
		void AddMachine ([In] string machineName, out UInt64 hNode);
		void RemoveMachine ([In] UInt64 hNode);
	};

	[Guid("CC1D2F8D-5E32-4DEF-95D4-1B31F8E00357")]
	public interface ITPMMCRegisterNET
	{       
		void RegisterExtension ([In] string name,[In] int singleton,[In] string guid,[In] UInt64 dwPriority, Byte[] image);
		void RemoveMachine ([In] string bstrGUID, [In] UInt64 hNode);
	};
}
