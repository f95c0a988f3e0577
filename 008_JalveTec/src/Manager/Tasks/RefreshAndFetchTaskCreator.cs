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
        /// Behaves exactly like FetchTaskCreator; the printers argument plays no part in the
        /// result.
        /// </summary>
        public override async Task<ICollection<PrinterModel>> CreateTask(ICollection<PrinterModel> printers)
        {
            return await base.CreateTask(printers);
        }
    }
}
