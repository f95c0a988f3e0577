/*
 * Settings contract shared by the registry-backed reader and the built-in defaults it falls back
 * to: log file and level, LPD port, job deletion, queue lists, IP allow-lists, print file path and
 * GcInterval.
 */
namespace VelvaVel.Configuration
{
    public interface IConfiguration
    {
        /// <summary>
        /// The numbers are the stored form: RegistryConfiguration casts a DWORD straight to this
        /// enum, so renumbering changes what existing values mean.
        /// </summary>
        public enum DebugLevels
        {
            None = 0,
            Fatal = 1,
            Error = 2,
            Warning = 3,
            Information = 4,
            Debug = 5,
            Verbose = 6
        }

        string DebugFile { get; }

        DebugLevels DebugLevel { get; }

        int LprPort { get; }

        bool AutoDeleteJobs { get; }

        string[] TargetQueues { get; }

        string HiddenWdQueues { get; }

        string[] AllowedIpAddresses { get; }

        string[] AlwaysAllowedEndpoints { get; }

        string PrintFilePath { get; }

        int GcInterval { get; }
    }
}
