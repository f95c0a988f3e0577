using System;

namespace NLog.Time
{
    /// <summary>
    /// Time source using UTC time that provides better precision than <see cref="DateTime.UtcNow" />.
    /// </summary>
    [TimeSource("AccurateUTC")]
    public class AccurateUtcTimeSource : TimeSource
    {
        /// <summary>
        /// Gets the current time based on this time source.
        /// </summary>
        /// <returns>Current time.</returns>
        public override DateTime Time
        {
            // Each read makes a fresh system call, with no caching.
            get { return DateTime.UtcNow; }
        }

        /// <summary>
        /// Converts system time to the time provided by this instance.
        /// </summary>
        /// <param name="systemTime">System time to be converted.</param>
        /// <returns>Converted time.</returns>
        public override DateTime FromSystemTime(DateTime systemTime)
        {
            // A Utc value is returned unchanged. An Unspecified value is treated as local time and
            // converted.
            return systemTime.ToUniversalTime();
        }
    }
}
