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
        /// Only the registry type on Windows returns a configuration. Every other path logs and
        /// throws ArgumentException. defaults supplies the value for each setting the registry
        /// lacks.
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
                    throw new ArgumentException("File configuration no implemented!", nameof(type));

                case ConfigurationType.File:
                    Log.Fatal("File configuration no implemented!");
                    throw new ArgumentException("File configuration no implemented!", nameof(type));

                default:
                    Log.Fatal("Unknown configuration type!");
                    throw new ArgumentException("Unknown configuration type!", nameof(type));
            }
        }
    }
}
