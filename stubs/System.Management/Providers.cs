// Stand-in for WMI: the methods of the classes the snap-ins call. StdRegProv works on the machine's
// registry (this machine's is Microsoft.Win32.Registry, another's lies in its state file);
// ActiveSessions.CreateSession adds a valid session; Win32_Printer.RenamePrinter renames a printer;
// TPVLayer.Enable puts V-Layer in front of a printer (its driver and port move to a new native
// printer), Disable undoes it; TPLicense.CheckLicense never grants a licence.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DalroTo.StandIn;
using Microsoft.Win32;

namespace System.Management
{
	internal static class Providers
	{
		internal static void Invoke(string machine, XElement cls, string method, ManagementBaseObject input, ManagementBaseObject output, string instanceId)
		{
			if (method.StartsWith("StdRegProv.", StringComparison.OrdinalIgnoreCase))
			{
				var registry = machine == MachineState.Local ? (IRegistry)new LocalRegistry() : new StateRegistry(cls.Document.Root);
				output.Values["ReturnValue"] = StdRegProv(registry, method.Substring(11), input, output);
				return;
			}
			switch (method)
			{
				case "ActiveSessions.CreateSession":
					Repository.AddInstance(cls, new Dictionary<string, object>
					{
						{ "TPUID", input.Values["TPUID"] }, { "AuthKey", input.Values["AuthKey"] }, { "ClientAddress", string.Empty },
						{ "Begin", ManagementDateTimeConverter.ToDmtfDateTime(DateTime.Now) }, { "IsValid", true },
						{ "IsConnected", false }, { "IsLocked", false }, { "IsThinClient", false }
					});
					output.Values["ReturnValue"] = 0u;
					return;
				case "TPLicense.CheckLicense":
					output.Values["Granted"] = false;
					output.Values["ReturnValue"] = 0u;
					return;
				case "Win32_Printer.RenamePrinter":
				case "TPVLayer.Enable":
				case "TPVLayer.Disable":
					output.Values["ReturnValue"] = Printers(cls.Document.Root, method, input, output, instanceId);
					return;
			}
			throw new ManagementException(ManagementStatus.InvalidMethod, "Invalid method ");
		}

		static XElement Class(XElement machine, string ns, string name)
		{
			return machine.Elements("namespace").Single(n => (string)n.Attribute("name") == ns).Elements("class").Single(c => (string)c.Attribute("name") == name);
		}

		static XElement Named(XElement cls, string name)
		{
			return cls.Elements("instance").FirstOrDefault(i => string.Equals((string)i.Attribute("Name"), name, StringComparison.OrdinalIgnoreCase));
		}

		const uint InvalidPrinterName = 1801, PrinterAlreadyExists = 1802, AccessDenied = 5;

		/// <summary>The printer methods; V-Layer errors also give VLayerError (2 name exists, 4 printer is a virtual copy target, 5 other).</summary>
		static uint Printers(XElement machine, string method, ManagementBaseObject input, ManagementBaseObject output, string instanceId)
		{
			var printers = Class(machine, @"root\CIMV2", "Win32_Printer");
			var vlayers = Class(machine, @"root\dalroto", "TPVLayer");
			if (method == "Win32_Printer.RenamePrinter")
			{
				var renamed = printers.Elements("instance").Single(i => (string)i.Attribute("__id") == instanceId);
				var name = (string)input.Values["NewPrinterName"];
				if (string.IsNullOrEmpty(name) || Named(printers, name) != null)
					return string.IsNullOrEmpty(name) ? InvalidPrinterName : PrinterAlreadyExists;
				var old = (string)renamed.Attribute("Name");
				foreach (var vlayer in vlayers.Elements("instance"))
				{
					if (string.Equals((string)vlayer.Attribute("Name"), old, StringComparison.OrdinalIgnoreCase))
						vlayer.SetAttributeValue("Name", name);
					if (string.Equals((string)vlayer.Attribute("DestinationPrinter"), old, StringComparison.OrdinalIgnoreCase))
						vlayer.SetAttributeValue("DestinationPrinter", name);
				}
				renamed.SetAttributeValue("Name", name);
				return Success;
			}
			var printerName = (string)input.Values["PrinterName"];
			var printer = Named(printers, printerName);
			var state = Named(vlayers, printerName);
			output.Values["VLayerError"] = 5u;
			if (printer == null || (state != null) == (method == "TPVLayer.Enable"))
				return InvalidPrinterName;
			if (method == "TPVLayer.Enable")
			{
				var nativeName = printerName + " (native)";
				if (Named(printers, nativeName) != null)
				{
					output.Values["VLayerError"] = 2u;
					return PrinterAlreadyExists;
				}
				var created = new XElement(printer);
				created.SetAttributeValue("__id", Guid.NewGuid().ToString("N"));
				created.SetAttributeValue("Name", nativeName);
				created.SetAttributeValue("Shared", "false");
				created.SetAttributeValue("ShareName", null);
				printers.Add(created);
				printer.SetAttributeValue("DriverName", "TP Output Gateway");
				printer.SetAttributeValue("PortName", "VLAYER:" + nativeName);
				Repository.AddInstance(vlayers, new Dictionary<string, object> { { "Name", printerName }, { "DestinationPrinter", nativeName } });
				output.Values["NativePrinterName"] = nativeName;
				return Success;
			}
			var native = Named(printers, (string)state.Attribute("DestinationPrinter"));
			var names = new[] { printerName, (string)native?.Attribute("Name") };
			if (vlayers.Elements("instance").SelectMany(v => v.Elements("VirtualCopyTargets")).Any(t => names.Contains(t.Value.Substring(t.Value.LastIndexOf('\\') + 1), StringComparer.OrdinalIgnoreCase)))
			{
				output.Values["VLayerError"] = 4u;
				return AccessDenied;
			}
			if (native != null)
			{
				foreach (var setting in (bool)input.Values["TransferSettings"] ? new[] { "DriverName", "PortName", "Comment", "Location" } : new[] { "DriverName", "PortName" })
					printer.SetAttributeValue(setting, (string)native.Attribute(setting));
				native.Remove();
			}
			state.Remove();
			return Success;
		}

		const uint Success = 0, NotFound = 2;

		static uint StdRegProv(IRegistry registry, string method, ManagementBaseObject input, ManagementBaseObject output)
		{
			var hive = Convert.ToUInt32(input.Values["hDefKey"]);
			var key = (string)input.Values["sSubKeyName"] ?? string.Empty;
			object name;
			input.Values.TryGetValue("sValueName", out name);
			switch (method)
			{
				case "CheckAccess":
					// The uRequired access mask is not read, so bGranted is true whenever the key
					// can be opened. StdRegProv checks the requested rights instead.
					output.Values["bGranted"] = registry.SubKeys(hive, key) != null;
					return registry.SubKeys(hive, key) != null ? Success : NotFound;
				case "EnumKey":
				case "EnumValues":
					var names = method == "EnumKey" ? registry.SubKeys(hive, key) : registry.ValueNames(hive, key);
					// Only sNames is set. StdRegProv's EnumValues also returns a Types array with
					// the kind of each value, and callers get nothing in its place here.
					output.Values["sNames"] = names != null && names.Length > 0 ? names : null;
					return names != null ? Success : NotFound;
				case "CreateKey":
					registry.CreateKey(hive, key);
					return Success;
				case "DeleteValue":
					return registry.Delete(hive, key, (string)name) ? Success : NotFound;
				case "GetDWORDValue":
				case "GetStringValue":
				case "GetMultiStringValue":
					// A value of another kind is returned as it is, so GetStringValue can hand
					// back a DWORD or a string array. StdRegProv returns a type-mismatch error in
					// that case.
					var value = registry.Get(hive, key, (string)name);
					if (method == "GetDWORDValue" && value is int)
						value = unchecked((uint)(int)value);
					output.Values[method == "GetDWORDValue" ? "uValue" : "sValue"] = value;
					return value != null ? Success : NotFound;
				case "SetDWORDValue":
					registry.Set(hive, key, (string)name, unchecked((int)Convert.ToUInt32(input.Values["uValue"])), RegistryValueKind.DWord);
					return Success;
				case "SetStringValue":
					registry.Set(hive, key, (string)name, (string)input.Values["sValue"], RegistryValueKind.String);
					return Success;
				case "SetMultiStringValue":
					registry.Set(hive, key, (string)name, (string[])input.Values["sValue"], RegistryValueKind.MultiString);
					return Success;
			}
			throw new ManagementException(ManagementStatus.InvalidMethod, "Invalid method ");
		}

		interface IRegistry
		{
			string[] SubKeys(uint hive, string key);
			string[] ValueNames(uint hive, string key);
			void CreateKey(uint hive, string key);
			object Get(uint hive, string key, string name);
			void Set(uint hive, string key, string name, object value, RegistryValueKind kind);
			bool Delete(uint hive, string key, string name);
		}

		/// <summary>This machine's registry.</summary>
		sealed class LocalRegistry : IRegistry
		{
			static RegistryKey Hive(uint hive)
			{
				switch (hive)
				{
					case 0x80000000: return Registry.ClassesRoot;
					case 0x80000001: return Registry.CurrentUser;
					case 0x80000003: return Registry.Users;
					// Any other hive value, HKEY_CURRENT_CONFIG (0x80000005) included, opens
					// HKEY_LOCAL_MACHINE here. StdRegProv opens the hive that is named.
					default: return Registry.LocalMachine;
				}
			}

			static T With<T>(uint hive, string key, bool create, Func<RegistryKey, T> use)
			{
				using (var opened = create ? Hive(hive).CreateSubKey(key) : Hive(hive).OpenSubKey(key, true))
					return opened == null ? default(T) : use(opened);
			}

			public string[] SubKeys(uint hive, string key) { return With(hive, key, false, k => k.GetSubKeyNames()); }
			public string[] ValueNames(uint hive, string key) { return With(hive, key, false, k => k.GetValueNames()); }
			public void CreateKey(uint hive, string key) { With(hive, key, true, k => true); }
			public object Get(uint hive, string key, string name) { return With(hive, key, false, k => k.GetValue(name)); }
			public void Set(uint hive, string key, string name, object value, RegistryValueKind kind) { With(hive, key, true, k => { k.SetValue(name, value, kind); return true; }); }
			public bool Delete(uint hive, string key, string name)
			{
				return With(hive, key, false, k => { if (k.GetValue(name) == null) return false; k.DeleteValue(name); return true; });
			}
		}

		/// <summary>Another machine's registry, in its state file: &lt;registry&gt; with nested &lt;key name&gt; and &lt;value name kind&gt;.</summary>
		sealed class StateRegistry : IRegistry
		{
			readonly XElement root;

			public StateRegistry(XElement machine)
			{
				root = machine.Element("registry");
				if (root == null)
					machine.Add(root = new XElement("registry"));
			}

			XElement Key(uint hive, string path, bool create)
			{
				var key = root;
				foreach (var name in new[] { hive.ToString("X8") }.Concat(path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries)))
				{
					var child = key.Elements("key").FirstOrDefault(k => string.Equals((string)k.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
					if (child == null)
					{
						if (!create)
							return null;
						key.Add(child = new XElement("key", new XAttribute("name", name)));
					}
					key = child;
				}
				return key;
			}

			XElement Value(XElement key, string name)
			{
				return key?.Elements("value").FirstOrDefault(v => string.Equals((string)v.Attribute("name"), name ?? string.Empty, StringComparison.OrdinalIgnoreCase));
			}

			public string[] SubKeys(uint hive, string key) { return Key(hive, key, false)?.Elements("key").Select(k => (string)k.Attribute("name")).ToArray(); }
			public string[] ValueNames(uint hive, string key) { return Key(hive, key, false)?.Elements("value").Select(k => (string)k.Attribute("name")).ToArray(); }
			public void CreateKey(uint hive, string key) { Key(hive, key, true); }

			public object Get(uint hive, string key, string name)
			{
				var value = Value(Key(hive, key, false), name);
				if (value == null)
					return null;
				switch ((string)value.Attribute("kind"))
				{
					case "DWord": return int.Parse(value.Value);
					case "MultiString": return value.Elements("string").Select(s => s.Value).ToArray();
					default: return value.Value;
				}
			}

			public void Set(uint hive, string key, string name, object value, RegistryValueKind kind)
			{
				var element = Key(hive, key, true);
				Value(element, name)?.Remove();
				var added = new XElement("value", new XAttribute("name", name ?? string.Empty), new XAttribute("kind", kind.ToString()));
				if (kind == RegistryValueKind.MultiString)
					added.Add(((string[])value).Select(s => new XElement("string", s)));
				else
					added.Value = Convert.ToString(value);
				element.Add(added);
			}

			public bool Delete(uint hive, string key, string name)
			{
				var value = Value(Key(hive, key, false), name);
				value?.Remove();
				return value != null;
			}
		}
	}
}
