// Stand-in for WMI (System.Management): the classes the snap-ins call, with net48's signatures. Every
// call works on the repository of the machine a path names (Repository.cs); an unknown machine fails
// as unreachable WMI does.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace System.Management
{
	public enum ManagementStatus
	{
		NoError = 0,
		Failed = unchecked((int)0x80041001),
		NotFound = unchecked((int)0x80041002),
		InvalidParameter = unchecked((int)0x80041008),
		InvalidNamespace = unchecked((int)0x8004100E),
		InvalidClass = unchecked((int)0x80041010),
		InvalidQuery = unchecked((int)0x80041017),
		InvalidMethod = unchecked((int)0x8004102E),
		AlreadyExists = unchecked((int)0x80041019)
	}

	public class ManagementException : SystemException
	{
		internal ManagementException(ManagementStatus status, string message) : base(message) { ErrorCode = status; }
		public ManagementStatus ErrorCode { get; private set; }
	}

	public enum PutType { None = 0, UpdateOnly = 1, CreateOnly = 2, UpdateOrCreate = 3 }

	public class ManagementOptions
	{
		public TimeSpan Timeout { get; set; }
	}

	public class ObjectGetOptions : ManagementOptions { }
	public class InvokeMethodOptions : ManagementOptions { }

	public class EnumerationOptions : ManagementOptions
	{
		public bool EnumerateDeep { get; set; }
	}

	public class PutOptions : ManagementOptions
	{
		public PutType Type { get; set; } = PutType.UpdateOrCreate;
	}

	/// <summary>A WMI path: \\server\namespace[:class[.key=value]].</summary>
	public class ManagementPath
	{
		string server = ".", namespacePath = string.Empty, className, key;

		public ManagementPath() { }

		public ManagementPath(string path) { Path = path; }

		public string Path
		{
			get
			{
				var text = NamespacePath;
				if (className != null)
					text = (text.Length > 0 ? text + ":" : string.Empty) + RelativePath;
				return text;
			}
			set
			{
				var text = value ?? string.Empty;
				int colon = text.IndexOf(':');
				var ns = colon >= 0 ? text.Substring(0, colon) : text;
				var relative = colon >= 0 ? text.Substring(colon + 1) : null;
				if (ns.StartsWith(@"\\") || ns.StartsWith("//"))
				{
					var rest = ns.Substring(2);
					int slash = rest.IndexOfAny(new[] { '\\', '/' });
					server = slash >= 0 ? rest.Substring(0, slash) : rest;
					namespacePath = slash >= 0 ? rest.Substring(slash + 1) : string.Empty;
				}
				else if (colon < 0 && !ns.Contains("\\"))
				{
					relative = ns;
					namespacePath = string.Empty;
				}
				else
					namespacePath = ns;
				className = null;
				key = null;
				if (!string.IsNullOrEmpty(relative))
				{
					int dot = relative.IndexOf('.');
					className = dot >= 0 ? relative.Substring(0, dot) : relative;
					key = dot >= 0 ? relative.Substring(dot + 1) : null;
				}
			}
		}

		public string Server { get { return server; } set { server = value; } }
		public string NamespacePath { get { return namespacePath.Length > 0 ? @"\\" + server + @"\" + namespacePath : string.Empty; } set { Path = value; } }
		public string ClassName { get { return className; } set { className = value; key = null; } }
		public string RelativePath { get { return className == null ? string.Empty : (key == null ? className : className + "." + key); } }
		public bool IsClass { get { return className != null && key == null; } }
		public bool IsInstance { get { return key != null; } }
		public bool IsSingleton { get { return key == "@"; } }
		internal string Namespace { get { return namespacePath; } }
		internal string Key { get { return key; } }

		public override string ToString() { return Path; }
	}

	public class ConnectionOptions : ManagementOptions { }

	public class ManagementScope
	{
		public ManagementScope() : this(new ManagementPath(@"root\cimv2")) { }
		public ManagementScope(string path) : this(new ManagementPath(path)) { }
		public ManagementScope(ManagementPath path) { Path = path; }

		public ManagementPath Path { get; set; }
		public bool IsConnected { get; private set; }

		/// <summary>Fails as WMI does for an unreachable machine or an unknown namespace.</summary>
		public void Connect()
		{
			Repository.Namespace(Path.Server, Path.Namespace, (machine, ns) => true, false);
			IsConnected = true;
		}
	}

	public class ObjectQuery
	{
		public ObjectQuery() { }
		public ObjectQuery(string query) { QueryString = query; }
		public string QueryString { get; set; }
	}

	public class PropertyData
	{
		internal PropertyData(string name, object value) { Name = name; Value = value; }
		public string Name { get; private set; }
		/// <summary>
		/// Setting Value changes only this PropertyData and does not reach the object it came from.
		/// In System.Management, setting it writes the property of the owning object.
		/// </summary>
		public object Value { get; set; }
	}

	public class PropertyDataCollection : ICollection, IEnumerable
	{
		readonly ManagementBaseObject owner;

		internal PropertyDataCollection(ManagementBaseObject owner) { this.owner = owner; }

		public PropertyData this[string propertyName]
		{
			get
			{
				if (!owner.Values.ContainsKey(propertyName))
					throw new ManagementException(ManagementStatus.NotFound, "Not found");
				return new PropertyData(propertyName, owner.Values[propertyName]);
			}
		}

		public int Count { get { return owner.Values.Count; } }
		public bool IsSynchronized { get { return false; } }
		public object SyncRoot { get { return this; } }
		public void CopyTo(Array array, int index) { Items().ToArray().CopyTo(array, index); }
		public IEnumerator GetEnumerator() { return Items().GetEnumerator(); }
		IEnumerable<PropertyData> Items() { return owner.Values.Select(p => new PropertyData(p.Key, p.Value)).ToList(); }
	}

	/// <summary>A WMI object: an instance, a class, or the parameters of a method.</summary>
	public class ManagementBaseObject : Component
	{
		internal readonly Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		internal Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		internal ManagementBaseObject() { }

		public PropertyDataCollection Properties { get { return new PropertyDataCollection(this); } }

		public object this[string propertyName]
		{
			get { return GetPropertyValue(propertyName); }
			set { SetPropertyValue(propertyName, value); }
		}

		public object GetPropertyValue(string propertyName)
		{
			object value;
			if (!Values.TryGetValue(propertyName, out value))
				throw new ManagementException(ManagementStatus.NotFound, "Not found");
			return value;
		}

		public void SetPropertyValue(string propertyName, object propertyValue)
		{
			string type;
			Values[propertyName] = Types.TryGetValue(propertyName, out type) ? Repository.Convert(propertyValue, type) : propertyValue;
		}
	}

	public class ManagementObject : ManagementBaseObject
	{
		internal string Id;

		public ManagementObject() { Path = new ManagementPath(); }
		public ManagementObject(string path) : this(new ManagementPath(path), null) { }
		public ManagementObject(ManagementPath path, ObjectGetOptions options) { Path = path; }
		public ManagementObject(ManagementScope scope, ManagementPath path, ObjectGetOptions options)
		{
			Path = new ManagementPath(scope.Path.NamespacePath + ":" + path.RelativePath);
		}

		public ManagementPath Path { get; set; }

		public ManagementScope Scope
		{
			get { return new ManagementScope(Path.NamespacePath); }
			set { Path = new ManagementPath(value.Path.NamespacePath + (Path.ClassName != null ? ":" + Path.RelativePath : string.Empty)); }
		}

		/// <summary>Reads the instance that the path names.</summary>
		public void Get() { Repository.Get(this); }

		public ManagementPath Put() { return Put(new PutOptions()); }

		public ManagementPath Put(PutOptions options) { return Repository.Put(this, options.Type); }

		public void Delete() { Repository.Delete(this); }

		/// <summary>
		/// This gives an empty object whatever the method name, with none of the method's
		/// in-parameters defined. System.Management returns the parameters the method declares and
		/// fails for an unknown method. Values set on the result are kept under any name, because
		/// SetPropertyValue adds a missing entry.
		/// </summary>
		public ManagementBaseObject GetMethodParameters(string methodName) { return new ManagementBaseObject(); }

		public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
		{
			return Repository.Invoke(this, methodName, inParameters ?? new ManagementBaseObject());
		}
	}

	public class ManagementClass : ManagementObject
	{
		public ManagementClass() { }
		public ManagementClass(string path) : base(path) { }
		public ManagementClass(ManagementPath path) : base(path, null) { }
		public ManagementClass(ManagementPath path, ObjectGetOptions options) : base(path, options) { }
		public ManagementClass(ManagementScope scope, ManagementPath path, ObjectGetOptions options) : base(scope, path, options) { }
		public ManagementClass(string scope, string path, ObjectGetOptions options) : base(new ManagementScope(scope), new ManagementPath(path), options) { }

		public ManagementObjectCollection GetInstances() { return GetInstances(new EnumerationOptions()); }

		public ManagementObjectCollection GetInstances(EnumerationOptions options)
		{
			// The options, EnumerateDeep included, are ignored here.
			return new ManagementObjectCollection(Repository.Instances(Path.Server, Path.Namespace, Path.ClassName, ManagementStatus.NotFound));
		}

		/// <summary>An unsaved instance of the class; Put stores it.</summary>
		public ManagementObject CreateInstance() { return Repository.CreateInstance(this); }
	}

	public class ManagementObjectCollection : ICollection, IEnumerable, IDisposable
	{
		readonly List<ManagementObject> objects;

		internal ManagementObjectCollection(List<ManagementObject> objects) { this.objects = objects; }

		public int Count { get { return objects.Count; } }
		public bool IsSynchronized { get { return false; } }
		public object SyncRoot { get { return this; } }
		public void CopyTo(Array array, int index) { ((ICollection)objects).CopyTo(array, index); }
		public ManagementObjectEnumerator GetEnumerator() { return new ManagementObjectEnumerator(objects); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
		public void Dispose() { }

		public class ManagementObjectEnumerator : IEnumerator, IDisposable
		{
			readonly List<ManagementObject> objects;
			int index = -1;

			internal ManagementObjectEnumerator(List<ManagementObject> objects) { this.objects = objects; }

			public ManagementBaseObject Current { get { return objects[index]; } }
			object IEnumerator.Current { get { return Current; } }
			public bool MoveNext() { return ++index < objects.Count; }
			public void Reset() { index = -1; }
			public void Dispose() { }
		}
	}

	public class ManagementObjectSearcher : Component
	{
		public ManagementObjectSearcher() { }
		public ManagementObjectSearcher(string queryString) : this(new ManagementScope(), new ObjectQuery(queryString)) { }
		public ManagementObjectSearcher(string scope, string queryString) : this(new ManagementScope(scope), new ObjectQuery(queryString)) { }
		public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query) { Scope = scope; Query = query; }

		public ManagementScope Scope { get; set; }
		public ObjectQuery Query { get; set; }

		public ManagementObjectCollection Get()
		{
			return new ManagementObjectCollection(Repository.Query(Scope.Path.Server, Scope.Path.Namespace, Query.QueryString));
		}
	}

	public sealed class ManagementDateTimeConverter
	{
		ManagementDateTimeConverter() { }

		/// <summary>Converts a CIM date (yyyymmddHHMMSS.mmmmmmsUUU) to local time.</summary>
		public static DateTime ToDateTime(string dmtfDate)
		{
			var time = DateTime.ParseExact(dmtfDate.Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
			time = time.AddTicks(long.Parse(dmtfDate.Substring(15, 6)) * 10);
			var offset = int.Parse(dmtfDate.Substring(21, 4), CultureInfo.InvariantCulture);
			return DateTime.SpecifyKind(time.AddMinutes(-offset), DateTimeKind.Utc).ToLocalTime();
		}

		public static string ToDmtfDateTime(DateTime date)
		{
			var utc = date.ToUniversalTime();
			// The result is always UTC with a +000 offset. System.Management writes the local time
			// with the local offset instead, which names the same moment.
			return utc.ToString("yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture) + "+000";
		}
	}
}
