using System;

namespace NLog.Time
{
    /// <summary>
    /// Fast local time source which caches the time for 1 millisecond.
    /// </summary>
    /// <remarks>
    /// By using this class, within the 1 millisecond period there is only one system call
    /// to get the current time. This greatly boosts performance.
    /// </remarks>
    [TimeSource("FastLocal")]
    public class FastLocalTimeSource : CachedTimeSource
    {
        /// <summary>
        /// Gets the fresh time value.
        /// </summary>
        protected override DateTime FreshTime
        {
            // Only called by the base class when TickCount has changed.
            get { return DateTime.Now; }
        }

        /// <summary>
        /// Converts system time to the time provided by this instance.
        /// </summary>
        /// <param name="systemTime">System time to be converted.</param>
        /// <returns>Converted time.</returns>
        public override DateTime FromSystemTime(DateTime systemTime)
        {
            // Same conversion as the accurate local source: Unspecified values are treated as UTC.
            return systemTime.ToLocalTime();
        }
    }
}
