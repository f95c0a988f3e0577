// Stand-in for Active Directory (System.DirectoryServices): a directory of computers and groups, kept
// in the state file "directory" (seeded from stubs/seed/directory.xml, see
// DalroTo.StandIn.MachineState). An object has a distinguished name, a class (computer or group) and
// attributes; a group lists its members' distinguished names. LDAP://<dn> names an object,
// LDAP://<domain> the domain.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using DalroTo.StandIn;

namespace System.DirectoryServices
{
	public class DirectoryEntry : Component
	{
		XElement entry;

		public DirectoryEntry() { }
		public DirectoryEntry(string path) { Path = path; }

		public string Path { get; set; }

		/// <summary>The object the path names; an unknown object fails as the directory does.</summary>
		internal XElement Entry
		{
			get
			{
				if (entry == null)
				{
					var name = Regex.Replace(Path ?? string.Empty, "^LDAP://", string.Empty, RegexOptions.IgnoreCase);
					entry = Directory.Objects().FirstOrDefault(o => string.Equals((string)o.Attribute("dn"), name, StringComparison.OrdinalIgnoreCase) ||
						(o.Name == "directory" && (string.Equals((string)o.Attribute("domain"), name, StringComparison.OrdinalIgnoreCase) ||
							string.Equals((string)o.Attribute("dnsDomain"), name, StringComparison.OrdinalIgnoreCase))));
					if (entry == null)
						throw new COMException("There is no such object on the server.", unchecked((int)0x80072030));
				}
				return entry;
			}
		}

		public string SchemaClassName { get { return Entry.Name == "directory" ? "domainDNS" : (string)Entry.Attribute("class"); } }
		public string Name { get { return Entry.Name == "directory" ? "DC=" + (string)Entry.Attribute("domain") : ((string)Entry.Attribute("dn")).Split(',')[0]; } }
		public PropertyCollection Properties { get { return new PropertyCollection(Entry); } }
	}

	internal static class Directory
	{
		/// <summary>The domain and every object in it; this machine's entry gets this machine's name.</summary>
		internal static List<XElement> Objects()
		{
			return MachineState.Use("directory", false, root =>
			{
				var objects = new List<XElement> { new XElement(root) };
				foreach (var o in root.Elements("object"))
				{
					var copy = new XElement(o);
					if ((bool?)copy.Attribute("local") == true)
					{
						copy.SetAttributeValue("dn", "CN=" + Environment.MachineName + "," + (string)copy.Attribute("dn"));
						copy.SetAttributeValue("name", Environment.MachineName);
						copy.SetAttributeValue("dNSHostName", Environment.MachineName + "." + (string)root.Attribute("dnsDomain"));
					}
					objects.Add(copy);
				}
				return objects;
			});
		}
	}

	public class PropertyCollection : IEnumerable
	{
		readonly XElement entry;

		internal PropertyCollection(XElement entry) { this.entry = entry; }

		public PropertyValueCollection this[string propertyName]
		{
			get
			{
				var values = entry.Elements(propertyName).Select(e => (object)e.Value).ToList();
				var attribute = entry.Attribute(propertyName);
				if (attribute != null)
					values.Insert(0, attribute.Value);
				return new PropertyValueCollection(values);
			}
		}

		public IEnumerator GetEnumerator() { return entry.Attributes().Select(a => a.Name.LocalName).GetEnumerator(); }
	}

	public class PropertyValueCollection : CollectionBase
	{
		internal PropertyValueCollection(IEnumerable<object> values) { foreach (var value in values) InnerList.Add(value); }

		public object this[int index] { get { return InnerList[index]; } }

		/// <summary>Null without a value, the value itself for one, an array for several.</summary>
		public object Value { get { return Count == 0 ? null : Count == 1 ? InnerList[0] : InnerList.ToArray(); } }
	}

	public class DirectorySearcher : Component
	{
		public DirectorySearcher() { }
		public DirectorySearcher(DirectoryEntry searchRoot, string filter) { SearchRoot = searchRoot; Filter = filter; }

		public DirectoryEntry SearchRoot { get; set; }
		public string Filter { get; set; }

		/// <summary>Filters of the form (&amp;(attribute=value)...) or (attribute=value); "*" matches any value.</summary>
		public SearchResultCollection FindAll()
		{
			var root = SearchRoot.Entry;
			// The filter is read only as a list of (attribute=value) terms that must all hold.
			// Terms under | or ! are still each required, and a comparison such as (a>=5) is
			// dropped. "*" matches only as the whole value, never inside one such as "ab*". Real
			// LDAP filters evaluate all of these forms.
			var terms = Regex.Matches(Filter ?? string.Empty, @"\((\w+)=([^()]*)\)").Cast<Match>().Select(m => new { Name = m.Groups[1].Value, Value = m.Groups[2].Value }).ToList();
			// Every object in the directory is searched, whatever SearchRoot is, so SearchRoot
			// only has to exist. A real DirectorySearcher looks only under the search root, down
			// its subtree by default.
			var found = Directory.Objects().Where(o => o.Name == "object" && terms.All(t => Matches(o, t.Name, t.Value)))
				.Select(o => new SearchResult("LDAP://" + (string)o.Attribute("dn"))).ToList();
			return new SearchResultCollection(found);
		}

		static bool Matches(XElement o, string name, string value)
		{
			if (string.Equals(name, "objectClass", StringComparison.OrdinalIgnoreCase))
				name = "class";
			var values = o.Elements(name).Select(e => e.Value).Concat(o.Attributes(name).Select(a => a.Value));
			return values.Any(v => value == "*" || string.Equals(v, value, StringComparison.OrdinalIgnoreCase));
		}
	}

	public class SearchResult
	{
		internal SearchResult(string path) { Path = path; }
		public string Path { get; private set; }
		public DirectoryEntry GetDirectoryEntry() { return new DirectoryEntry(Path); }
	}

	public class SearchResultCollection : ReadOnlyCollectionBase, IDisposable
	{
		internal SearchResultCollection(IEnumerable<SearchResult> results) { foreach (var result in results) InnerList.Add(result); }
		public SearchResult this[int index] { get { return (SearchResult)InnerList[index]; } }
		public void Dispose() { }
	}
}
