/*
 * Asks the backend to remap, then after that completes returns a fresh fetch of the printer list;
 * the printers argument is passed on to the fetch, which ignores it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using JalveTec.Backend.Interfaces;
using JalveTec.Model;

namespace JalveTec.Manager.Tasks
{
    public class RemapTaskCreator : TaskCreatorBase
    {
        public RemapTaskCreator(IPrinterBackend backend, IPrinterAdapter adapter) : base(backend, adapter)
        {
        }

        public async override Task<ICollection<PrinterModel>> CreateTask(ICollection<PrinterModel> printers)
        {
            var fetchTaskCreator = new FetchTaskCreator(backend, adapter);
            await backend.Remap();

            return await fetchTaskCreator.CreateTask(printers);
        }
    }
}
