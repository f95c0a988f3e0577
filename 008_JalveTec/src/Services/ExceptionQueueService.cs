/*
 * Collects exceptions from any thread and hands them to the exception manager on the UI
 * dispatcher. While the app is visible, EnqueueException processes the queue at once. While the
 * app sits in the tray, exceptions wait, a warning balloon is shown, and the queue is processed
 * when the tray service reports AppVisible. One lock guards the queue and is released before
 * handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using JalveTec.Infrastructure.ExceptionManagement;
using JalveTec.Infrastructure.ExceptionManagement.Interfaces;
using JalveTec.Presentation.ViewModel.Interfaces;
using JalveTec.Services.Interfaces;

namespace JalveTec.Services
{

    public class ExceptionQueueService : IExceptionQueueService
    {
        private readonly IExceptionManager exceptionManager;
        private readonly ITrayService trayService;
        /// <summary>
        /// Initial capacity only; the queue grows past ten.
        /// </summary>
        private readonly Queue<Exception> exceptionsQueue = new Queue<Exception>(10);
        private readonly object lockObject = new object();

        public ExceptionQueueService(IExceptionManager exceptionManager, ITrayService trayService)
        {
            this.exceptionManager = exceptionManager;
            this.trayService = trayService;
            Initialize();
        }

        public void EnqueueException(Exception exception)
        {
            bool consumeNow = false;
            lock (lockObject)
            {
                exceptionsQueue.Enqueue(exception);
                // Any state carrying the AppInTray flag defers handling.
                if (trayService.State.HasFlag(TrayServiceState.AppInTray))
                {
                    // Cancellations stay queued for later but raise no balloon; returning here
                    // also skips immediate consumption.
                    if(exception is TaskCanceledException)
                    {
                        return;
                    }
                    trayService.ShowTrayWithBalloonWarn();
                }
                else consumeNow = true;
            }
            if (consumeNow) ConsumeAll();
        }

        /// <summary>
        /// Also called from EnqueueException after its lock is released. The lock is held only
        /// while taking each exception, never across the dispatcher call.
        /// </summary>
        public void ConsumeAll()
        {
            while (true)
            {
                Exception currentException;
                lock (lockObject)
                {
                    if (!exceptionsQueue.Any()) break;
                    currentException = exceptionsQueue.Dequeue();
                }
                // Invoke blocks the calling thread until the handler has run on the UI thread at
                // Send priority.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var visitedExcTypes = new Dictionary<Type, string>();
                    try
                    {
                        // The manager may hand back a follow-up exception, which is handled in
                        // turn while it returns true with a non-null result. Each returned type is
                        // recorded, and a type seen twice is thrown. For example, A returning B
                        // returning A returning B stops at the second B.
                        while (exceptionManager.HandleException(currentException, "default",
                                   out currentException) && currentException != null)
                        {
                            if (visitedExcTypes.ContainsKey(currentException.GetType()))
                                throw currentException;
                            visitedExcTypes.Add(currentException.GetType(), null);
                        }
                    }
                    catch (Exception e)
                    {
                        // Any failure, including a repeated type, is reduced to its message and
                        // handled with the "direct" policy; that call's follow-up is discarded.
                        var detailException = new DetailException(e.Message);
                        exceptionManager.HandleException(detailException, "direct", out _);
                    }
                }, DispatcherPriority.Send);
            }
        }

        public bool HasExceptions
        {
            get
            {
                lock (lockObject)
                {
                    return exceptionsQueue.Any();
                }
            }
        }

        private void Initialize()
        {
            trayService.TrayChanged += (sender, state) =>
            {
                // Only AppVisible, which HideTray sets on an icon click, triggers processing.
                if (state == TrayServiceState.AppVisible) ConsumeAll();
            };
        }
    }

}
