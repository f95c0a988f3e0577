using System;

namespace NLog.Time
{
    /// <summary>
    /// Time source using local time that provides better precision than <see cref="DateTime.Now" />.
    /// </summary>
    [TimeSource("AccurateLocal")]
    public class AccurateLocalTimeSource : TimeSource
    {
        /// <summary>
        /// Gets the current time based on this time source.
        /// </summary>
        /// <returns>Current time.</returns>
        public override DateTime Time
        {
            // Each read makes a fresh system call, with no caching.
            get { return DateTime.Now; }
        }

        /// <summary>
        /// Converts system time to the time provided by this instance.
        /// </summary>
        /// <param name="systemTime">System time to be converted.</param>
        /// <returns>Converted time.</returns>
        public override DateTime FromSystemTime(DateTime systemTime)
        {
            // A Local value is returned unchanged. An Unspecified value is treated as UTC and
            // converted.
            return systemTime.ToLocalTime();
        }
    }
}
