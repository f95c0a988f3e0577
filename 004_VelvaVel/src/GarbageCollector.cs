/*
 * Runs a background loop that removes empty directories beneath the print-file root, then sleeps
 * for the configured number of minutes. Each sweep runs inside a shared lock object that LockGc
 * hands out, so other code holding that lock and a sweep never run at the same time. StartGc runs
 * the loop on a thread-pool task. A non-positive interval disables the loop, and cancellation or
 * any exception ends it after logging.
 */
using VelvaVel.Configuration;

using IConfiguration = VelvaVel.Configuration.IConfiguration;

namespace VelvaVel;

using Serilog;

using System;
using System.IO;
using System.Threading.Tasks;
using System.Threading;

internal class GarbageCollector
{
    private static readonly Object _garbageCollectionLock = new object();

    public static async Task StartGc(IConfiguration serviceConfig,
                                     CancellationToken cancellationToken)
    {
        await Task.Run(() =>
       {
           GarbageCollectionTask(serviceConfig,
                                 cancellationToken);
       }, cancellationToken);
    }

    public static Object LockGc()
    {
        return _garbageCollectionLock;
    }

    private static void GarbageCollectionTask(IConfiguration serviceConfig,
                                              CancellationToken cancellationToken)
    {
        try
        {
            // Get GC sleep interval.
            var gcInterval = serviceConfig.GcInterval;
            // The interval is read once before the loop, so every pass uses this value. Zero or
            // negative turns the sweep off for the whole run.
            if (gcInterval <= 0)
            {
                Log.Warning("GC disabled by interval value.");
                return;
            }

            while (cancellationToken.IsCancellationRequested == false)
            {
                // Do GC.
                Log.Debug("GC is waiting for clearance.");
                lock (_garbageCollectionLock)
                {
                    var printFileRootDir = serviceConfig.PrintFilePath;
                    if (Directory.Exists(printFileRootDir))
                    {
                        Log.Information("Performing GC...");
                        CleanupJobDirectories(printFileRootDir);
                        Log.Information("GC done.");
                    }
                }
                // Give the service some rest.
                Log.Debug("Next GC in {gcInterval} minutes", gcInterval);
                // Wait with the token throws OperationCanceledException on shutdown, so the loop
                // ends through the first catch instead of sleeping out the interval.
                Task.Delay(TimeSpan.FromMinutes(gcInterval),
                           cancellationToken).Wait(cancellationToken);
            }
        }
        catch (OperationCanceledException)
        {
            Log.Information("Garbage collection was cancelled.");
        }
        catch (Exception exception)
        {
            Log.Error("Error in garbage collection: {exception}", exception);
        }
    }

    /// <summary>
    /// Only subdirectories of the root are candidates; the root itself and files directly in it are
    /// never touched.
    /// </summary>
    private static void CleanupJobDirectories(string rootDirectory)
    {
        var directories = Directory.GetDirectories(rootDirectory);
        foreach (var directory in directories)
        {
            DeleteEmptyDirectory(directory);
        }
    }

    /// <summary>
    /// Works depth-first, so a directory whose children were all emptied and deleted can itself be
    /// deleted in the same pass. Example: root/a/b with no files deletes b, then a.
    /// </summary>
    private static void DeleteEmptyDirectory(string directory)
    {
        // Recursively check subdirectories.
        var subDirectories = Directory.GetDirectories(directory);
        foreach (var subDirectory in subDirectories)
        {
            DeleteEmptyDirectory(subDirectory);
        }

        // A failure on one directory is logged and skipped, so the rest of the tree is still
        // processed.
        try
        {
            // If the directory is empty, delete it.
            if (Directory.GetFiles(directory).Length == 0 && Directory.GetDirectories(directory).Length == 0)
            {
                Log.Information("Directory '{emptyDirectory}' is empty and will be deleted.", directory);
                Directory.Delete(directory);
            }
        }
        catch (Exception exception)
        {
            Log.Error("Failed to clean up directory '{directory}'. Exception: {exception}", directory, exception);
        }
    }
}
