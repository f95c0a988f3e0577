// Stand-in for mmc.exe: loads the snap-ins of its folder into the console and shows its window.
// Usage: mmc.exe [console file]; the console file defaults to $DALROTO_STATE/DalroTo.msc
// ($DALROTO_STATE defaults to ~/.dalroto).
using System;
using System.IO;
using Microsoft.ManagementConsole.Internal;

namespace Microsoft.ManagementConsole.Host
{
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			var state = Environment.GetEnvironmentVariable("DALROTO_STATE");
			if (string.IsNullOrEmpty(state))
				state = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dalroto");
			DalroTo.StandIn.Win32.Register();
			var consoleFile = args.Length > 0 ? args[0] : Path.Combine(state, "DalroTo.msc");
			var engine = ConsoleEngine.Start(ConsoleEngine.FindSnapIns(AppDomain.CurrentDomain.BaseDirectory), consoleFile);
			engine.WaitForExit();
		}
	}
}
