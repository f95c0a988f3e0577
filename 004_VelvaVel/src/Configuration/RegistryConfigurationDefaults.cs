/*
 * Fixed fallback values for every setting, passed to the configuration readers through
 * ConfigurationFactory; each is computed once when the object is built.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using VelvaVel.Utils;

namespace VelvaVel.Configuration
{
    public class RegistryConfigurationDefaults : IConfiguration
    {
        /// <summary>
        /// Has no initializer, so it is the enum's zero value, None.
        /// </summary>
        public IConfiguration.DebugLevels DebugLevel { get; }

        public string DebugFile { get; } = "";

        /// <summary>
        /// The standard LPD port.
        /// </summary>
        public int LprPort { get; } = 515;

        public bool AutoDeleteJobs { get; } = true;

        /// <summary>
        /// Empty arrays rather than null, so enumerating these never meets null.
        /// </summary>
        public string[] TargetQueues { get; } = Array.Empty<string>();

        public string HiddenWdQueues { get; } = "DalroTo Spooler Watchdog";
        public string[] AllowedIpAddresses { get; } = Array.Empty<string>();

        /// <summary>
        /// Loopback addresses from TcpIpUtils, computed at construction.
        /// </summary>
        public string[] AlwaysAllowedEndpoints { get; } = TcpIpUtils.GetLoopbackAddresses();

        /// <summary>
        /// Resolves to spool\PRINTERS\VelvaVel under the folder returned for the system directory.
        /// </summary>
        public string PrintFilePath { get; } = Environment.Is64BitOperatingSystem
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), @"spool\PRINTERS\VelvaVel")
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86), @"spool\PRINTERS\VelvaVel");

        public int GcInterval { get; } = 60;
    }
}
