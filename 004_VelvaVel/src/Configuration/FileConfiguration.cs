using Serilog;

namespace VelvaVel.Configuration
{
    /// <summary>
    /// The settings from the file VelvaVel.conf beside the program, for systems without a
    /// registry. One "Name=Value" line per setting, under the registry's value names; lists
    /// (TargetQueues, AllowedIpAddresses, SpoolerCheckPrinterNames) are comma separated. As with the
    /// registry, the file is read on each access and a missing setting takes the default.
    /// </summary>
    public class FileConfiguration : IConfiguration
    {
        public const string FileName = "VelvaVel.conf";

        private readonly IConfiguration _defaults;

        public FileConfiguration(IConfiguration defaults)
        {
            _defaults = defaults;
        }

        public static string FilePath => Path.Combine(AppContext.BaseDirectory, FileName);

        private string? Get(string name)
        {
            if (!File.Exists(FilePath))
                return null;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                int separator = line.IndexOf('=');
                if (separator > 0 && string.Equals(line.Substring(0, separator).Trim(), name, StringComparison.OrdinalIgnoreCase))
                    return line.Substring(separator + 1).Trim();
            }
            Log.Debug("Setting '{name}' not in {file}, taking the default.", name, FilePath);
            return null;
        }

        private string[]? GetList(string name)
        {
            return Get(name)?.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        }

        private int? GetNumber(string name)
        {
            return int.TryParse(Get(name), out int value) ? value : null;
        }

        public string DebugFile => Get(nameof(DebugFile)) ?? _defaults.DebugFile;
        public IConfiguration.DebugLevels DebugLevel => (IConfiguration.DebugLevels) (GetNumber(nameof(DebugLevel)) ?? (int) _defaults.DebugLevel);
        public int LprPort => GetNumber(nameof(LprPort)) ?? _defaults.LprPort;
        public bool AutoDeleteJobs => (GetNumber(nameof(AutoDeleteJobs)) ?? (_defaults.AutoDeleteJobs ? 1 : 0)) != 0;
        public string[] TargetQueues => GetList(nameof(TargetQueues)) ?? _defaults.TargetQueues;
        public string HiddenWdQueues => Get("SpoolerCheckPrinterNames") ?? _defaults.HiddenWdQueues;
        public string[] AllowedIpAddresses => GetList(nameof(AllowedIpAddresses)) ?? _defaults.AllowedIpAddresses;
        public string[] AlwaysAllowedEndpoints => _defaults.AlwaysAllowedEndpoints;
        public string PrintFilePath => Get(nameof(PrintFilePath)) ?? _defaults.PrintFilePath;
        public int GcInterval => GetNumber("GCInterval") ?? _defaults.GcInterval;
    }
}
