/*
 * Sends the supplied printers to the backend and returns the printer list fetched back afterwards.
 * Printers in the LocCur, DpmOld and MapOld entry modes are filtered out, the rest are converted
 * by the adapter into one payload string, and a FetchTaskCreator then reads the backend's data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalveTec.Backend.Interfaces;
using JalveTec.Model;
namespace JalveTec.Manager.Tasks
{
    public class ApplyTaskCreator : TaskCreatorBase
    {
        public ApplyTaskCreator(IPrinterBackend backend, IPrinterAdapter adapter) : base(backend, adapter)
        {
        }

        public async override Task<ICollection<PrinterModel>> CreateTask(ICollection<PrinterModel> printers)
        {
            // MappingOld does not need any of the following tasks
            printers = printers.Where(p => p.EntryMode != EntryMode.LocCur && p.EntryMode != EntryMode.DpmOld && p.EntryMode != EntryMode.MapOld).ToList();
            var payloadString = adapter.Convert(printers.Select(c => c).ToList());
            return await MainPayloadAsync(payloadString);
        }

        async Task<ICollection<PrinterModel>> MainPayloadAsync(string text)
        {
            var fetchTaskCreator = new FetchTaskCreator(backend, adapter);
            // The fetch starts only after SetData has completed.
            await backend.SetData(text);

            return await fetchTaskCreator.CreateTask(null);
        }
    }
}
