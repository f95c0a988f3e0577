// Stand-in for TPAutoConnect.exe, the product's printer selection tool, which isn't here. It keeps
// the printer selection of the session in $DALROTO_STATE/tpautoconnect.xml (made from
// seed/tpautoconnect.xml beside the console's stand-ins; DALROTO_STATE defaults to ~/.dalroto):
//   -GetPrinterSelection  writes the selection XML to stdout;
//   -SetPrinterSelection  stores the selection XML read from stdin;
//   -d                    disconnects every printer (IsExisting 0);
//   (no argument)         connects the selected printers and disconnects the others.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

static class Program
{
	static int Main(string[] args)
	{
		var state = Environment.GetEnvironmentVariable("DALROTO_STATE");
		if (string.IsNullOrEmpty(state))
			state = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dalroto");
		var file = Path.Combine(state, "tpautoconnect.xml");
		if (!File.Exists(file))
		{
			Directory.CreateDirectory(state);
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed", "tpautoconnect.xml"), file);
		}
		switch (args.FirstOrDefault() ?? string.Empty)
		{
			case "-GetPrinterSelection":
				var stdout = new StreamWriter(Console.OpenStandardOutput(), new UTF8Encoding(false));
				stdout.Write(File.ReadAllText(file, Encoding.UTF8));
				stdout.Flush();
				return 0;
			case "-SetPrinterSelection":
				var selection = XDocument.Parse(new StreamReader(Console.OpenStandardInput(), Encoding.UTF8).ReadToEnd());
				if (selection.Root.Name != "SelfServicePrinterSelection")
					return 1;
				selection.Save(file);
				return 0;
			case "-d":
			case "":
				var document = XDocument.Load(file);
				foreach (var printer in document.Root.Elements("Printer"))
					printer.SetElementValue("IsExisting", args.Length == 0 ? (string)printer.Element("IsSelected") ?? "0" : "0");
				document.Save(file);
				return 0;
			default:
				Console.Error.WriteLine("Unknown argument " + args[0]);
				return 1;
		}
	}
}
