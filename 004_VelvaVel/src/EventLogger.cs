/*
 * Writes one message to the Windows Application event log, using the service's name as the source
 * and Error as the default entry type.
 */
using System.Diagnostics;
using System.Runtime.Versioning;

using VelvaVel.Properties;

namespace VelvaVel;

internal static class EventLogger
{
    [SupportedOSPlatform("windows")]
    public static void WriteEventLogEntry(string    message,
                                          EventLogEntryType logType = EventLogEntryType.Error)
    {
        using (var eventLog = new EventLog("Application")) {
            eventLog.Source = GarviNixResources.ServiceName;
            // Every entry from here carries event ID 101 and category 1.
            eventLog.WriteEntry(message,
                                logType,
                                101,
                                1);
        }
    }
}
