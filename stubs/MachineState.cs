// Shared by the stand-ins for WMI, the service control manager and Active Directory: the machines
// they know and the files that hold each machine's state. Seeds lie in seed/ beside the stand-ins
// (copied from stubs/seed); the live state lies in $DALROTO_STATE/machines (default ~/.dalroto), made
// from the seeds on first use. "", ".", "localhost" and this machine's name mean this machine, whose
// seed is local.xml.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DalroTo.StandIn
{
	internal static class MachineState
	{
		/// <summary>One lock for every stand-in assembly in the process (an interned string is shared).</summary>
		internal static readonly object Gate = string.Intern("DalroTo.StandIn.MachineState");

		internal const string Local = "local";

		static string StateFolder
		{
			get
			{
				var folder = Environment.GetEnvironmentVariable("DALROTO_STATE");
				if (string.IsNullOrEmpty(folder))
					folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dalroto");
				return Path.Combine(folder, "machines");
			}
		}

		static string SeedFolder
		{
			get { return Path.Combine(Path.GetDirectoryName(typeof(MachineState).Assembly.Location), "seed"); }
		}

		internal static bool IsLocal(string machine)
		{
			machine = (machine ?? string.Empty).Trim('\\', '\0');
			return machine.Length == 0 || machine == "." || string.Equals(machine, "localhost", StringComparison.OrdinalIgnoreCase) ||
				string.Equals(machine, Environment.MachineName, StringComparison.OrdinalIgnoreCase) ||
				machine.StartsWith(Environment.MachineName + ".", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>The name of a known machine's state file, or null for a machine nobody answers for.</summary>
		internal static string Resolve(string machine)
		{
			if (IsLocal(machine))
				return Local;
			var name = machine.Trim('\\', '\0').Split('.')[0];
			return new[] { StateFolder, SeedFolder }.Where(Directory.Exists)
				.SelectMany(f => Directory.GetFiles(f, "*.xml"))
				.Select(Path.GetFileNameWithoutExtension)
				.FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase) && n != "directory");
		}

		/// <summary>Runs a change on a state file (a machine's, or the directory's) and writes it back when asked.</summary>
		internal static T Use<T>(string name, bool write, Func<XElement, T> change)
		{
			lock (Gate)
			{
				var file = Path.Combine(StateFolder, name + ".xml");
				if (!File.Exists(file))
				{
					Directory.CreateDirectory(StateFolder);
					var seed = Path.Combine(SeedFolder, name + ".xml");
					if (File.Exists(seed))
						File.Copy(seed, file);
					else
						new XDocument(new XElement("machine")).Save(file);
				}
				var document = XDocument.Load(file);
				var result = change(document.Root);
				if (write)
					document.Save(file);
				return result;
			}
		}
	}
}
