/*
 * Receives extension registrations and machine removals over .NET Remoting and forwards each one
 * to the EVTERIARegister singleton. Deriving from MarshalByRefObject lets another process call it
 * through a proxy. RegisterExtension turns the raw image bytes into an Icon and passes only that
 * icon's native handle, as a 64-bit number. The lifetime override keeps the published instance
 * reachable for as long as the process runs.
 */
using System;
using DalroTo.Common.Logging;
using System.Drawing;
using System.IO;
using DalroTo.VelmeBex.INC;

namespace DalroTo.VelmeBex
{
	public class EVTERIARegisterNET : MarshalByRefObject, ITPMMCRegisterNET
	{
		public EVTERIARegisterNET()
		{
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "EVTERIARegisterNET.cpp", 42, "Entered EVTERIARegisterNET::CTOR()");
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "EVTERIARegisterNET.cpp", 43, "Leaved EVTERIARegisterNET::CTOR()");
		}

		virtual public void RegisterExtension(string name, int singleton, string guid, UInt64 dwPriority, byte[] image)
		{
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "EVTERIARegisterNET.cpp", 51, "Entered EVTERIARegisterNET::RegisterExtension()");
			// Convert to a usable icon.
			Icon icon = new Icon(new MemoryStream(image) );
			IntPtr hIcon = icon.Handle;
			// The handle is widened with ToInt64 and cast to ulong, so the same parameter width
			// holds it in 32-bit and 64-bit processes; the last argument is passed as null.
			EVTERIARegister.Instance.RegisterExtension(name, singleton, guid, dwPriority, (ulong)hIcon.ToInt64(), null);
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "EVTERIARegisterNET.cpp", 59, "Leaved EVTERIARegisterNET::RegisterExtension()");
		}

		virtual public void RemoveMachine(string guid, UInt64 hNode)
		{
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "EVTERIARegisterNET.cpp", 67, "Entered EVTERIARegisterNET::RemoveMachine()");
			EVTERIARegister.Instance.RemoveMachine(guid, hNode);
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "EVTERIARegisterNET.cpp", 71, "Leaved EVTERIARegisterNET::RemoveMachine()");
		}

		/// <summary>
		/// Without this override the default remoting lease would disconnect the object after an
		/// idle period, and later client calls would fail.
		/// </summary>
		override public Object InitializeLifetimeService()
		{
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "EVTERIARegisterNET.cpp", 79, "Entered EVTERIARegisterNET::InitializeLifetimeService()");

			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "EVTERIARegisterNET.cpp", 80, "Returning EVTERIARegisterNET::InitializeLifetimeService()");
			return null; // never expire lease
		}
	}
}
