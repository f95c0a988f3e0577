/*
 * Wraps one Windows spooler print queue through a native printer handle. Either constructor opens
 * the handle, with read access or with a chosen access mask, and records the outcome in IsReady;
 * every later operation checks IsReady first, and the finalizer closes the handle.
 * SendBytesToPrinter submits one raw buffer as a single job under an impersonated identity. When
 * only the fallback identity could be used, it then rewrites the job's owner fields through
 * SetJobProperties. GetPrinterInfo2, GetJobsCount and GetJobs read queue data with a
 * grow-and-retry buffer loop, and ComposeQueueState turns the job list into the short or long text
 * report returned by GetJobsShortState and GetJobsLongState.
 */
using System.Text;
using Serilog;
using static VelvaVel.Printing.NativePrintingAPIs;
using static System.Runtime.InteropServices.Marshal;
using VelvaVel.Properties;
using VelvaVel.Impersonation;
using VelvaVel.Utils;
using System.Net.NetworkInformation;
using System.Linq;

namespace VelvaVel.Printing
{

    /// <summary>
    /// Defines the '_printerHandle' member variable of type nint used to store th reference to a printer object.
    /// Provides functionalities to access and send data to a print queue using native Windows API functions from winspool.drv.
    /// </summary>
    internal class NativeQueue
    {
        /// <summary>
        /// Retrieves the printer handle.
        /// You *must* free this resource after you're done using it with native API call 'ClosePrinter()'
        /// </summary>
        /// <value>
        /// The printer handle.
        /// </value>
        public nint PrinterHandle => _printerHandle;

        /// <summary>
        /// Gets the name of the queue.
        /// </summary>
        /// <value>
        /// The name of the queue.
        /// </value>
        public string QueueName { get; }

        /// <summary>
        /// Gets a value indicating whether opening the print queue for access succeeded.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is ready; otherwise, <c>false</c>.
        /// </value>
        public bool IsReady { get; }

        /// <summary>
        /// The _printer handle
        /// </summary>
        private readonly nint _printerHandle = IntPtr.Zero;

        /// <summary>
        /// Initializes an instance of the <see cref="NativeQueue"/> class with read access.<para/>
        /// The printer handle will be opened with access '<see cref="PrinterAccess.READ"/>'.<para/>
        /// If the printer handle fails to open it can still be used, but will not have any access.
        /// Accessing jobs of the queue later will fail then.
        /// </summary>
        /// <param name="queueName">Name of the queue.</param>
        public NativeQueue(string queueName)
        {
            // QueueName is assigned before the open attempt, so it is available for logging even
            // when opening fails.
            QueueName = queueName;
            // The name is Unicode-normalized with the default form before the call. The handle
            // comes back through the out parameter straight into the readonly field, which C#
            // permits only inside a constructor.
            if (!OpenPrinter(queueName.Normalize(), out _printerHandle))
            {
                Log.Error("Failed to open printer '{queueName}'. Error: 0x{win32Error:X}", queueName, GetLastWin32Error());
                // The instance stays usable when IsReady is false. Each method below then bails
                // out early with false, 0, null, an empty list or empty-queue text instead of
                // calling the spooler.
                IsReady = false;
                return;
            }

            IsReady = true;
        }

        /// <summary>
        /// Initializes an instance of the <see cref="NativeQueue"/> class with custom access.<para/>
        /// The printer handle will be opened with the specified DesiredAccess parameter.
        /// </summary>
        /// <param name="queueName">Name of the queue.</param>
        /// <param name="desiredAccess"></param>
        public NativeQueue(string queueName, PrinterAccess desiredAccess)
        {
            QueueName = queueName;

            // Zero data type and devmode pointers leave the printer's own defaults in place, so
            // only the access mask differs from the read-only constructor.
            PrinterDefaults pdef = new()
            {
                DesiredAccess = desiredAccess,
                pDataType = IntPtr.Zero,
                pDevMode = IntPtr.Zero,
            };
            if (!OpenPrinterWithDefaults(queueName.Normalize(), out _printerHandle, ref pdef))
            {
                // The access mask is cast to int so it can be logged in hex next to the Win32
                // error code.
                Log.Error("Failed to open queue '{queueName}' with desired access 0x{accessMask:X}. Error: 0x{win32Error:X}",
                    queueName, (int)desiredAccess, GetLastWin32Error());
                IsReady = false;
                return;
            }
            IsReady = true;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="NativeQueue"/> class.
        /// The printer handle is freed.
        /// </summary>
        ~NativeQueue()
        {
            // Skips the close when the handle field was never set to a non-zero value. Because the
            // finalizer closes the handle, a copy taken from PrinterHandle is only usable while
            // this object is alive.
            if (PrinterHandle != IntPtr.Zero)
            {
                _ = ClosePrinter(PrinterHandle);
            }
        }

        /// <summary>
        /// Sends the bytes to printer queue.
        /// </summary>
        /// <param name="printJobProperties">The print job properties (i.e.: JobOwner).</param>
        /// <param name="dataBytes">A pointer to the job to send to the queue. Has to be run with impersonation.</param>
        /// <param name="dataLength">Length of the file data to send in bytes.</param>
        /// <returns></returns>
        public bool SendBytesToPrinter(PrintJobProperties printJobProperties, IntPtr dataBytes, uint dataLength)
        {
            // Logs before any checks, so the attempt appears in the log even when the queue turns
            // out not to be ready.
            Log.Information("Sending file '{fileName}' to printer '{queueName}' ({bytesSend} bytes)...", printJobProperties.DataFileName, QueueName, dataLength);

            // The RAW data type tells the spooler to pass the bytes to the printer as they are,
            // without rendering them.
            DOCINFOW docInfo = new()
            {
                pDocName = printJobProperties.DocName,
                pOutputFile = string.Empty,
                pDataType = "RAW"
            };

            try
            {
                // Returns false before any impersonation or job creation when the handle did not
                // open.
                if (!IsReady)
                {
                    Log.Error("Print queue is not ready. Error: 0x{win32Error:X}", GetLastWin32Error());
                    return false;
                }
                if (!OperatingSystem.IsWindows())
                {
                    Log.Error("Printing is only implemented for Windows OS. It requires Windows Spooler.");
                    return false;
                }

                // First tries to impersonate the owner named in the job properties. If that
                // identity cannot be readied, it switches to the LocalService account and sets
                // usingFallback, so the owner can be written onto the job afterwards.
                IIdentity impersonation = new KerberosIdentity(printJobProperties.Owner);
                bool usingFallback = !impersonation.IsImpersonationReady();
                if (usingFallback)
                {
                    Log.Warning("User '{userName}' cannot be logged on. Using fallback.", printJobProperties.Owner);
                    impersonation = new LogonIdentity(LogonIdentity.BuiltinAccount.LocalService);
                }
                // Processing continues even when neither identity is ready. Only a warning is
                // logged, and the spooler calls that follow may fail.
                if (!impersonation.IsImpersonationReady())
                {
                    Log.Warning("Impersonation is not ready. Any further operations might fail.");
                }

                // Send data all together as one job/file:
                uint jobId = impersonation.RunAsUser(() =>
                {
                    // StartDocPrinter at level 1 returns the new job id, or zero on failure. It
                    // runs inside RunAsUser so the job is created under the impersonated identity.
                    return StartDocPrinter(_printerHandle, 1, docInfo);
                });
                // jobId is unsigned, so this test is true only for zero, which is
                // StartDocPrinter's failure value.
                if (jobId <= 0)
                {
                    Log.Error("Failed to start job {jobID} on printer '{queueName}'. Error: 0x{win32Error:X}", jobId, QueueName, GetLastWin32Error());
                    return false;
                }
                Log.Information("New job {jobID} started on printer '{queueName}'", jobId, QueueName);

                // Set job owner:
                if (usingFallback)
                {
                    // The owner is rewritten only under the fallback identity, and this call runs
                    // outside RunAsUser. Its result is discarded, so a failed owner update does
                    // not stop the data from being written.
                    _ = SetJobProperties(jobId, printJobProperties);
                }

                // Writing and ending the document share one impersonated call. EndDocPrinter runs
                // even after a failed or short write, so the started job is always ended. The
                // lambda returns true on failure, so funcResult true means error.
                bool funcResult = impersonation.RunAsUser(() =>
                {
                    // A short write also counts as failure; for example, dataLength 5000 with
                    // bytesWritten 4096 makes writeFailed true and the method return false.
                    bool writeFailed = !WritePrinter(_printerHandle, dataBytes, dataLength, out uint bytesWritten) || bytesWritten != dataLength;
                    bool endFailed = !EndDocPrinter(_printerHandle);
                    // The non-short-circuit | combines both flags; EndDocPrinter has already run
                    // on the previous line either way.
                    return writeFailed | endFailed;
                });
                if (funcResult)
                {
                    Log.Error("Failed to send {bytesToSend} bytes to printer '{queueName}'. Error: 0x{win32Error:X}",
                        dataLength, QueueName, GetLastWin32Error());
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from impersonation or the native calls end here. The file and queue
                // are logged, then the full exception text, and the method returns false.
                Log.Error("Error in transferring '{dataFileName}' data file to queue '{queueName}'.", printJobProperties.DataFileName, QueueName);
                Log.Error(ex.ToString());
                return false;
            }

            // Reached only when the job started and both the write and the end of the document
            // succeeded.
            Log.Information("Successfully send file '{dataFileName}' to printer '{queueName}' ({dataSize} bytes)", printJobProperties.DataFileName, QueueName, dataLength);
            return true;
        }
        /// <summary>
        /// Reads the job's level-2 record, replaces the user name with the owner followed by the
        /// client IP in parentheses, and sets the notify name to the bare owner. It also resets the
        /// document name and sets Position to 0, then writes the record back with SetJob at level
        /// 2. Returns false on invalid input or any native failure.
        /// </summary>
        private bool SetJobProperties(uint jobId, PrintJobProperties printJobProperties)
        {
            Log.Information("Trying to set owner '{ownerName}' for job {jobID}", printJobProperties.Owner, jobId);

            // jobId is unsigned, so the jobId test only rejects zero. An empty owner is rejected
            // as well, because it would write an empty user name onto the job.
            if (!IsReady ||
                jobId <= 0 ||
                string.IsNullOrEmpty(printJobProperties.Owner))
            {
                Log.Error("Can't set job owner. Invalid parameter.");
                return false;
            }

            // Figure out required buffer size:
            uint bytesRead = 1024;
            // The buffer starts at a 1024-byte guess. On ERROR_INSUFFICIENT_BUFFER, GetJob reports
            // the required size in bytesNeeded, and the loop frees the block, reallocates exactly
            // that size and retries. Any other error frees the block and returns false. A job
            // needing 1800 bytes fails once at 1024 bytes, then succeeds at 1800.
            uint bytesNeeded = bytesRead;
            nint pJob = AllocHGlobal((int)bytesRead);
            while (!GetJob(_printerHandle, jobId, 2, pJob, bytesRead, ref bytesNeeded))
            {
                if (GetLastWin32Error() != NativePrintingAPIs.ERROR_INSUFFICIENT_BUFFER)
                {
                    Log.Error("Failed to get job info 2. Error: 0x{win32Error:X}", GetLastWin32Error());
                    FreeHGlobal(pJob);
                    return false;
                }

                FreeHGlobal(pJob);
                bytesRead = bytesNeeded;
                pJob = AllocHGlobal((int)bytesRead);
            }

            // PtrToStructure builds a managed copy of the job record from the buffer. The string
            // fields are then replaced on that copy only.
            JOB_INFO_2W jobInfo = (JOB_INFO_2W)PtrToStructure(pJob, typeof(JOB_INFO_2W))!;
            jobInfo.pUserName = printJobProperties.Owner + " (" + printJobProperties.ClientIp + ")";
            jobInfo.pNotifyName = printJobProperties.Owner;
            // Setting Position to 0 asks SetJob to leave the job's place in the queue unchanged.
            jobInfo.Position = 0;
            jobInfo.pDocument = printJobProperties.DocName;

            // The original buffer is kept as pJobOld and released only after SetJob, so it stays
            // allocated for the whole call.
            nint pJobOld = pJob;
            // The new block is sized for the structure alone. fDeleteOld is false because the
            // freshly allocated block holds no earlier structure whose contents could be released.
            pJob = AllocHGlobal(SizeOf(jobInfo));
            StructureToPtr(jobInfo, pJob, false);
            // The command argument of zero requests no pause, resume or cancel action, only the
            // level-2 data update.
            if (!SetJob(_printerHandle, jobId, 2, pJob, 0))
            {
                Log.Error("Failed to set print job owner. Error: 0x{win32Error:X}", GetLastWin32Error());
                FreeHGlobal(pJob);
                FreeHGlobal(pJobOld);
                return false;
            }

            FreeHGlobal(pJob);
            FreeHGlobal(pJobOld);
            Log.Information("Owner of job {jobID} set to: {jobOwner}", jobId, printJobProperties.Owner);
            return true;
        }

        /// <summary>
        /// Maps each spooler job status flag to display text. ComposeQueueState tests every entry
        /// against a job's Status bit mask, so several texts can apply to one job, joined in the
        /// order of this table.
        /// </summary>
        private static readonly Dictionary<int, string> JobStatusDict = new()
        {
            { NativePrintingAPIs.JOB_STATUS_RETAINED, GarviNixResources.JOB_STATUS_RETAINED },      // e.g.: This job was retained by the printer due to print settings, error, or job progress rule
            { NativePrintingAPIs.JOB_STATUS_COMPLETE, GarviNixResources.JOB_STATUS_COMPLETE },
            { NativePrintingAPIs.JOB_STATUS_RESTART, GarviNixResources.JOB_STATUS_RESTART },       // e.g.: The user restarted the job
            { NativePrintingAPIs.JOB_STATUS_USER_INTERVENTION, GarviNixResources.JOB_STATUS_USER_INTERVENTION }, // e.g.: User intervention required
            { NativePrintingAPIs.JOB_STATUS_BLOCKED_DEVQ, GarviNixResources.JOB_STATUS_BLOCKED_DEVQ },  // e.g.: Print job is blocked
            { NativePrintingAPIs.JOB_STATUS_DELETED, GarviNixResources.JOB_STATUS_DELETED },
            { NativePrintingAPIs.JOB_STATUS_PRINTED, GarviNixResources.JOB_STATUS_PRINTED },
            { NativePrintingAPIs.JOB_STATUS_PAPEROUT, GarviNixResources.JOB_STATUS_PAPEROUT },
            { NativePrintingAPIs.JOB_STATUS_OFFLINE, GarviNixResources.JOB_STATUS_OFFLINE },
            { NativePrintingAPIs.JOB_STATUS_PRINTING, GarviNixResources.JOB_STATUS_PRINTING },
            { NativePrintingAPIs.JOB_STATUS_SPOOLING, GarviNixResources.JOB_STATUS_SPOOLING },
            { NativePrintingAPIs.JOB_STATUS_DELETING, GarviNixResources.JOB_STATUS_DELETING },
            { NativePrintingAPIs.JOB_STATUS_ERROR, GarviNixResources.JOB_STATUS_ERROR },
            { NativePrintingAPIs.JOB_STATUS_PAUSED, GarviNixResources.JOB_STATUS_PAUSED },
            { NativePrintingAPIs.JOB_STATUS_NONE, GarviNixResources.JOB_STATUS_NONE },
        };

        #region Printing libary stuff - 'managed' wrappers - service entry functions
        /// <summary>
        /// The count comes from the printer's level-2 cJobs field. When GetPrinterInfo2 returns
        /// null, GetValueOrDefault yields a zeroed struct, so the count is 0. A not-ready queue, a
        /// failure and an exception all return 0 as well, which callers cannot tell apart from an
        /// empty queue.
        /// </summary>
        private uint GetJobsCount()
        {
            try
            {
                if (!IsReady)
                {
                    Log.Error("Failed to get job count. Queue '{queueName}' is not accessible.", QueueName);
                    return 0;
                }

                uint jobCount = GetPrinterInfo2().GetValueOrDefault().cJobs;
                Log.Information("Job count of '{queueName}': {jobCount}", QueueName, jobCount);
                return jobCount;
            }
            catch (Exception ex)
            {
                Log.Error("Error in getting job count for queue '{queueName}'. Error: {errorMsg}.", QueueName, ex.Message);
            }

            return 0;
        }

        /// <summary>
        /// Returns the printer's level-2 information, or null when the queue is not ready,
        /// GetPrinter fails with anything other than an insufficient buffer, or an exception
        /// occurs.
        /// </summary>
        private PRINTER_INFO_2W? GetPrinterInfo2()
        {
            try
            {
                if (!IsReady)
                {
                    Log.Error("Failed to get printer info. Queue '{queueName}' is not accessible.", QueueName);
                    return null;
                }

                uint bytesRead = 1024;
                uint bytesNeeded = bytesRead;
                nint pPrinter = AllocHGlobal((int)bytesRead);

                // Uses the same grow-and-retry loop as SetJobProperties, starting at 1024 bytes;
                // here GetPrinter fills bytesNeeded through an out parameter.
                while (!GetPrinter(_printerHandle, 2, pPrinter, bytesRead, out bytesNeeded))
                {
                    if (GetLastWin32Error() != NativePrintingAPIs.ERROR_INSUFFICIENT_BUFFER)
                    {
                        Log.Error("Failed to get printer info 2. Error: 0x{win32Error:X}", GetLastWin32Error());
                        FreeHGlobal(pPrinter);
                        return null;
                    }

                    FreeHGlobal(pPrinter);
                    bytesRead = bytesNeeded;
                    pPrinter = AllocHGlobal((int)bytesRead);
                }

                // The managed struct is built before FreeHGlobal releases the buffer it was read
                // from.
                PRINTER_INFO_2W printerInfo = (PRINTER_INFO_2W)PtrToStructure(pPrinter, typeof(PRINTER_INFO_2W))!;
                FreeHGlobal(pPrinter);
                return printerInfo;
            }
            catch (Exception ex)
            {
                Log.Error("Error in getting printer info for queue '{queueName}'. Error: {errorMsg}", QueueName, ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Enumerates up to GetJobsCount jobs from index 0 at level 2 and returns them as managed
        /// structs. An empty list means an empty queue, an unreadable queue or an error.
        /// </summary>
        private List<JOB_INFO_2W> GetJobs()
        {
            List<JOB_INFO_2W> jobList = [];

            try
            {
                if (!IsReady)
                {
                    Log.Error("Failed to get print jobs. Queue '{queueName}' is not accessible.", QueueName);
                    return jobList;
                }

                uint printJobCount = GetJobsCount();
                // A count of zero also results from a failed count query, so that case is logged
                // as an empty queue too.
                if (printJobCount == 0)
                {
                    Log.Warning("The Queue '{queueName}' is empty!", QueueName);
                    return jobList;
                }

                // Make a guess about required buffer size and use it if already big enough...
                uint bytesRead = 10 * 1024;
                uint bytesNeeded = bytesRead;
                uint returnedImOut;
                nint pJobs = AllocHGlobal((int)bytesRead);

                while (!EnumJobs(_printerHandle, 0, printJobCount, 2, pJobs, bytesRead, out bytesNeeded, out returnedImOut))
                {
                    if (GetLastWin32Error() != NativePrintingAPIs.ERROR_INSUFFICIENT_BUFFER)
                    {
                        Log.Error("Failed to get enumerate jobs. Error: 0x{win32Error:X}", GetLastWin32Error());
                        FreeHGlobal(pJobs);
                        return jobList;
                    }

                    FreeHGlobal(pJobs);
                    // Each retry allocates the reported size plus 4096 spare bytes.
                    bytesRead = bytesNeeded + 4096;
                    pJobs = AllocHGlobal((int)bytesRead);
                }

                // EnumJobs places the fixed-size records back to back at the start of the buffer.
                // The walk therefore advances by SizeOf(JOB_INFO_2W) for each of the returnedImOut
                // records that were actually returned.
                int oneJobSize = SizeOf(typeof(JOB_INFO_2W));
                nint pok = pJobs;
                for (int i = 0; i < returnedImOut; i++)
                {
                    jobList.Add((JOB_INFO_2W)PtrToStructure(pok, typeof(JOB_INFO_2W))!);
                    pok += oneJobSize;
                }

                // Freed only after every record has been marshalled into the list.
                FreeHGlobal(pJobs);
                return jobList;
            }
            catch (Exception ex)
            {
                Log.Error("Error in sending Queue '{queueName}' long status. Error: {errorMsg}.", QueueName, ex.Message);
            }

            return jobList;
        }
        #endregion

        #region Printer & job information functions
        /// <summary>
        /// Checks if the queue is available (via native access).
        /// </summary>
        /// <param name="queueName">The name of the queue.</param>
        /// <returns></returns>
        public static bool IsQueueAvailable(string queueName)
        {
            // Opens a read-only handle just to test it. The temporary instance's handle is closed
            // only when its finalizer runs.
            NativeQueue queue = new(queueName);
            return queue.IsReady;
        }

        /// <summary>
        /// Gets a print-job short state as formatted text.
        /// </summary>
        /// <param name="jobIdsAndUsersFilter">Optional user and job id filter.</param>
        /// <returns>
        /// The status as a string.
        /// </returns>
        public string GetJobsShortState(List<string> jobIdsAndUsersFilter)
        {
            // An empty list, whether from an empty queue or a failed read, produces the header
            // followed by the empty-queue line.
            List<JOB_INFO_2W> listOfJobs = GetJobs();
            if (listOfJobs.Count > 0)
            {
                return ComposeQueueState(QueueName, listOfJobs, jobIdsAndUsersFilter);
            }

            string state = ComposeQStateHeader(QueueName);
            state += string.Format(GarviNixResources.CMD_QState_EmptyName, QueueName);
            return state;
        }

        /// <summary>
        /// Gets a print-job long state as formatted text.
        /// </summary>
        /// <param name="jobIdsAndUsersFilter">Optional user and job id filter.</param>
        /// <returns>
        /// The status as a string.
        /// </returns>
        public string GetJobsLongState(List<string> jobIdsAndUsersFilter)
        {
            // Same as the short state, except shortList is false, which adds the extended fields
            // for each job.
            List<JOB_INFO_2W> listOfJobs = GetJobs();
            if (listOfJobs.Count > 0)
            {
                return ComposeQueueState(QueueName, listOfJobs, jobIdsAndUsersFilter, false);
            }

            string state = ComposeQStateHeader(QueueName);
            state += string.Format(GarviNixResources.CMD_QState_EmptyName, QueueName);
            return state;
        }

        /// <summary>
        /// Composes the q state header.
        /// </summary>
        /// <param name="queueName">Name of the queue.</param>
        /// <returns></returns>
        private static string ComposeQStateHeader(string queueName)
        {
            StringBuilder sb = new();

            // Uses the first local Ethernet address, or the first loopback address when there is
            // none. The queue path shown is that address, a slash, and the queue name.
            string nativeServerIp = TcpIpUtils.GetAllLocalIpAddresses(NetworkInterfaceType.Ethernet)
                                              .FirstOrDefault(TcpIpUtils.GetLoopbackAddresses()[0]);

            sb.AppendLine();
            sb.AppendFormat(GarviNixResources.CMD_QState_ServiceHeader, GarviNixResources.ServiceName);
            sb.AppendLine();
            sb.AppendFormat(GarviNixResources.CMD_QState_LpdPrinterPath, nativeServerIp + "/" + queueName);
            sb.AppendLine();

            return sb.ToString();
        }

        private static string ComposeQueueState(string sPrinterName, IReadOnlyCollection<JOB_INFO_2W> jobInfoList, IReadOnlyCollection<string> jobIdsAndUsersFilter, bool shortList = true)
        {
            // jobCount counts only the jobs that pass the filter.
            int jobCount = 0;
            StringBuilder stateText = new();
            stateText.Append(ComposeQStateHeader(sPrinterName));

            // Filter out job id or user name if requested
            foreach (var job in jobInfoList.Where(job => !jobIdsAndUsersFilter.Any() ||
                                                  jobIdsAndUsersFilter.FirstOrDefault(j => j.Contains(job.JobId.ToString())) != null ||
                                                  jobIdsAndUsersFilter.FirstOrDefault(j => j.Contains(job.pUserName!)) != null))
            {
                // A job passes when the filter is empty, or when some entry contains the job id as
                // text or contains the job's user name. Because this is substring matching, an
                // entry "123" also matches job 12. The header pairs the running filtered count
                // with the unfiltered total, so two of five jobs passing print "1, 5" and "2, 5".
                jobCount++;
                _ = stateText.AppendLine().AppendLine(string.Format(GarviNixResources.CMD_QState_Header, jobCount, jobInfoList.Count));

                // The spooler's own status text is preferred. Only when it is empty are the Status
                // bits decoded into comma-separated texts from JobStatusDict, for example the
                // paused and printing texts joined in table order.
                string completeStatus = job.pStatus!;
                if (string.IsNullOrEmpty(completeStatus))
                {
                    foreach (var item in JobStatusDict.Where(item => ((int)job.Status & item.Key) == item.Key))
                    {
                        if (!string.IsNullOrEmpty(completeStatus))
                        {
                            completeStatus += ", ";
                        }
                        completeStatus += item.Value;
                    }
                }

                // Labels are padded to 20 characters so the values line up in a column.
                _ = stateText.AppendLine(GarviNixResources.CMD_QState_Owner.PadRight(20) + job.pUserName);
                // When neither the status text nor any status bit produced text, the NONE text is
                // shown.
                if (string.IsNullOrEmpty(completeStatus))
                {
                    _ = stateText.AppendLine(GarviNixResources.CMD_QState_Status.PadRight(20) + GarviNixResources.JOB_STATUS_NONE);
                }
                else
                {
                    _ = stateText.AppendLine(GarviNixResources.CMD_QState_Status.PadRight(20) + completeStatus);
                }

                _ = stateText.AppendLine(GarviNixResources.CMD_QState_JobName.PadRight(20) + job.pDocument);
                _ = stateText.AppendLine(GarviNixResources.CMD_QState_JobId.PadRight(20) + job.JobId);
                _ = stateText.AppendLine(GarviNixResources.CMD_QState_Size.PadRight(20) + job.Size);
                _ = stateText.AppendLine(GarviNixResources.CMD_QState_Pages.PadRight(20) + job.TotalPages);
                _ = stateText.AppendLine(GarviNixResources.CMD_QState_Priority.PadRight(20) + job.Priority);

                // Long listing requested:
                if (!shortList)
                {
                    // Builds a UTC DateTime from the SubmittedUtc fields. It is printed later with
                    // the default DateTime formatting of the current culture.
                    DateTime subdate = new(job.SubmittedUtc.wYear, job.SubmittedUtc.wMonth, job.SubmittedUtc.wDay, job.SubmittedUtc.wHour, job.SubmittedUtc.wMinute, job.SubmittedUtc.wSecond, job.SubmittedUtc.wMilliseconds, DateTimeKind.Utc);

                    _ = stateText.AppendLine(GarviNixResources.CMD_QState_PrinterName.PadRight(20) + job.pPrinterName);
                    _ = stateText.AppendLine(GarviNixResources.CMD_QState_MachineName.PadRight(20) + job.pMachineName);
                    _ = stateText.AppendLine(GarviNixResources.CMD_QState_NotifyName.PadRight(20) + job.pNotifyName);
                    _ = stateText.AppendLine(GarviNixResources.CMD_QState_DataType.PadRight(20) + job.pDatatype);
                    _ = stateText.AppendLine(GarviNixResources.CMD_QState_PrintProcessor.PadRight(20) + job.pPrintProcessor);
                    _ = stateText.AppendLine(GarviNixResources.CMD_QState_Parameters.PadRight(20) + job.pParameters);
                    _ = stateText.AppendLine(GarviNixResources.CMD_QState_DriverName.PadRight(20) + job.pDriverName);
                    _ = stateText.AppendLine(GarviNixResources.CMD_QState_Position.PadRight(20) + job.Position);
                    // StartTime and UntilTime are printed as their raw numeric values, without
                    // conversion to a time.
                    _ = stateText.AppendLine(GarviNixResources.CMD_QState_StartTime.PadRight(20) + job.StartTime);
                    _ = stateText.AppendLine(GarviNixResources.CMD_QState_UntilTime.PadRight(20) + job.UntilTime);
                    _ = stateText.AppendLine(GarviNixResources.CMD_QState_SubmitDateTime.PadRight(20) + subdate);
                    _ = stateText.AppendLine(GarviNixResources.CMD_QState_Time.PadRight(20) + job.Time);
                    _ = stateText.AppendLine(GarviNixResources.CMD_QState_PrintedPages.PadRight(20) + job.PagesPrinted);
                }
            }

            // The result is the header plus one block per job that passed the filter.
            return stateText.ToString();
        }
        #endregion

    }
}
