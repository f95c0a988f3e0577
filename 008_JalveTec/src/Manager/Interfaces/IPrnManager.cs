/*
 * Asynchronous printer manager contract: ApplyAsync, FetchAsync, RefreshAndFetchAsync and
 * RemapAsync each take before and after callbacks, DataChanged carries a PrinterModel collection,
 * WorkChanged carries a flag, and RetryMostRecentAction is synchronous.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalveTec.Model;

namespace JalveTec.Manager.Interfaces
{
    public interface IPrnManager
    {
        event EventHandler<ICollection<PrinterModel>> DataChanged;
        event EventHandler<bool> WorkChanged;
        Task ApplyAsync(Action before, Action after, ICollection<PrinterModel> printers);
        Task FetchAsync(Action before, Action after);
        Task RefreshAndFetchAsync(Action before, Action after);
        Task RemapAsync(Action before, Action after);
        void RetryMostRecentAction();
    }
}
