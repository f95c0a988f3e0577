using System;
using Serilog;

namespace VelvaVel.Configuration
{
    public enum ConfigurationType
    {
        Registry,
        File
    }

    public static class ConfigurationFactory
    {
        /// <summary>
        /// The registry on Windows, else the file configuration; an unknown type logs and throws
        /// ArgumentException. defaults supplies the value for each setting that is not stored.
        /// </summary>
        public static IConfiguration GetConfiguration(IConfiguration defaults, ConfigurationType type)
        {
            switch (type)
            {
                case ConfigurationType.Registry:
                    if (OperatingSystem.IsWindows())
                    {
                        Log.Debug("Loading Registry settings...");
                        return new RegistryConfiguration(defaults);
                    }
                        
                    Log.Warning("Not running on Windows OS. Registry might not be available. Falling back to file-based configuration.");
                    return new FileConfiguration(defaults);

                case ConfigurationType.File:
                    return new FileConfiguration(defaults);

                default:
                    Log.Fatal("Unknown configuration type!");
                    throw new ArgumentException("Unknown configuration type!", nameof(type));
            }
        }
    }
}
