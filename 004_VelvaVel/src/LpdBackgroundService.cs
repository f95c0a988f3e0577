/*
 * Hosts an LPD print listener. It loads registry-based configuration, listens on the configured
 * LPR port on all IPv4 interfaces, starts the empty-directory sweep and accepts clients until
 * shutdown. Each client is handled on its own task and checked against the IP allow list. An
 * allowed client is served by the LPD protocol handler, which writes to a file-based job queue
 * while holding the sweep's lock. A socket error or any unexpected error exits the process with
 * code 1, while cancellation ends the loop normally.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

using Serilog;

using VelvaVel.Configuration;
using VelvaVel.LPD;
using VelvaVel.Printing;
using VelvaVel.Properties;

using IConfiguration = VelvaVel.Configuration.IConfiguration;

#pragma warning disable CS1998

namespace VelvaVel;

public sealed class LpdBackgroundService : BackgroundService
{
    private readonly IConfiguration _serviceConfig;


    /// <summary>
    /// Bound to IPAddress.Any, so it accepts connections on every local IPv4 interface.
    /// </summary>
    private readonly TcpListener _lpdListener;

    /// <summary>
    /// Configuration comes from the registry factory rather than from the host's container, and
    /// logging goes through Serilog's static Log.
    /// </summary>
    public LpdBackgroundService(ILogger<LpdBackgroundService> _logger)
    {
        _serviceConfig = ConfigurationFactory.GetConfiguration(new RegistryConfigurationDefaults(),
                                                               ConfigurationType.Registry);

        Log.Information("Creating LPD-listener on port {listeningPort}", _serviceConfig.LprPort);
        _lpdListener = new TcpListener(IPAddress.Any, _serviceConfig.LprPort);
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        try
        {
            Log.Information("Starting listener...");
            // Start throws SocketException if the port cannot be bound, which reaches the
            // SocketException catch, writes the port to the event log and exits.
            _lpdListener.Start();
            Log.Information("Started listener.");

            Log.Information("Starting garbage collector...");
            // StartGc is not awaited, so the sweep runs alongside the accept loop and ends through
            // the same stopping token.
            GarbageCollector.StartGc(_serviceConfig,
                                     stoppingToken);
            Log.Information("Started garbage collector.");

            while (!stoppingToken.IsCancellationRequested)
            {
                // With the token, AcceptTcpClientAsync throws OperationCanceledException on
                // shutdown, so the loop normally ends in that catch rather than at the while
                // condition.
                var client = await _lpdListener.AcceptTcpClientAsync(stoppingToken)
                                               .ConfigureAwait(false);
                // Each client gets its own task, so accepting continues while a session runs,
                // although the lock below lets only one session proceed at a time.
                _ = Task.Run(() =>
                             {
                                 if (stoppingToken.IsCancellationRequested)
                                 {
                                     return;
                                 }

                                 try
                                 {
                                     var endpoint = client.Client.RemoteEndPoint as IPEndPoint;
                                     var clientIp = endpoint?.Address.ToString();

                                     // A remote endpoint that is not an IPEndPoint gives a null
                                     // address, which is treated as not allowed.
                                     if (clientIp != null && IsEndpointAllowed(clientIp))
                                     {
                                         Log.Information("IP address '{clientIp}' was on the IP Whitelist (AllowedIpAddresses). Continue ... ",
                                                         clientIp);

                                         // Holding the sweep lock for the whole session means no
                                         // sweep can run while this session writes under the
                                         // print-file path.
                                         lock (GarbageCollector.LockGc())
                                         {
                                             // Service client connection.
                                             var lpdServerProtocol = new LpdServerProtocol(client.GetStream(),
                                                 new FileBasedPrintJobQueue(_serviceConfig.PrintFilePath,
                                                                            clientIp,
                                                                            _serviceConfig));

                                             lpdServerProtocol.HandlePrimaryCommand();
                                         }
                                     }
                                     else
                                     {
                                         Log.Information("IP address '{clientIp}' was not on the IP Whitelist (AllowedIpAddresses). LPD Commands will not be handled.",
                                                         clientIp);
                                         client.Close();
                                     }
                                 }
                                 catch (Exception exception)
                                 {
                                     Log.Error("Exception in handle Method: {exception}", exception);
                                 }
                                 finally
                                 {
                                     client.Close();
                                 }
                             },
                             stoppingToken);
            }
            Log.Information("LPD-listener shut down.");
        }
        catch (SocketException socketException)
        {
            Log.Fatal("SocketException: {exception}", socketException);

            // The event log entry is written only on Windows, because EventLogger is marked
            // Windows-only.
            if (OperatingSystem.IsWindows())
            {
                EventLogger.WriteEventLogEntry(string.Format(GarviNixResources.EventLogMsg_Socket_IsInUse, _serviceConfig.LprPort), System.Diagnostics.EventLogEntryType.Error);
            }

            Environment.Exit(1);
        }
        catch (TaskCanceledException taskCanceledException)
        {
            Log.Warning("TaskCanceledException: {exception}", taskCanceledException);
        }
        catch (OperationCanceledException)
        {
            Log.Information("Cancellation requested. Service is shutting down.");
        }
        catch (Exception exception)
        {
            Log.Fatal("Unexpected behavior. Exiting listener! {exception}", exception);
            Environment.Exit(1);
        }
        finally
        {
            Log.Information(GarviNixResources.EventLogMsg_ServiceStopped, GarviNixResources.ServiceName);
            _lpdListener.Stop();
        }
    }

    private bool IsEndpointAllowed(string ipAddress)
    {
        // Empty IP address - No whitelisting!
        if (_serviceConfig.AllowedIpAddresses.Any() == false)
        {
            return true;
        }

        // Respect internal always allowed IPs too.
        return _serviceConfig.AlwaysAllowedEndpoints.Contains(ipAddress) || _serviceConfig.AllowedIpAddresses.Contains(ipAddress);
    }
}
