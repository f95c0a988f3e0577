/*
 * Reads the backend's data as text, converts it to printers through the adapter and drops entries
 * in MapOld mode; the printers argument is ignored, so callers may pass null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalveTec.Backend.Interfaces;
using JalveTec.Model;

namespace JalveTec.Manager.Tasks
{
    public class FetchTaskCreator : TaskCreatorBase
    {
        public FetchTaskCreator(IPrinterBackend backend, IPrinterAdapter adapter) : base(backend, adapter)
        {
        }

        // Its a fetch task
        public async override Task<ICollection<PrinterModel>> CreateTask(ICollection<PrinterModel> printers)
        {
            var text = await backend.GetData();
            return adapter.Convert(text).Where(p=> p.EntryMode != EntryMode.MapOld).ToList();
        }
    }
}
