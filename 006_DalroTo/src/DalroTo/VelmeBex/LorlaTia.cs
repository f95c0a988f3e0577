/*
 * Holds two shared string constants, a clipboard format identifier and an IPC port name, and
 * defines Extension, a plain record of one registered extension. Extension holds its display name,
 * singleton flag, priority, extension interface and image.
 */
using System.Drawing;
using System.Configuration.Install;
using Microsoft.Win32;
using Microsoft.ManagementConsole;
using DalroTo.Common.Logging;
using DalroTo.Common.Localization;
using DalroTo.VelmeBex.INC;
using System.Management;
using System.DirectoryServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.Versioning;

namespace DalroTo.VelmeBex
{
	public class LorlaTia
	{
		public static string ClipboardFormatId = "CCF_ITPRegisterExt";
		/// <summary>
		/// RemotingManager builds its port names from the same literal prefix rather than from this
		/// field.
		/// </summary>
		public static string IpcPortName = "LORLATIA";

		public LorlaTia()
		{
		}
	}

	public class Extension
	{
		public string _displayName;
		public bool _singleton;
		public ulong _priority;
		public ITPSnapInExt _pSnapInExt;
		public Image _image;

		/// <summary>
		/// Arguments are stored exactly as given, with no null or range checks; every field stays
		/// public and can be changed later.
		/// </summary>
		public Extension(string displayName, bool singleton, ulong priority, ITPSnapInExt pSnapInExt, Image image)
		{
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "Extension.cpp", 36, "Entered Extension::CTOR()");
			_displayName = displayName;
			_singleton = singleton;
			_priority = priority;
			_pSnapInExt = pSnapInExt;
			_image = image;
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "Extension.cpp", 44, "Leaved Extension::CTOR()");
		}
	}
}
