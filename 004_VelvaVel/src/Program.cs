/*
 * Entry point that sets up Serilog from registry configuration and parses the command line. It
 * then installs the Windows service, removes it, or runs it. Install and uninstall call sc.exe
 * through CliWrap, and running builds a generic host whose hosted service is the LPD listener.
 * Each path returns a process exit code: 1 on a parse error, and -1 if parsing or running throws.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.ServiceProcess;
using System.Threading.Tasks;

using CliWrap;
using CliWrap.Exceptions;

using CommandLine;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Hosting.WindowsServices;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Configuration;
using Microsoft.Extensions.Logging.EventLog;
using Microsoft.Extensions.Options;

using Serilog;

using VelvaVel.Configuration;
using VelvaVel.Properties;

using ConfigurationFactory = VelvaVel.Configuration.ConfigurationFactory;
using IConfiguration = VelvaVel.Configuration.IConfiguration;

namespace VelvaVel;

internal class Program
{
    /// <summary>
    /// sc registers this folder plus a fixed file name as the service binary, so the executable
    /// must keep that name.
    /// </summary>
    private static readonly string ExecutablePath = Path.Combine(AppContext.BaseDirectory, "VelvaVel.exe");
    private static readonly string ServiceName    = GarviNixResources.ServiceName;

    private static async Task<int> Main(string[] args)
    {
        // The logger is configured before parsing, so every later path, including install and
        // uninstall, logs at the registry-configured level.
        SetupLogger();

        Log.Debug("Command line: '{CommandLine}'.", string.Join(" ", args));

        try
        {
            // MapResult runs RunOptionsAsync after a successful parse and yields 1 when the parser
            // reports errors, which includes help and version output.
            return await Parser.Default.ParseArguments<CommandLineOptions>(args).MapResult(RunOptionsAsync,
                                                                                           _ => Task.FromResult(1));
        }
        catch (Exception exception)
        {
            Log.Error(exception, "Exception while running 'runAsyncCode' with {Parameters}", string.Join(" ", args));
        }

        return -1;
    }

    // Define a method to run the specific logic.
    private static async Task<int> RunOptionsAsync(CommandLineOptions opts)
    {
        // Handle installation.
        if (opts.Install)
        {
            // Install takes precedence when both flags are set. With neither flag, the process
            // runs as the service.
            return await InstallService();
        }

        // Handle uninstallation.
        if (opts.Uninstall)
        {
            return await UninstallService();
        }

        // Handle running as a service.
        return await RunService();
    }

    private static async Task<int> InstallService()
    {
        Log.Information("installing '{ServiceName}'...", ServiceName);

        try
        {
            // Registers the service with manual start and a dependency on the Windows print
            // spooler, so the spooler starts first. Note that sc.exe expects each "key=" option
            // and its value as separate arguments.
            await Cli.Wrap("sc")
                     .WithArguments(new[] {"create", ServiceName, "binPath=", ExecutablePath, "start=", "demand", "DisplayName=", GarviNixResources.ServiceDisplayName, "depend=", "Spooler"})
                     .ExecuteAsync();

            // Setting the description only happens if create succeeded, because CliWrap throws on
            // a non-zero exit code and the first call would already have failed.
            await Cli.Wrap("sc")
                     .WithArguments(new[] {"description", ServiceName, GarviNixResources.ServiceDescription})
                     .ExecuteAsync();

            Log.Information("finished installing '{ServiceName}'...", ServiceName);
        }
        catch (CommandExecutionException commandExecutionException)
        {
            // sc create exiting with code 1073 is handled as the already-installed case and
            // counted as success. Any other exit code becomes the process exit code.
            if (commandExecutionException.ExitCode == 1073)
            {
                Console.WriteLine(GarviNixResources.ServiceAlreadyInstalled, ServiceName);
                Log.Warning(GarviNixResources.ServiceAlreadyInstalled, ServiceName);
                return 0;
            }
            Log.Error(commandExecutionException.ToString());
            return commandExecutionException.ExitCode;
        }

        return 0;
    }

    private static async Task<int> UninstallService()
    {
        Log.Information("uninstalling '{ServiceName}'...", ServiceName);

        // ServiceController is Windows-only, so uninstall refuses to run elsewhere.
        if (OperatingSystem.IsWindows() == false)
        {
            Log.Error("Service installation is only supported on Windows.");
            return 1;
        }

        try
        {
            // Stop service if running.
            var serviceController = new ServiceController(ServiceName);
            // Reading Status throws InvalidOperationException when the service does not exist,
            // which the catch below handles. A service in any state other than Stopped gets an sc
            // stop before sc delete.
            if (serviceController.Status != ServiceControllerStatus.Stopped)
            {
                await Cli.Wrap("sc")
                         .WithArguments(new[] {"stop", ServiceName})
                         .ExecuteAsync();
            }

            // Uninstall service.
            await Cli.Wrap("sc")
                     .WithArguments(new[] {"delete", ServiceName})
                     .ExecuteAsync();
            Log.Information("finished uninstalling '{ServiceName}'...", ServiceName);
        }
        catch (InvalidOperationException invalidOperationException)
        {
            // Check if inner exception is: The specified service does not exist as an installed service.
            if (invalidOperationException.InnerException is Win32Exception win32Exception && win32Exception.NativeErrorCode == 1060)
            {
                // Native error 1060 is reported as not found and counted as success, and any other
                // InvalidOperationException returns 1. Failures of the sc calls themselves are not
                // caught here; they reach Main, which returns -1.
                Console.WriteLine(GarviNixResources.ServiceNotFound, ServiceName);
                Log.Warning(GarviNixResources.ServiceNotFound, ServiceName);
                return 0;
            }
            Log.Warning(invalidOperationException.ToString());
            return 1;
        }
        return 0;
    }

    private static async Task<int> RunService()
    {
        if (OperatingSystem.IsWindows() == false)
        {
            Log.Error("Service startup is only supported on Windows.");
            return 1;
        }

        Log.Information("building '{ServiceName}'...", ServiceName);

        var builder = Host.CreateApplicationBuilder();

        // Configure to run as Windows Service.
        builder.Services.AddWindowsService(options =>
        {
            options.ServiceName = ServiceName;
        });

        // Registers EventLogSettings options for the event log provider so they can be bound from
        // host configuration.
        LoggerProviderOptions.RegisterProviderOptions<EventLogSettings, EventLogLoggerProvider>(builder.Services);
        builder.Services.AddHostedService<LpdBackgroundService>();

        var host = builder.Build();

        Log.Information("done building '{ServiceName}'...", ServiceName);

        Log.Information("running '{ServiceName}'...", ServiceName);
        // RunAsync returns only when the host stops, for example when the service control manager
        // stops the service, and 0 is then returned.
        await host.RunAsync();

        Log.Information("stopping '{ServiceName}'...", ServiceName);

        return 0;
    }


    /// <summary>
    /// Reads the same registry configuration as the service. Verbose through Fatal set that minimum
    /// level and add the DebugFile sink. None or any unknown value sets Warning and returns before
    /// any sink is added, so nothing is written.
    /// </summary>
    private static void SetupLogger()
    {
        var serviceConfig = ConfigurationFactory.GetConfiguration(new RegistryConfigurationDefaults(),
                                                                  ConfigurationType.Registry);

        LoggerConfiguration loggerConfiguration = new LoggerConfiguration().Enrich.FromLogContext();

        switch (serviceConfig.DebugLevel)
        {
            case IConfiguration.DebugLevels.Verbose:
            {
                loggerConfiguration.MinimumLevel
                                   .Verbose();
                break;
            }
            case IConfiguration.DebugLevels.Debug:
            {
                loggerConfiguration.MinimumLevel.Debug();
                break;
            }
            case IConfiguration.DebugLevels.Information:
            {
                loggerConfiguration.MinimumLevel.Information();
                break;
            }
            case IConfiguration.DebugLevels.Warning:
            {
                loggerConfiguration.MinimumLevel.Warning();
                break;
            }
            case IConfiguration.DebugLevels.Error:
            {
                loggerConfiguration.MinimumLevel.Error();
                break;
            }
            case IConfiguration.DebugLevels.Fatal:
            {
                loggerConfiguration.MinimumLevel.Fatal();
                break;
            }
            case IConfiguration.DebugLevels.None:
            default:
            {
                loggerConfiguration.MinimumLevel.Warning();
                Log.Logger = loggerConfiguration.CreateLogger();
                return;
            }
        }

        // Each line gets a millisecond timestamp with offset and a three-letter level such as
        // "[INF]", followed by any exception.
        loggerConfiguration.WriteTo.File(serviceConfig.DebugFile, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}", retainedFileCountLimit: 31);

        Log.Logger = loggerConfiguration.CreateLogger();
    }
}
