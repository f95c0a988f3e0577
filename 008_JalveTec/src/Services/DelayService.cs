/*
 * Debounces calls to Delay: each call restarts a one-shot timer, and when it finally fires,
 * Trigger is raised with the milliseconds since the first Delay of that burst. A stopwatch started
 * on the first call and reset in the callback measures that span. One lock keeps rescheduling and
 * the stopwatch reset from interleaving.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using JalveTec.Services.Interfaces;

namespace JalveTec.Services
{
    public class DelayService : IDelayService
    {
        private readonly Timer timer;
        private readonly object lockObject = new object();
        private readonly Stopwatch sw = new Stopwatch();

        public DelayService()
        {
            // Created disabled; nothing fires until Delay schedules it.
            timer = new Timer(InternTimerCallback, null,
                Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
        }

        public void Delay(TimeSpan bySpan)
        {
            // Spans under 5 ms, zero included, become 5 ms.
            if (bySpan.TotalMilliseconds < 5) bySpan = TimeSpan.FromMilliseconds(5);
            lock (lockObject)
            {
                // Replaces any pending due time: calls at 0, 10 and 20 ms with 50 ms each fire
                // once at about 70 ms, reporting about 70.
                timer.Change(bySpan, Timeout.InfiniteTimeSpan);
                if (!sw.IsRunning) sw.Start();
            }
        }

        public EventHandler<uint> Trigger { get; set; }

        private void InternTimerCallback(object state)
        {
            uint elapsedMs = 0;
            lock (lockObject)
            {
                sw.Stop();
                elapsedMs = (uint)sw.ElapsedMilliseconds;
                sw.Reset();
            }

            OnTrigger(elapsedMs);
        }

        protected virtual void OnTrigger(uint e)
        {
            try
            {
                // Runs on the timer's thread outside the lock; only TaskCanceledException is
                // caught and logged.
                Trigger?.Invoke(this, e);
            }
            catch (TaskCanceledException canceledException)
            {
                var logger = LogManager.GetLogger(nameof(DelayService));
                logger.Info($"{canceledException}");
            }
        }
    }
}
