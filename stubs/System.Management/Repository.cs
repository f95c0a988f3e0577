// Stand-in for WMI: the repository of each machine (namespaces, classes, instances) kept in the
// machine's state file (DalroTo.StandIn.MachineState), the WQL the snap-ins send, and the methods
// of the classes they call (Providers.cs).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using DalroTo.StandIn;

namespace System.Management
{
	internal static class Repository
	{
		/// <summary>The machine's state name; an unknown machine fails as unreachable WMI does.</summary>
		internal static string Machine(string server)
		{
			var machine = MachineState.Resolve(server);
			if (machine == null)
				throw new COMException("The RPC server is unavailable. (Exception from HRESULT: 0x800706BA)", unchecked((int)0x800706BA));
			return machine;
		}

		/// <summary>Runs a change on a namespace of a machine; an unknown namespace fails.</summary>
		internal static T Namespace<T>(string server, string ns, Func<string, XElement, T> change, bool write)
		{
			var machine = Machine(server);
			return MachineState.Use(machine, write, root =>
			{
				var element = root.Elements("namespace").FirstOrDefault(n => string.Equals((string)n.Attribute("name"), ns, StringComparison.OrdinalIgnoreCase));
				if (element == null)
					throw new ManagementException(ManagementStatus.InvalidNamespace, "Invalid namespace ");
				return change(machine, element);
			});
		}

		internal static XElement Class(XElement ns, string className, ManagementStatus missing)
		{
			var element = ns.Elements("class").FirstOrDefault(c => string.Equals((string)c.Attribute("name"), className, StringComparison.OrdinalIgnoreCase));
			if (element == null)
				throw new ManagementException(missing, missing == ManagementStatus.InvalidClass ? "Invalid class " : "Not found ");
			return element;
		}

		static Dictionary<string, string> Schema(XElement cls)
		{
			return cls.Elements("property").ToDictionary(p => (string)p.Attribute("name"), p => (string)p.Attribute("type") + ((bool?)p.Attribute("array") == true ? "[]" : string.Empty), StringComparer.OrdinalIgnoreCase);
		}

		static ManagementObject Read(string server, string ns, XElement cls, XElement instance)
		{
			var obj = new ManagementObject(new ManagementPath(@"\\" + server + @"\" + (string)cls.Parent.Attribute("name") + ":" + (string)cls.Attribute("name")), null);
			obj.Id = (string)instance.Attribute("__id");
			obj.Types = Schema(cls);
			foreach (var property in obj.Types)
			{
				object value = null;
				if (property.Value.EndsWith("[]"))
				{
					// As in WMI, an empty array reads back as null.
					var items = instance.Elements(property.Key).Select(e => e.Value).ToArray();
					if (items.Length > 0)
						value = Convert(items, property.Value);
				}
				else if (instance.Attribute(property.Key) != null)
					value = Convert(instance.Attribute(property.Key).Value, property.Value);
				obj.Values[property.Key] = value;
			}
			return obj;
		}

		static void Write(ManagementBaseObject obj, XElement instance)
		{
			foreach (var property in obj.Types)
			{
				instance.SetAttributeValue(property.Key, null);
				instance.Elements(property.Key).Remove();
				object value;
				if (!obj.Values.TryGetValue(property.Key, out value) || value == null)
					continue;
				if (property.Value.EndsWith("[]"))
				{
					foreach (var item in (Array)value)
						instance.Add(new XElement(property.Key, Text(item)));
				}
				else
					instance.SetAttributeValue(property.Key, Text(value));
			}
		}

		static string Text(object value)
		{
			return value is bool ? ((bool)value ? "true" : "false") : System.Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>Converts a value to the CIM type of its property, as WMI does on Put.</summary>
		internal static object Convert(object value, string type)
		{
			if (value == null)
				return null;
			if (type.EndsWith("[]"))
			{
				var element = type.Substring(0, type.Length - 2);
				var items = ((IEnumerable<object>)((Array)value).Cast<object>()).Select(v => Convert(v, element)).ToArray();
				switch (element)
				{
					case "string": case "datetime": return items.Cast<string>().ToArray();
					case "uint32": return items.Cast<uint>().ToArray();
					case "sint32": return items.Cast<int>().ToArray();
					case "uint8": return items.Cast<byte>().ToArray();
					// Arrays of other CIM types, such as uint16 or boolean, come back here as
					// object[], whereas System.Management gives typed arrays such as ushort[] or
					// bool[].
					default: return items;
				}
			}
			var inv = CultureInfo.InvariantCulture;
			switch (type)
			{
				case "boolean": return value is string ? bool.Parse((string)value) : System.Convert.ToBoolean(value, inv);
				case "uint8": return System.Convert.ToByte(value, inv);
				case "uint16": return System.Convert.ToUInt16(value, inv);
				case "sint32": return System.Convert.ToInt32(value, inv);
				case "uint32": return System.Convert.ToUInt32(value, inv);
				case "uint64": return System.Convert.ToUInt64(value, inv);
				case "real64": return System.Convert.ToDouble(value, inv);
				default: return System.Convert.ToString(value, inv);
			}
		}

		internal static List<ManagementObject> Instances(string server, string ns, string className, ManagementStatus missing)
		{
			return Namespace(server, ns, (machine, n) =>
			{
				var cls = Class(n, className, missing);
				return cls.Elements("instance").Select(i => Read(server, ns, cls, i)).ToList();
			}, false);
		}

		/// <summary>
		/// Only SELECT … FROM class with at most one WHERE property = value is parsed, and
		/// everything after the = is taken as one value. A condition such as Name = 'a' AND Size =
		/// 1 is therefore compared as a single string, whereas WMI evaluates the whole WQL
		/// condition, with AND, OR, LIKE and the other operators.
		/// </summary>
		static readonly Regex Wql = new Regex(@"^\s*SELECT\s+(?<props>.+?)\s+FROM\s+(?<class>\w+)(\s+WHERE\s+(?<prop>\w+)\s*=\s*(?<value>.+?))?\s*$", RegexOptions.IgnoreCase);

		/// <summary>SELECT &lt;*|properties&gt; FROM class [WHERE property = value].</summary>
		internal static List<ManagementObject> Query(string server, string ns, string query)
		{
			var match = Wql.Match(query ?? string.Empty);
			if (!match.Success)
				throw new ManagementException(ManagementStatus.InvalidQuery, "Invalid query ");
			// The props group is never read, so each instance comes back with every property of
			// its class; WMI returns only the listed properties when the query names them.
			var result = Instances(server, ns, match.Groups["class"].Value, ManagementStatus.InvalidClass);
			if (match.Groups["prop"].Success)
			{
				var wanted = match.Groups["value"].Value.Trim().Trim('"', '\'');
				result = result.Where(o => o.Values.ContainsKey(match.Groups["prop"].Value) && Matches(o.Values[match.Groups["prop"].Value], wanted)).ToList();
			}
			return result;
		}

		static bool Matches(object value, string wanted)
		{
			if (value is bool)
				return (bool)value == string.Equals(wanted, "TRUE", StringComparison.OrdinalIgnoreCase);
			return string.Equals(Text(value), wanted, StringComparison.OrdinalIgnoreCase);
		}

		internal static ManagementObject CreateInstance(ManagementClass cls)
		{
			return Namespace(cls.Path.Server, cls.Path.Namespace, (machine, n) =>
			{
				var element = Class(n, cls.Path.ClassName, ManagementStatus.NotFound);
				var obj = new ManagementObject(new ManagementPath(cls.Path.Path), null) { Types = Schema(element) };
				foreach (var property in obj.Types)
					obj.Values[property.Key] = null;
				return obj;
			}, false);
		}

		static XElement Find(XElement cls, ManagementObject obj)
		{
			var key = (string)cls.Attribute("key");
			return cls.Elements("instance").FirstOrDefault(i => obj.Id != null ? (string)i.Attribute("__id") == obj.Id :
				key != null && obj.Values.ContainsKey(key) && obj.Values[key] != null && string.Equals((string)i.Attribute(key), Text(obj.Values[key]), StringComparison.OrdinalIgnoreCase));
		}

		internal static ManagementPath Put(ManagementObject obj, PutType type)
		{
			return Namespace(obj.Path.Server, obj.Path.Namespace, (machine, n) =>
			{
				var cls = Class(n, obj.Path.ClassName, ManagementStatus.NotFound);
				var instance = Find(cls, obj);
				if (instance == null)
				{
					if (type == PutType.UpdateOnly)
						throw new ManagementException(ManagementStatus.NotFound, "Not found ");
					instance = new XElement("instance", new XAttribute("__id", Guid.NewGuid().ToString("N")));
					cls.Add(instance);
				}
				else if (type == PutType.CreateOnly)
					throw new ManagementException(ManagementStatus.AlreadyExists, "Already exists ");
				obj.Id = (string)instance.Attribute("__id");
				Write(obj, instance);
				return obj.Path;
			}, true);
		}

		internal static void Delete(ManagementObject obj)
		{
			Namespace(obj.Path.Server, obj.Path.Namespace, (machine, n) =>
			{
				var instance = Find(Class(n, obj.Path.ClassName, ManagementStatus.NotFound), obj);
				if (instance == null)
					throw new ManagementException(ManagementStatus.NotFound, "Not found ");
				instance.Remove();
				return true;
			}, true);
		}

		/// <summary>Reads the instance of a path such as Class.Key='value'.</summary>
		internal static void Get(ManagementObject obj)
		{
			var path = obj.Path;
			var found = Instances(path.Server, path.Namespace, path.ClassName, ManagementStatus.NotFound).FirstOrDefault(o =>
			{
				if (path.Key == null || path.Key == "@")
					return true;
				// Only one key=value pair is understood. For a path with several keys, such as
				// A=1,B=2, the value read is 1,B=2, unlike WMI, which matches each key of a
				// compound path.
				var pair = path.Key.Split(new[] { '=' }, 2);
				return o.Values.ContainsKey(pair[0]) && Matches(o.Values[pair[0]], pair[1].Trim('"', '\''));
			});
			if (found == null)
				throw new ManagementException(ManagementStatus.NotFound, "Not found ");
			obj.Id = found.Id;
			obj.Types = found.Types;
			foreach (var value in found.Values)
				obj.Values[value.Key] = value.Value;
		}

		/// <summary>Runs a method of the object's class on its machine.</summary>
		internal static ManagementBaseObject Invoke(ManagementObject obj, string method, ManagementBaseObject input)
		{
			var path = obj.Path;
			var output = new ManagementBaseObject();
			Namespace(path.Server, path.Namespace, (machine, n) =>
			{
				var cls = Class(n, path.ClassName, ManagementStatus.NotFound);
				Providers.Invoke(machine, cls, (string)cls.Attribute("name") + "." + method, input, output, obj.Id);
				return true;
			}, true);
			return output;
		}

		/// <summary>Adds an instance to a class of the state (used by the methods of Providers.cs).</summary>
		internal static XElement AddInstance(XElement cls, IDictionary<string, object> values)
		{
			var obj = new ManagementBaseObject { Types = Schema(cls) };
			foreach (var value in values)
				obj.SetPropertyValue(value.Key, value.Value);
			var instance = new XElement("instance", new XAttribute("__id", Guid.NewGuid().ToString("N")));
			Write(obj, instance);
			cls.Add(instance);
			return instance;
		}
	}
}
