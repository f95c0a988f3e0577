using System.Collections.Generic;
using System.Threading.Tasks;
using JalveTec.Backend.Interfaces;
using JalveTec.Model;

namespace JalveTec.Manager.Tasks
{
    public class RefreshAndFetchTaskCreator : FetchTaskCreator
    {
        public RefreshAndFetchTaskCreator(IPrinterBackend backend, IPrinterAdapter adapter) : base(backend, adapter)
        {
        }

        /// <summary>
        /// Refreshes the backend (maps the selection again without first disconnecting every
        /// printer) before fetching; the printers argument plays no part in the result.
        /// </summary>
        public override async Task<ICollection<PrinterModel>> CreateTask(ICollection<PrinterModel> printers)
        {
            await backend.RemapUpdated();
            return await base.CreateTask(printers);
        }
    }
}
