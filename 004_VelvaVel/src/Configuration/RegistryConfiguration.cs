/*
 * Answers each configuration setting by reading the registry under HKLM\Software on every property
 * access, with nothing cached, so a changed value is seen on the next read. Every read goes
 * through GetFromRegistry, which returns the matching value of the injected defaults when not
 * running on Windows or when the key is missing. Most values are named after their property in the
 * service subkey; HiddenWdQueues and GcInterval use other value names, HiddenWdQueues reads a
 * separate subkey, and AlwaysAllowedEndpoints always comes from the defaults. SetRegistry builds
 * the same HKLM path and writes a single value.
 */
using System;
using System.Runtime.Versioning;
using Microsoft.Win32;
using Serilog;

namespace VelvaVel.Configuration
{
    class RegistryConfiguration : IConfiguration
    {
        /// <summary>
        /// Subkey appended to the Software path for every setting except HiddenWdQueues.
        /// </summary>
        private readonly string _regSubPath = @"VelvaVel\Service";
        /// <summary>
        /// Subkey read only by HiddenWdQueues.
        /// </summary>
        private readonly string _regTelsaToSubPath = @"TelsaTo";
        /// <summary>
        /// Source of each fallback value, and the only source of AlwaysAllowedEndpoints.
        /// </summary>
        private readonly IConfiguration _defaults;

        /// <summary>
        /// Reads from HKLM\Software\DalroTo\&lt;subPath&gt;. T must match the stored kind: int for
        /// DWORD, string for REG_SZ, string[] for REG_MULTI_SZ. Otherwise the cast throws
        /// InvalidCastException.
        /// </summary>
        private static T GetFromRegistry<T>(RegistryHive hive, RegistryHive? alternateHive, string subPath, string valueName, T defaultValue)
        {
            if (!OperatingSystem.IsWindows())
            {
                Log.Warning("Not running on Windows OS. Registry might not be available. Using default value for '{regValueName}'", valueName);
                return defaultValue;
            }

            // Runs at most twice: once for hive and once more for alternateHive, which is cleared
            // before the retry. Every property here passes null, so a single pass is made.
            for (;;)
            {
                string path = @"Software\DalroTo\" + subPath;
                switch (hive)
                {
                    case RegistryHive.LocalMachine:
                        path = @"HKEY_LOCAL_MACHINE\" + path;
                        break;

                    // Any hive other than LocalMachine still reads HKLM, after a warning.
                    default:
                        Log.Warning("Unrecognized registry hive {regHive}. Defaulting to HKLM.", hive);
                        path = @"HKEY_LOCAL_MACHINE\" + path;
                        break;
                }

                // Registry.GetValue returns null only when the key itself is missing; a missing
                // value name returns defaultValue, which then goes through the logging and cast
                // below as if it had been stored.
                object? val = Registry.GetValue(
                    path,
                    valueName,
                    defaultValue
                );
                if (val == null)
                {
                    if (alternateHive == null)
                    {
                        break;
                    }

                    // Retries with the alternate hive; clearing it guarantees the loop ends on the
                    // next null.
                    hive = (RegistryHive) alternateHive;
                    alternateHive = null;
                    continue;
                }

                string? valText = val.ToString();
                // A REG_MULTI_SZ arrives as string[] and is joined only for the log, e.g.
                // {"lp1","lp2"} gives "lp1, lp2".
                if (val is string[] a)
                {
                    valText = string.Join(", ", a);
                }
                Log.Information("Registry value '{regValueName}' = '{value}'.", valueName, valText);

                return (T) val;
            }

            // Reached when the key is missing in every hive tried; the ?. keeps a null default
            // from throwing here.
            Log.Warning("Failed to read registry value '{regValueName}'. Fallback: '{fallback}'.", valueName, defaultValue?.ToString());
            return defaultValue;
        }

        /// <summary>
        /// Same path rules as GetFromRegistry; the class constraint means an int or bool cannot be
        /// passed directly.
        /// </summary>
        private void SetRegistry<T>(RegistryHive hive, string subPath, string valueName, T value) where T : class
        {
            if (!OperatingSystem.IsWindows())
            {
                Log.Warning("Not running on Windows OS. Registry might not be available. Value '{regValueName}' was not set.", valueName);
                return;
            }

            string path = @"Software\DalroTo\" + subPath;
            switch (hive)
            {
                case RegistryHive.LocalMachine:
                    path = @"HKEY_LOCAL_MACHINE\" + path;
                    break;

                default:
                    Log.Warning("Unrecognized registry hive {regHive}. Defaulting to HKLM.", hive);
                    path = @"HKEY_LOCAL_MACHINE\" + path;
                    break;
            }

            Log.Information("Setting registry value '{regValueName}' to '{value}'.", valueName, value.ToString());
            Registry.SetValue(
                path,
                valueName,
                value
            );
        }

        [SupportedOSPlatform("windows")]
        public string DebugFile => GetFromRegistry(RegistryHive.LocalMachine, null, _regSubPath, nameof(DebugFile), _defaults.DebugFile);

        [SupportedOSPlatform("windows")]
        public IConfiguration.DebugLevels DebugLevel => (IConfiguration.DebugLevels) GetFromRegistry(RegistryHive.LocalMachine, null, _regSubPath, nameof(DebugLevel), (int) _defaults.DebugLevel);
        
        [SupportedOSPlatform("windows")]
        public int LprPort => GetFromRegistry(RegistryHive.LocalMachine, null, _regSubPath, nameof(LprPort), _defaults.LprPort);

        [SupportedOSPlatform("windows")]
        public bool AutoDeleteJobs => GetFromRegistry(RegistryHive.LocalMachine, null, _regSubPath, nameof(AutoDeleteJobs), _defaults.AutoDeleteJobs ? 1 : 0) != 0;

        [SupportedOSPlatform("windows")]
        public string[] TargetQueues => GetFromRegistry(RegistryHive.LocalMachine, null, _regSubPath, nameof(TargetQueues), _defaults.TargetQueues);

        [SupportedOSPlatform("windows")]
        public string HiddenWdQueues => GetFromRegistry(RegistryHive.LocalMachine, null, _regTelsaToSubPath, "SpoolerCheckPrinterNames", _defaults.HiddenWdQueues);

        [SupportedOSPlatform("windows")]
        public string[] AllowedIpAddresses => GetFromRegistry(RegistryHive.LocalMachine, null, _regSubPath, nameof(AllowedIpAddresses), _defaults.AllowedIpAddresses);

        [SupportedOSPlatform("windows")]
        public string[] AlwaysAllowedEndpoints => _defaults.AlwaysAllowedEndpoints;

        [SupportedOSPlatform("windows")]
        public string PrintFilePath => GetFromRegistry(RegistryHive.LocalMachine, null, _regSubPath, nameof(PrintFilePath), _defaults.PrintFilePath);

        [SupportedOSPlatform("windows")]
        public int GcInterval => GetFromRegistry(RegistryHive.LocalMachine, null, _regSubPath, "GCInterval", _defaults.GcInterval);

        [SupportedOSPlatform("windows")]
        public RegistryConfiguration(IConfiguration defaults)
        {
            _defaults = defaults;
        }
    }
}
