/*
 * Runs printer operations one at a time on a single background consumer that drains a queue of
 * context-tagged actions. Apply, Fetch, RefreshAndFetch and Remap each wrap a task creator's work
 * and enqueue it, returning once queued rather than when finished. The consumer drops an action
 * while another with the same context is pending, raises DataChanged on the UI dispatcher for
 * non-null results, and passes failures to the exception queue service.
 */
using JalveTec.Backend.Interfaces;
using JalveTec.Extensions;
using JalveTec.Manager.Interfaces;
using JalveTec.Manager.Tasks;
using JalveTec.Model;
using JalveTec.Services.Interfaces;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace JalveTec.Manager
{
    public class PrnManager : IPrnManager
    {
        /// <summary>
        /// Adds and the retry snapshot lock this instance, so a copy never interleaves with an add.
        /// </summary>
        private readonly BlockingCollection<ManagerAction> blockingCollection = [];

        private readonly IPrinterAdapter adapter;
        private readonly IPrinterBackend backend;
        private readonly IExceptionQueueService exceptionQueueService;

        /// <summary>
        /// Set under the lock by RetryMostRecentAction, then read, re-enqueued and cleared by the
        /// consumer outside the lock.
        /// </summary>
        private ManagerAction[]? queueSnapshot;

        public PrnManager(IPrinterBackend backend, IPrinterAdapter adapter, IExceptionQueueService exceptionQueueService)
        {
            this.backend = backend;
            this.adapter = adapter;
            this.exceptionQueueService = exceptionQueueService;

            // The loop keeps a thread-pool thread blocked on the queue while it waits for actions.
            Task.Run(ConsumeAsync).Ignore();
        }

        private async Task ConsumeAsync()
        {
            foreach (ManagerAction managerAction in blockingCollection.GetConsumingEnumerable())
            {
                try
                {
                    if (queueSnapshot is not null)
                    {
                        // Do not return to the same statement which caused the error => new lock acquire !
                        // Schließe diese eine Anforderung aus, die zu einem Fehler führte Hier kommt ein neues lock ins Spiel !
                        if (queueSnapshot.Any(i => i.Equals(managerAction)))
                            continue;

                        queueSnapshot.ForEach(EnqueueManagerActionIntern);
                        queueSnapshot = null;
                    }

                    // Check if any similar statement is pending
                    if (blockingCollection.Any(i => i.Context == managerAction.Context))
                        continue;

                    // Awaiting rethrows a fault from the wrapped task into the catch below.
                    ICollection<PrinterModel>? result = await managerAction.ActionFunc();

                    if (result is not null)
                        OnDataChanged(result);
                }
                catch (Exception e)
                {
                    exceptionQueueService.EnqueueException(e);

                    // While a retry snapshot is pending, the failed action is put back at the end
                    // of the queue.
                    if (queueSnapshot is not null)
                        EnqueueManagerActionIntern(managerAction);
                }
                finally
                {
                    // Also runs for skipped actions, so WorkChanged(false) fires whenever the
                    // queue drains.
                    if (blockingCollection.Count == 0)
                        OnIsWorkingChanged(false);
                }
            }
        }

        public event EventHandler<ICollection<PrinterModel>>? DataChanged;

        public event EventHandler<bool>? WorkChanged;

        private void OnDataChanged(ICollection<PrinterModel> e)
        {
            // Invoke blocks the consumer until the UI handlers return.
            Application.Current.Dispatcher.Invoke(() => DataChanged?.Invoke(this, e));
        }

        private void OnIsWorkingChanged(bool e) => WorkChanged?.Invoke(this, e);

        public async Task ApplyAsync(Action before, Action after, ICollection<PrinterModel> printers)
        {
            ApplyTaskCreator taskCreator = new(backend, adapter);

            await EnqueueManagerActionAsync(nameof(ApplyAsync),
                () => taskCreator.CreateTask(printers), before, after);
        }

        public async Task FetchAsync(Action before, Action after)
        {
            FetchTaskCreator taskCreator = new(backend, adapter);

            await EnqueueManagerActionAsync(nameof(FetchAsync),
                () => taskCreator.CreateTask(), before, after);
        }

        public async Task RefreshAndFetchAsync(Action before, Action after)
        {
            RefreshAndFetchTaskCreator taskCreator = new(backend, adapter);

            // This shares the FetchAsync context, so a pending fetch and a pending
            // refresh-and-fetch replace each other.
            await EnqueueManagerActionAsync(nameof(FetchAsync),
                () => taskCreator.CreateTask(), before, after);
        }

        public async Task RemapAsync(Action before, Action after)
        {
            RemapTaskCreator taskCreator = new(backend, adapter);

            await EnqueueManagerActionAsync(nameof(RemapAsync),
                () => taskCreator.CreateTask(), before, after);
        }

        public async Task EnqueueManagerActionAsync(string context, Func<Task<ICollection<PrinterModel>>> task, Action before, Action after)
        {
            await Task.Yield();

            try
            {
                EnqueueManagerActionIntern(new ManagerAction(context, () =>
                Task.Run(async () =>
                {
                    OnIsWorkingChanged(true);

                    before?.Invoke();
                    Task<ICollection<PrinterModel>> task2 = task();

                    // The after callback runs when the task completes, whether it succeeded or
                    // faulted.
                    task2.ContinueWith(_ => after?.Invoke()).Ignore();

                    return await task2;
                })));
            }
            catch (Exception e)
            {
                // Only the enqueue can fail here; failures of the action itself reach the
                // exception queue service later.
                throw new PrinterManagerException(e);
            }
        }

        private void EnqueueManagerActionIntern(ManagerAction managerAction)
        {
            lock (blockingCollection)
            {
                blockingCollection.Add(managerAction);
            }
        }

        public void RetryMostRecentAction()
        {
            lock (blockingCollection)
            {
                // The copy leaves out the action that is currently executing.
                queueSnapshot = [.. blockingCollection];
            }
        }
    }
}
