namespace VelvaVel.Printing;

using Serilog;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using VelvaVel.Configuration;

public class FileBasedPrintJobQueue : IPrintJobQueue
{
    private const int MAX_BUFFER_SIZE = 65536;

    private readonly string _clientIp;

    private readonly string _queueFolderName;

    /** Lock object. */
    private readonly object _queueLock = new();

    /** Current job counter used to create unique file names. */
    private static uint _jobCounter;

    /** The active Print job sub-command. */
    private string _subCmdPrintJob;

    /** The active queue-name sub-command. */
    private string _subCmdQueue;

    private readonly IConfiguration _serviceConfig;

    /// <summary>
    /// Constructs a file based job queue handler.
    /// </summary>
    /// <param name="queueFolderName">path to the queue folder.</param>
    /// <param name="clientIp">client ip, will create a substructure related to ip.</param>
    public FileBasedPrintJobQueue(string queueFolderName, string clientIp, IConfiguration serverConfig)
    {
        Log.Information("Creating new file print job queue '{queueFolderName}'.", queueFolderName);

        _clientIp = clientIp;
        // Each client IP gets its own subtree, so job folders and names from different clients
        // never collide; the trailing separator is part of the stored path.
        _queueFolderName = Path.Combine(queueFolderName, clientIp) + Path.DirectorySeparatorChar;
        _subCmdPrintJob = string.Empty;
        _subCmdQueue = string.Empty;
        _serviceConfig = serverConfig;

        // Only the shared root is created here; the per-client and per-queue folders are created
        // lazily by QueueExists.
        Directory.CreateDirectory(queueFolderName);
    }

    /// <summary>
    /// Print the waiting jobs.
    /// </summary>
    /// <param name="queue">The queue to print.</param>
    public void PrintAnyWaitingJobs(string queue)
    {
        Log.Information("Printing jobs waiting in queue '{queueName}'.", queue);

        if (QueueExists(queue))
        {
            var queueDir = new DirectoryInfo(Path.Combine(_queueFolderName, queue));

            // Every job folder in this client's queue is sent again, including ones kept because
            // AutoDeleteJobs is off, so they can print twice.
            foreach (var printJobFolder in queueDir.EnumerateDirectories())
            {
                TransferToPrinter(queue, printJobFolder);
            }
        }
        else
        {
            Log.Error("Failed to print waiting jobs. Queue '{queueName}' does not exist!", queue);
        }
    }

    /// <summary>
    /// Prepares receiving a new printer job for the given queue.
    /// </summary>
    /// <param name="queue">The queue we are working with.</param>
    /// <returns>true in case the queue exists and the job was prepared.</returns>
    public bool ReceiveAPrinterJob(string queue)
    {
        Log.Information("Receiving print job for queue '{queueName}'...", queue);

        // prepare for receiving job
        if (!QueueExists(queue))
        {
            Log.Error("Failed to receive print job. Queue '{queueName}' does not exist!", queue);
            return false;
        }
        // The queue is stored before the job name, and both stay set until the next job; the later
        // receive, abort and finish calls all rely on them.
        _subCmdQueue = queue;
        lock (_queueLock)
        {
            // Use a time stamp and counter to build a print job unique name.
            _subCmdPrintJob = $"{DateTime.UtcNow:yyyyMMddTHHmmssZ}-{_jobCounter}";
            _jobCounter++;
        }
        Log.Information("Received print job for queue '{queueName}'.", queue);
        return true;
    }

    /// <summary>
    /// Sends the short printer queue state to the client.
    /// </summary>
    /// <param name="queue">The queue whose state should be sent.</param>
    /// <param name="jobIdsAndUsersFilter">the list of accepted job users and ids.</param>
    /// <returns>the short queue description</returns>
    public string SendQueueStateShort(string queue, string[] jobIdsAndUsersFilter)
    {
        Log.Information("Sending short status for '{queueName}'...", queue);

        NativeQueue currentQueue = new(queue);

        if (currentQueue.IsReady)
        {
            return currentQueue.GetJobsShortState(jobIdsAndUsersFilter.ToList());
        }
        Log.Warning("Failed to send short status for '{queueName}'. Queue does not exist!", queue);

        // The resource string is a format string whose first placeholder takes the queue name.
        return string.Format(VelvaVel.Properties.GarviNixResources.CMD_QState_NotExist, queue);
    }

    /// <summary>
    /// Sends the long printer queue state to the client.
    /// </summary>
    /// <param name="queue">The queue whose state should be sent.</param>
    /// <param name="jobIdsAndUsersFilter">the list of accepted job users and ids.</param>
    /// <returns>the queue description</returns>
    public string SendQueueStateLong(string queue, string[] jobIdsAndUsersFilter)
    {
        Log.Information("Sending long status for '{queueName}'...", queue);

        NativeQueue currentQueue = new(queue);

        if (currentQueue.IsReady)
        {
            return currentQueue.GetJobsLongState(jobIdsAndUsersFilter.ToList());
        }
        Log.Warning("Failed to send short status for '{queueName}'. Queue does not exist!", queue);

        return string.Format(VelvaVel.Properties.GarviNixResources.CMD_QState_NotExist, queue);
    }

    /// <summary>
    /// Removes the given job(s) from the queue.
    /// </summary>
    /// <param name="queue">The queue.</param>
    /// <param name="agent">The print agent removing the job. Not used here.</param>
    /// <param name="list">The list of jobs to remove.</param>
    public void RemoveJobs(string queue, string agent, string[] list)
    {
        Log.Information("Removing print jobs for '{queueName}'...", queue);
        if (QueueExists(queue))
        {
            var queueDir = new DirectoryInfo(Path.Combine(_queueFolderName, queue));

            foreach (var printJobFolder in queueDir.EnumerateDirectories())
            {
                // Names are compared exactly and case-sensitively, so entries must match the
                // generated job folder names and not protocol job numbers. A null list removes
                // nothing.
                if (printJobFolder.Exists && list is not null)
                {
                    foreach (string str in list)
                    {
                        if (printJobFolder.Name == str)
                        {
                            RemovePrintJobFolder(printJobFolder);
                        }
                    }
                }
            }
        }
        else
        {
            Log.Error("Failed to remove print jobs for '{queueName}'. Queue does not exist!", queue);
        }
    }

    /// <summary>
    /// Aborts the currently received printer job.
    /// </summary>
    public void AbortJob()
    {
        Log.Information("Cancelling print job for '{queueName}'...", _subCmdQueue);
        if (QueueExists(_subCmdQueue))
        {
            // This removes only the job named by the most recent ReceiveAPrinterJob; if no job was
            // started, both names are empty and the queue check fails.
            var printJobFolder = new DirectoryInfo(Path.Combine(_queueFolderName, _subCmdQueue, _subCmdPrintJob));

            if (printJobFolder.Exists)
            {
                RemovePrintJobFolder(printJobFolder);
            }
        }
        else
        {
            Log.Error("Failed to cancel print job for '{queueName}'. Queue does not exist!", _subCmdQueue);
        }
    }

    /// <summary>
    /// Reads a control file from the stream and stores it to disk.
    /// </summary>
    /// <param name="fileSize">size of the control file (in bytes).</param>
    /// <param name="fileName">name of the control file - should start with "cfA".</param>
    /// <param name="clientInStream">The client connection stream.</param>
    /// <returns>true for success.</returns>
    public bool ReceiveControlFile(int fileSize, string fileName, Stream clientInStream)
    {
        Log.Information("Receiving control-file for '{queueName}'...", _subCmdQueue);

        if (!fileName.StartsWith("cfA"))
        {
            Log.Error("Failed to receive control-file for '{queueName}'. Missing 'cfA' identifier!", _subCmdQueue);
            return false;
        }

        if (QueueExists(_subCmdQueue))
        {
            try
            {
                ReceiveFile(_subCmdQueue, _subCmdPrintJob, fileSize, fileName, clientInStream);
                return true;
            }
            catch (IOException)
            {
                // Logged by ReceiveFile; the client gets a failure ack.
                return false;
            }
        }
        else
        {
            Log.Error("Failed to receive control-file for '{queueName}'. Queue does not exist!", _subCmdQueue);
            return false;
        }
    }

    /// <summary>
    /// Reads a data file from the stream and stores it to disk.
    /// </summary>
    /// <param name="fileSize">size of the data file (in byte).</param>
    /// <param name="fileName">name of the data file - should start with "dfA".</param>
    /// <param name="clientInStream">The client connection stream.</param>
    /// <returns>true for success.</returns>
    public bool ReceiveDataFile(int fileSize, string fileName, Stream clientInStream)
    {
        Log.Information("Receiving data-file for '{queueName}'...", _subCmdQueue);

        if (!fileName.StartsWith("dfA"))
        {
            Log.Error("Failed to receive data-file for '{queueName}'. Missing 'dfA' identifier!", _subCmdQueue);
            return false;
        }

        if (QueueExists(_subCmdQueue))
        {
            try
            {
                ReceiveFile(_subCmdQueue, _subCmdPrintJob, fileSize, fileName, clientInStream);
                return true;
            }
            catch (IOException)
            {
                // Logged by ReceiveFile; the client gets a failure ack.
                return false;
            }
        }
        else
        {
            Log.Error("Failed to receive data-file for '{queueName}'. Queue does not exist!", _subCmdQueue);
            return false;
        }
    }

    /// <summary>
    /// Stores a file from the stream to the Printer Job Folder.
    /// </summary>
    /// <param name="queueName">queue name.</param>
    /// <param name="printJob">job name.</param>
    /// <param name="expectedFileSize">(expected) size of the file (in bytes).</param>
    /// <param name="fileName">name of the file.</param>
    /// <param name="clientInStream">The client connection stream.</param>
    /// <returns>FileInfo file control object.</returns>
    /// <exception cref="IOException">In case the read was only partial.</exception>
    private FileInfo ReceiveFile(string queueName, string printJob, int expectedFileSize, string fileName, Stream clientInStream)
    {
        Log.Debug("Receiving file for '{queueName}': job = {jobName}, size = {jobSize}, file name = {fileName}", queueName, printJob, expectedFileSize, fileName);

        // We only allow the print job file names
        CheckFileName(fileName);

        // Query the print job folder for going to create the file into
        var printJobSpoolFolder = CreatePrintJobFolder(printJob, Path.Combine(_queueFolderName, queueName));

        var printJobFile = new FileInfo(Path.Combine(printJobSpoolFolder.FullName, fileName));
        // This rejects duplicate file names within a job, so a retransmitted file fails rather
        // than overwriting the earlier one.
        if (printJobFile.Exists)
        {
            Log.Error("Failed to receive file because '{fileName}' already exists!", fileName);
            // The file's bytes and its NUL are read and dropped, so that the next sub-command is
            // read from where it starts.
            var discarded = new byte[Math.Max(expectedFileSize, 0) + 1];
            for (int read = 0, count; read < discarded.Length && (count = clientInStream.Read(discarded, read, discarded.Length - read)) > 0; read += count)
            {
            }
            throw new IOException("File already exists in print job folder, name: " + fileName);
        }

        // Create the file stream to which we are going to store the job data
        var fileStream = new FileStream(printJobFile.FullName, FileMode.OpenOrCreate, FileAccess.ReadWrite);

        try
        {
            // Store the print job portion we are reading from the socket stream
            int bytesReceived = 0;
            // The loop is skipped when the size is zero or negative, so only the trailing zero
            // byte is read; a negative size then fails the length check below.
            while (expectedFileSize > 0 && bytesReceived < expectedFileSize)
            {
                int bytesToReceive = expectedFileSize - bytesReceived;
                // Each read asks for at most 64 KiB. Example: for 150000 bytes the requests are
                // 65536, 65536, then 18928, and fewer may arrive per call.
                bytesToReceive = Math.Min(bytesToReceive, MAX_BUFFER_SIZE);

                // Read the buffer from the input stream
                var localBuffer = new byte[bytesToReceive];
                int bytesReadFromStream = clientInStream.Read(localBuffer, 0, bytesToReceive);
                if (bytesReadFromStream <= 0)
                {
                    // Client ended the socket connection
                    break;
                }

                // Write the received bytes
                fileStream.Write(localBuffer, 0, bytesReadFromStream);
                fileStream.Flush();
                Thread.Sleep(1);
                bytesReceived += bytesReadFromStream;
            }

            // The file always is to be ended with one NULL byte as protocol spec definition
            int nullByteReceived = clientInStream.ReadByte();
            // The terminating byte is read even after the client closed early; ReadByte returns -1
            // at end of stream, so a short read and a missing terminator both end here. The
            // partial file is left on disk.
            if (nullByteReceived != 0 || bytesReceived != expectedFileSize)
            {
                Log.Error("Failed to receive file. Expected {expectedFileSize} bytes for file but received {bytesReceived}!", expectedFileSize, bytesReceived);
                throw new IOException($"Expected {expectedFileSize} bytes for file but received {bytesReceived} bytes.");
            }
        }
        finally
        {
            fileStream.Close();
        }

        Log.Information("Successfully stored file '{jobName}' for '{queueName}' to '{fileName}'.", printJob, queueName, fileName);

        // Return the processed file object
        return printJobFile;
    }

    /// <summary>
    /// Creates the actual print job folder.
    /// </summary>
    /// <param name="printJob">the name which will be used for the folder.</param>
    /// <param name="queueFolder">full folder path for the queue.</param>
    /// <returns>DirectoryInfo of the existing or created folder.</returns>
    /// <exception cref="IOException">In case the folder could not be created.</exception>
    private static DirectoryInfo CreatePrintJobFolder(string printJob, string queueFolder)
    {
        Log.Information("Creating print job folder '{jobName}' in {queueFolder}...", printJob, queueFolder);

        var printJobFolder = new DirectoryInfo(Path.Combine(queueFolder, printJob));

        if (printJobFolder.Exists)
        {
            return printJobFolder;
        }

        printJobFolder.Create();

        if (printJobFolder.Exists)
        {
            return printJobFolder;
        }

        Log.Error("Failed to create print job folder '{jobName}' in {queueFolder}!", printJob, printJobFolder);

        throw new IOException("Print job folder could not be created, printJob: " + printJob);
    }

    /// <summary>
    /// Determines whether the Printing Queue exists.
    /// </summary>
    /// <param name="queueName">The queue name.</param>
    /// <returns>true in case the queue exists and is usable.</returns>
    private bool QueueExists(string queueName)
    {
        // Server Security
        if (!_serviceConfig.TargetQueues.Contains(queueName) && _serviceConfig.TargetQueues.Any())
        {
            Log.Warning("Target Queue '{queueName}' was not in the Queues Whitelist (TargetQueues). Checking internal Watch-Dog Queue list ...", queueName);
            var HiddenWdQueues = _serviceConfig.HiddenWdQueues.Split(",").Select(w => w.Trim()).ToList();
            if (!HiddenWdQueues.Contains(queueName) && HiddenWdQueues.Any())
            {
                Log.Warning("Target Queue '{queueName}' was not also in the list of hidden Watch-Dog Queues (DalroTo Spooler Watchdog).", queueName);
                return false;
            }
        }

        // The native check runs before the empty-name test, so an empty name is first judged by
        // NativeQueue and reaches the null/empty branch only if that check passes.
        if (!NativeQueue.IsQueueAvailable(queueName))
        {
            Log.Error("Queue name is not locally available.");
            return false;
        }

        // Validate queue name is provided
        if (string.IsNullOrEmpty(queueName))
        {
            Log.Error("Invalid queue name.");
            return false;
        }

        // Query the queue folder
        var queueFolder = Path.Combine(_queueFolderName, queueName);

        // Create queue folder as automatically shall be created
        if (!Directory.Exists(queueFolder))
        {
            Directory.CreateDirectory(queueFolder);
        }

        return Directory.Exists(queueFolder);
    }

    /// <summary>
    /// Tests whether the file name is allowed inside the print job folder.
    /// </summary>
    /// <param name="fileName">The name to be checked.</param>
    /// <exception cref="IOException">In case the file name is not allowed.</exception>
    private static void CheckFileName(string fileName)
    {
        // Only "..", "?" and ":" are refused; separators are not checked here, and the name is
        // then combined under the job folder.
        if (!fileName.Contains("..") && !fileName.Contains('?') && !fileName.Contains(':'))
        {
            return;
        }

        Log.Error("Invalid file name '{fileName}'!", fileName);
        throw new IOException("Invalid file name: " + fileName);
    }

    /// <summary>
    /// Removes the selected print job folder.
    /// </summary>
    /// <param name="printJobFolder">The print job folder as directory.</param>
    private static void RemovePrintJobFolder(DirectoryInfo printJobFolder)
    {
        Log.Information("Removing print job folder '{folderName}'...", printJobFolder.Name);

        // Files are deleted first because DirectoryInfo.Delete() without recursion fails on a
        // non-empty folder; nested folders are not handled.
        foreach (var f in printJobFolder.EnumerateFiles())
        {
            f.Delete();
        }
        printJobFolder.Delete();
    }

    /// <summary>
    /// Reads the print job into memory and: call native sends whole print job data to printer queue.
    /// </summary>
    /// <param name="queueName">queue name, not path but name.</param>
    /// <param name="printJobFolder">The print job folder as directory.</param>
    private bool TransferToPrinter(string queueName, DirectoryInfo printJobFolder)
    {
        Log.Information("Transferring print data from folder '{folderName}' to queue '{queueName}'...", printJobFolder.Name, queueName);

        // Print job contains ether one control file per data file or one per multiple data files
        var controlFiles = printJobFolder.GetFiles("cfA*.*");
        var dataFiles = printJobFolder.GetFiles("dfA*.*");

        // Basic validation, at least one control file and one data file are required
        if (!controlFiles.Any() || !dataFiles.Any())
        {
            Log.Error("Invalid number of job files. Control files {controlFileCount}, data files {dataFileCount}", controlFiles.Length, dataFiles.Length);
            return false;
        }

        // Take out print job's name, user name and type
        var printJobProperties = new PrintJobProperties(_clientIp);
        printJobProperties.FromJobFiles(controlFiles.First(), dataFiles.First());

        if (!printJobProperties.IsValid())
        {
            Log.Error("Invalid job properties extracted from control file.");
            return false;
        }

        // The whole data file is held in memory and then copied once more into unmanaged memory,
        // so peak use is about twice the file size.
        byte[] jobFileData = File.ReadAllBytes(printJobProperties.DataFileFullName);

        IntPtr ptrJobFileData = IntPtr.Zero;
        try
        {
            // Copy the data to unmanaged memory
            ptrJobFileData = Marshal.AllocCoTaskMem(jobFileData.Length);
            Marshal.Copy(jobFileData, 0, ptrJobFileData, jobFileData.Length);

            NativeQueue currentQueue = new(queueName);

            // Push the bytes towards the desired printer
            if (!currentQueue.IsReady || !currentQueue.SendBytesToPrinter(printJobProperties, ptrJobFileData, (uint)jobFileData.Length))
            {
                Log.Error("Failed to transfer data file to '{queueName}'.", queueName);
                return false;
            }

            // Remove the working folder for the job after it has been printed if auto-delete is requested
            if (_serviceConfig.AutoDeleteJobs)
            {
                RemovePrintJobFolder(printJobFolder);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex.Message);
            return false;
        }
        finally
        {
            // Release the memory
            Marshal.FreeCoTaskMem(ptrJobFileData);
        }

        // Processed
        return true;
    }

    /// <summary>
    /// Called when all printer job files has been received by the client.
    /// </summary>
    public void FinishedReceivingAPrintJob()
    {
        Log.Information("Finished receiving print job for '{queueName}'...", _subCmdQueue);

        if (QueueExists(_subCmdQueue))
        {
            var printJobFolder = new DirectoryInfo(Path.Combine(_queueFolderName, _subCmdQueue, _subCmdPrintJob));
            if (printJobFolder.Exists)
            {
                TransferToPrinter(_subCmdQueue, printJobFolder);
            }
        }
        else
        {
            Log.Error("Failed to finish receiving print job for '{queueName}'. Queue does not exist!", _subCmdQueue);
        }
    }
}
