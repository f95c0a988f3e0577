/*
 * Base for the printer tasks: each subclass turns an optional printer collection into an
 * asynchronous result collection using the shared backend and adapter. The constructor rejects a
 * null backend or adapter, and the parameterless CreateTask simply passes null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalveTec.Backend.Interfaces;
using JalveTec.Model;

namespace JalveTec.Manager.Tasks
{
    public abstract class TaskCreatorBase
    {
        public abstract Task<ICollection<PrinterModel>> CreateTask(ICollection<PrinterModel> printers);

        public Task<ICollection<PrinterModel>> CreateTask() => CreateTask(null);
        protected readonly IPrinterBackend backend;
        protected readonly IPrinterAdapter adapter;

        protected TaskCreatorBase(IPrinterBackend backend, IPrinterAdapter adapter)
        {
            if (backend == null) throw new ArgumentNullException(nameof(backend));
            if (adapter == null) throw new ArgumentNullException(nameof(adapter));
            this.backend = backend;
            this.adapter = adapter;
        }
    }
}
