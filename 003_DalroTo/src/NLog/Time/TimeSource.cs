using System;
using NLog.Config;

namespace NLog.Time
{
    /// <summary>
    /// Represents a source of time for NLog.
    /// </summary>
    /// <seealso href="https://github.com/nlog/nlog/wiki/time-source">Documentation on NLog Wiki</seealso>
    [NLogConfigurationItem]
    public abstract class TimeSource
    {
        /// <summary>
        /// Unless Current is replaced, every timestamp comes from the cached local-time source.
        /// </summary>
        static TimeSource currentSource = new FastLocalTimeSource();

        /// <summary>
        /// Gets or sets the current time source.
        /// </summary>
        public static TimeSource Current
        {
            get { return currentSource; }
            set { currentSource = value; }
        }

        /// <summary>
        /// Gets the current time based on this time source.
        /// </summary>
        public abstract DateTime Time { get; }

        /// <summary>
        /// Converts system time to the time provided by this instance.
        /// </summary>
        /// <param name="systemTime">System time to be converted.</param>
        /// <returns>Converted time.</returns>
        public abstract DateTime FromSystemTime(DateTime systemTime);

        /// <summary>
        /// Gets the name of the time source.
        /// </summary>
        /// <returns>NLog Time source NLog</returns>
        public override string ToString()
        {
            // The name comes from the class's TimeSource attribute when it has one.
            var timeSourceAttr = (TimeSourceAttribute)Attribute.GetCustomAttribute(this.GetType(), typeof(TimeSourceAttribute));
            if (timeSourceAttr != null)
            {
                // For example, this gives "FastLocal (time source)".
                return timeSourceAttr.Name + " (time source)";
            }

            // A subclass without the attribute is shown by its bare type name.
            return this.GetType().Name;
        }
    }
}
