using System;

namespace NLog.Time
{
    /// <summary>
    /// Caches the time returned by the real time source while <see cref="Environment.TickCount" /> does not change.
    /// </summary>
    /// <remarks>
    /// By using this class, within one tick count period there is only one system call
    /// to get the current time. This greatly boosts performance.
    /// </remarks>
    public abstract class CachedTimeSource : TimeSource
    {
        /// <summary>
        /// lastTicks and lastTime form a pair: a cached time is reused only for the tick value it
        /// was read under.
        /// </summary>
        int lastTicks = -1;
        DateTime lastTime = DateTime.MinValue;

        /// <summary>
        /// Gets the current time.
        /// </summary>
        /// <returns>Current time.</returns>
        public override DateTime Time
        {
            get
            {
                var currentTicks = Environment.TickCount;
                // Repeated reads within the same TickCount value return an identical timestamp.
                if (currentTicks == lastTicks)
                {
                    return lastTime;
                }

                // The fresh time is fetched before the tick value is stored, so the pair always
                // matches.
                var currentTime = FreshTime;
                lastTicks = currentTicks;
                lastTime = currentTime;
                return currentTime;
            }
        }

        /// <summary>
        /// Gets the fresh time value.
        /// </summary>
        protected abstract DateTime FreshTime { get; }
    }
}
