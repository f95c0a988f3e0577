using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalveTec.Backend.Interfaces;

namespace JalveTec.Backend
{
    /// <summary>
    /// The printer selection in a local file (the -UseFileBackend choice), in the selection tool's
    /// XML: GetData reads it; SetData, Remap and RemapUpdated write it with the selected printers
    /// mapped, as the tool's create call does.
    /// </summary>
    public class FilePrinterBackend : IPrinterBackend
    {
        private readonly IPrinterAdapter adapter;

        public FilePrinterBackend(IPrinterAdapter adapter)
        {
            this.adapter = adapter;
        }

        public static string FileName => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DalroTo", "PrinterSelfService.xml");

        public Task<string> GetData()
        {
            return Task.FromResult(File.Exists(FileName) ? File.ReadAllText(FileName) : "<SelfServicePrinterSelection />");
        }

        public Task SetData(string printerItems)
        {
            var printers = adapter.Convert(printerItems);
            foreach (var printer in printers)
                printer.IsExisting = printer.IsSelected;
            Directory.CreateDirectory(Path.GetDirectoryName(FileName));
            File.WriteAllText(FileName, adapter.Convert(printers));
            return Task.CompletedTask;
        }

        public async Task Remap()
        {
            await SetData(await GetData());
        }

        public async Task RemapUpdated()
        {
            await Remap();
        }
    }
}
