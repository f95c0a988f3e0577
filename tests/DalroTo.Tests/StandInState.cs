using System;
using System.IO;

namespace DalroTo.Tests
{
	/// <summary>
	/// Gives each test class fresh stand-in state (machines, services, directory, console file) in a
	/// temporary folder, made from the seeds.
	/// </summary>
	public class StandInState : IDisposable
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "dalroto-tests-" + Guid.NewGuid().ToString("N"));

		public StandInState()
		{
			Directory.CreateDirectory(Folder);
			Environment.SetEnvironmentVariable("DALROTO_STATE", Folder);
			DalroTo.StandIn.Win32.Register();
		}

		public string ConsoleFile { get { return Path.Combine(Folder, "DalroTo.msc"); } }

		/// <summary>Makes this test's directory from the seed, changed as the test needs.</summary>
		public void ChangeDirectory(Action<System.Xml.Linq.XElement> change)
		{
			var file = Path.Combine(Folder, "machines", "directory.xml");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			var directory = System.Xml.Linq.XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed", "directory.xml"));
			change(directory.Root);
			directory.Save(file);
		}

		/// <summary>Sets a service's status (or removes the service, for null) in a machine's stand-in state.</summary>
		public static void SetService(string machine, string name, string status)
		{
			var file = Path.Combine(Environment.GetEnvironmentVariable("DALROTO_STATE"), "machines", machine + ".xml");
			if (!File.Exists(file))
				new System.ServiceProcess.ServiceController(name, machine == "local" ? "." : machine).Refresh();
			System.ServiceProcess.ServiceController.GetServices(machine == "local" ? "." : machine);
			var document = System.Xml.Linq.XDocument.Load(file);
			var service = System.Linq.Enumerable.Single(document.Root.Element("services").Elements("service"), e => (string)e.Attribute("name") == name);
			if (status == null)
				service.Remove();
			else
				service.SetAttributeValue("status", status);
			document.Save(file);
		}

		public void Dispose()
		{
			try { Directory.Delete(Folder, true); }
			catch (IOException) { }
		}
	}
}
