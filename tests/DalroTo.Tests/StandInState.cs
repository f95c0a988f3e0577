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

		public void Dispose()
		{
			try { Directory.Delete(Folder, true); }
			catch (IOException) { }
		}
	}
}
