// Stand-in for Windows: the managed side of win32.c. Register() hands the native library the COM
// class factory (CLSID_DsObjectPicker gives the stand-in AD object picker of ObjectPicker.cs) and the
// setter of service start modes (advapi32 ChangeServiceConfigW edits the service stand-in's table).
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace DalroTo.StandIn
{
	public static class Win32
	{
		delegate int ComFactory(ref Guid clsid, ref Guid iid, out IntPtr instance);
		delegate int StartModeSetter(IntPtr machine, IntPtr service, uint startMode);

		const string Library = "libdalrotowin32.so";

		[DllImport(Library)]
		static extern void DalroToRegisterComFactory(ComFactory factory);

		[DllImport(Library)]
		static extern void DalroToRegisterStartModeSetter(StartModeSetter setter);

		static readonly Guid DsObjectPicker = new Guid("17D6CCD8-3B7B-11D2-B9E0-00C04FD8DBF7");
		static ComFactory factory;
		static StartModeSetter setter;

		[DllImport("__Internal")]
		static extern IntPtr mono_image_loaded(string name);

		[DllImport("__Internal")]
		static extern void mono_dllmap_insert(IntPtr assembly, string dll, string function, string targetDll, string targetFunction);

		/// <summary>Registers the callbacks (of the calling application domain); the console does this at start, a test through the same call.</summary>
		public static void Register()
		{
			factory = CreateInstance;
			setter = SetStartMode;
			DalroToRegisterComFactory(factory);
			DalroToRegisterStartModeSetter(setter);
			// Mono's X11 driver takes XIfEvent from win32.c (the entry inserted last is found first,
			// and a function's entry must follow the library's).
			var forms = mono_image_loaded(typeof(System.Windows.Forms.Control).Assembly.GetName().Name);
			var library = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(Win32).Assembly.Location), Library);
			mono_dllmap_insert(forms, "libX11", "XIfEvent", library, "DalroToXIfEvent");
			mono_dllmap_insert(forms, "libX11", null, "libX11.so.6", null);
		}

		static int CreateInstance(ref Guid clsid, ref Guid iid, out IntPtr instance)
		{
			instance = IntPtr.Zero;
			if (clsid != DsObjectPicker)
				return unchecked((int)0x80040154);
			var unknown = Marshal.GetIUnknownForObject(new ObjectPicker());
			try
			{
				return Marshal.QueryInterface(unknown, ref iid, out instance);
			}
			finally
			{
				Marshal.Release(unknown);
			}
		}

		static readonly string[] StartModes = { "Boot", "System", "Automatic", "Manual", "Disabled" };

		static int SetStartMode(IntPtr machinePointer, IntPtr servicePointer, uint startMode)
		{
			var machine = MachineState.Resolve(Marshal.PtrToStringUni(machinePointer));
			var name = Marshal.PtrToStringUni(servicePointer);
			if (machine == null || startMode >= StartModes.Length)
				return 0;
			return MachineState.Use(machine, true, root =>
			{
				var service = root.Element("services")?.Elements("service").FirstOrDefault(s => string.Equals((string)s.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
				service?.SetAttributeValue("startMode", StartModes[startMode]);
				return service != null ? 1 : 0;
			});
		}
	}
}
