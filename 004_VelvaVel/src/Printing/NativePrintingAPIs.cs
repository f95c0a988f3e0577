using System;
using System.Runtime.InteropServices;

namespace VelvaVel.Printing
{
    internal class NativePrintingAPIs
    {
        /// <summary>
        /// This structure contains information about a spool job, 
        /// including the print-job identifier (job ID), the name of the printer to which the
        /// job is sent, the name of the job owner, the name of the document being printed, the number 
        /// of pages to be printed, and the current status of the job.
        /// </summary> 
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct JOB_INFO_2W
        {
            /// <summary>
            /// Value that identifies the job. This value is unique on the printer for which the job is queued. 
            /// </summary>
            public uint JobId;

            /// <summary>
            /// Name of the printer for which the job is queued. 
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pPrinterName;

            /// <summary>
            /// Name of the computer that generated the print job. 
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pMachineName;

            /// <summary>
            /// Name of the user who owns the print job.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pUserName;

            /// <summary>
            /// Name of the document being printed by the job. 
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pDocument;

            /// <summary>
            /// Currently not implemented and should be NULL.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pNotifyName;

            /// <summary>
            /// Data type used to record the job. 
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pDatatype;

            /// <summary>
            /// Optional name of the print processor that is to make any necessary 
            /// modifications to the job data, based on style and print-job data types.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pPrintProcessor;

            /// <summary>
            /// Print-processor parameters.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pParameters;

            /// <summary>
            /// Currently not implemented and should be NULL.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pDriverName;

            /// <summary>
            /// Pointer to a DEVMODE structure that specifies the default device initialization for the driver user interface.
            /// </summary>
            public nint pDevMode;

            /// <summary>
            /// Null-terminated and unrestricted status string. For example, the status = ""toner low"". 
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pStatus;

            /// <summary>
            /// Pointer to a SECURITY_DESCRIPTOR structure that identifies the object's owner, primary group, discretionary 
            /// and system access control lists, and a set of control bits. 
            /// The Status member of this structure may be ignored by Windows 2000/XP operating systems.
            /// </summary>
            public nint pSecurityDescriptor;

            /// <summary>
            /// Status of the queued job. 
            /// Possible values: JOB_STATUS_DELETED, JOB_STATUS_DELETING, JOB_STATUS_ERROR, JOB_STATUS_OFFLINE, JOB_STATUS_PAPEROUT,
            /// JOB_STATUS_PAUSED, JOB_STATUS_PRINTED, JOB_STATUS_PRINTING, JOB_STATUS_SPOOLING, or STATUS_USER_INTERVENTION.
            /// </summary>
            public uint Status;

            /// <summary>
            ///  Priority of this job relative to the priorities of other print jobs spooled by the print server. 
            ///  Although the Priority member might have a value of from 1 to MAX_PRIORITY, you should use the values 0, 1, and MAX_PRIORITY, only.
            ///  Otherwise, the behavior of the default print processor is undefined.
            ///  MAX_PRIORITY value is 99.
            /// </summary>
            public uint Priority;

            /// <summary>
            /// Position of the job in the queue, one being the highest position. 
            /// </summary>
            public uint Position;

            /// <summary>
            /// Time, in minutes from Greenwich mean time, at which the job can be started. 
            /// Currently not implemented.
            /// </summary>
            public uint StartTime;

            /// <summary>
            /// Time, in minutes from GMT, at which to stop printing the job. 
            /// Currently not implemented.
            /// </summary>
            public uint UntilTime;

            /// <summary>
            /// Number of pages in the print job. 
            /// This value is supplied by the printer driver, and its not updated as the job is printed.
            /// </summary>
            public uint TotalPages;

            /// <summary>
            /// Job size in bytes. 
            /// </summary>
            public uint Size;

            /// <summary>
            /// Time, in UTC, at which the job was spooled. 
            /// </summary>
            public SYSTEMTIME SubmittedUtc;

            /// <summary>
            /// Minimum amount of time, in milliseconds, this job must be spooled before it is printed. 
            /// </summary>
            public uint Time;

            /// <summary>
            /// Number of pages already printed. 
            /// </summary>
            public uint PagesPrinted;
        }

        /// <summary>
        /// This structure contains the information for the printer share and includes the printer name, 
        /// server name, share name, port name, and attributes. 
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PRINTER_INFO_2W
        {
            /// <summary>
            /// If NULL, the printer the local computer. 
            /// If not NULL, this member can be the UNC name prefixed by two backslash characters, 
            /// "\\", or a name prefixed by one backslash character, "\".
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pServerName;

            /// <summary>
            /// Name of the printer. 
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pPrinterName;

            /// <summary>
            /// Share name. If this member is NULL, the printer is not shared.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pShareName;

            /// <summary>
            /// String that represents the port (or ports) that this printer will print through. 
            /// In Microsoft MS-DOS programs, ports are specified as LPT1:, LPT2:, and so forth. 
            /// These strings can be up to 28 characters in length, including a terminating null character. 
            /// If more than one port is specified in this member, a semicolon should be used to 
            /// separate each of the ports. 
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pPortName;

            /// <summary>
            /// String that specifies the name of the driver, 
            /// such as "HP LaserJet Series II", 
            /// without the ".drv" extension.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pDriverName;

            /// <summary>
            /// String that provides descriptive information about the printer. 
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pComment;

            /// <summary>
            ///String that specifies the printer location, such as "Bldg. 38, Room 1164". 
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pLocation;

            /// <summary>
            /// Pointer to a DEVMODE structure that contains the default printer initialization data which specify such items as 
            /// the paper orientation, paper size, number of copies to print, and color in color printers.
            /// </summary>
            public nint pDevMode;

            /// <summary>
            /// String that identifies a separator file. A separator file , also known as a banner page , 
            /// is used to separate print jobs on a busy printer.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pSepFile;

            /// <summary>
            /// String that specifies the name of the print processor that is to make any necessary 
            /// modifications to the job data, based on style and print-job data types
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pPrintProcessor;

            /// <summary>
            /// String that specifies the type of data used to record the print job. 
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pDatatype;

            /// <summary>
            /// String that contains the configuration information for the installable print-job data type specified by pDatatype. 
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pParameters;

            /// <summary>
            /// Pointer to a SECURITY_DESCRIPTOR structure that identifies the object's owner, primary group, discretionary 
            /// and system access control lists, and a set of control bits. The Status member may be ignored by Windows 2000/XP.
            /// </summary>
            public nint pSecurityDescriptor;

            /// <summary>
            /// Printer's attributes.
            /// </summary>
            public uint Attributes;

            /// <summary>
            /// Priority of this printer, relative to the priorities of other printers associated with the same printer driver. 
            /// The Priority member might have a value from 1 to MAX_PRIORITY, where the lowest priority is 1. 
            /// However, you should only use the values 0, 1, and MAX_PRIORITY, only.
            /// Otherwise, the behavior of the default print processor is undefined.
            /// MAX_PRIORITY value is 99.
            /// </summary>
            public uint Priority;

            /// <summary>
            /// Default priority for all print jobs queued on this printer. Print-job priorities, set for each 
            /// job by the DefaultPriority member, have a range from 1 to MAX_PRIORITY, where the lowest priority is 1. 
            /// Although Priority can have a value of from 1 to MAX_PRIORITY, you should use the values 
            /// 0, 1, and MAX_PRIORITY, only. Otherwise, the behavior of the default print processor is undefined.
            /// MAX_PRIORITY value is 99.
            /// </summary>
            public uint DefaultPriority;

            /// <summary>
            /// Time, in minutes from GMT, at which the printer is available (begins accepting jobs).
            /// </summary>
            public uint StartTime;

            /// <summary>
            /// Time, in minutes from GMT, at which the printer is unavailable (stops accepting jobs).
            /// </summary>
            public uint UntilTime;

            /// <summary>
            /// Printer status. 
            /// Possible value: PRINTER_STATUS_BUSY, PRINTER_STATUS_ERROR, PRINTER_STATUS_INITIALIZING, PRINTER_STATUS_OFFLINE,
            /// PRINTER_STATUS_PAPEROUT, PRINTER_STATUS_PAUSED, PRINTER_STATUS_PENDING_DELETION, 
            /// PRINTER_STATUS_PRINTING, PRINTER_STATUS_PROCESSING,PRINTER_STATUS_WAITING, PRINTER_STATUS_WARMING_UP
            /// </summary>
            public uint Status;

            /// <summary>
            /// Number of jobs queued for the printer. 
            /// </summary>
            public uint cJobs;

            /// <summary>
            /// Average number of pages per minute responded to by printer during the past minute. 
            /// </summary>
            public uint AveragePPM;
        }

        /// <summary>
        /// This structure contains information about a local printer, including the name and attributes. 
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PRINTER_INFO_4W
        {
            /// <summary>
            /// Name of the printer. 
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pPrinterName;

            /// <summary>
            /// Currently not implemented and should be NULL.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pServerName;

            /// <summary>
            /// Printer's attributes.
            /// </summary>
            public uint Attributes;
        }

        /// <summary>
        /// The access code used to set and retrieve administrative information or to print to a printer
        /// </summary>
        public enum PrinterAccess
        {
            /// <summary>
            /// Permission to administer print servers, which includes adding, deleting, and enumerating printers
            /// </summary>
            ServerAdmin = 0x00000001,

            /// <summary>
            /// Permission to enumerate print servers available
            /// </summary>
            ServerEnum = 0x00000002,

            /// <summary>
            /// Permission to administer printers, which includes pausing, restarting, and setting a printer's configuration
            /// </summary>
            PrinterAdmin = 0x00000004,

            /// <summary>
            /// Permission for information about a printer
            /// </summary>
            PrinterUse = 0x00000008,

            /// <summary>
            /// Permission for information about a print job administration
            /// </summary>
            JobAdmin = 0x00000010,

            /// <summary>
            /// Permission for information about a print job access
            /// </summary>
            JobRead = 0x00000020, 

            /// <summary>
            /// Standard rights bits combined into PrinterAllAccess. On their own they give no
            /// printer-specific right.
            /// </summary>
            StandardRightsRequired = 0x000F0000,

            /// <summary>
            /// Indicates all possible access rights on a printer
            /// </summary>
            PrinterAllAccess = StandardRightsRequired | PrinterAdmin | PrinterUse,

        }

        /// <summary>
        /// This structure is used in OpenPrinter function. 
        /// </summary>
        public struct PrinterDefaults
        {
            /// <summary>
            /// Pointer fields and an enum in sequential order, matching the native PRINTER_DEFAULTS
            /// layout. pDataType and pDevMode are left as zero unless filled with unmanaged memory
            /// that outlives the OpenPrinter call.
            /// </summary>
            public nint pDataType;
            public nint pDevMode;
            /// <summary>
            /// Maps to the native ACCESS_MASK. The enum's underlying type is int, which has the
            /// same 32-bit size, so the layout still matches.
            /// </summary>
            public PrinterAccess DesiredAccess;

        }

        /// <summary>
        /// Marked Flags because EnumPrinters takes a bitwise OR of these values, such as LOCAL
        /// together with CONNECTIONS. The enum is int-based, so the argument is passed as a 32-bit
        /// value.
        /// </summary>
        [Flags]
        public enum PrinterEnumFlags
        {
            /// <summary>
            /// The remarks on this and the following values are kept as they stand; nothing in this
            /// file uses them.
            /// </summary>
            PRINTER_ENUM_DEFAULT = 0x00000001,  // For WinNT/2000/XP/2003, enum the default printer by level 4. For Win9x, enum the local printers by level 4
            PRINTER_ENUM_LOCAL = 0x00000002, // Enumerates local printers
            /// <summary>
            /// CONNECTIONS and FAVORITE share the value 4. Enum.ToString and switch statements
            /// cannot tell them apart, and a switch holding both cases will not compile.
            /// </summary>
            PRINTER_ENUM_CONNECTIONS = 0x00000004,  // Not supported by any of the platforms
            PRINTER_ENUM_FAVORITE = 0x00000004,  // Not supported by any of the platforms
            PRINTER_ENUM_NAME = 0x00000008,  // For WinNT/2000/XP/2003, enum the specified pName printer by levels 1, 2 (and convert the info from UNICODE to ANSI for Win9x). Setting pName to NULL enumerates the local printers
            PRINTER_ENUM_REMOTE = 0x00000010, // For WinNT/2000/XP/2003, enum printers on a remote computer under \\Server\Printers (i.e. that are shared); to list printers not actually shared, set the Name parameter instead. Remote printers only
            PRINTER_ENUM_SHARED = 0x00000020, // Not supported by any of the platforms
            PRINTER_ENUM_NETWORK = 0x00000040, // For WinNT/2000/XP/2003, enum network printers; this flag is ignored for level 4 or 5 requests.
            PRINTER_ENUM_EXPAND = 0x00004000,  // Expand the specified container.
            /// <summary>
            /// Has no comment of its own in this enum. It is listed only so flag values read back
            /// from the spooler can be shown by name.
            /// </summary>
            PRINTER_ENUM_CONTAINER = 0x00008000,
            /// <summary>
            /// A mask that covers every ICON value below, not a flag of its own. Combining it with
            /// other flags sets all eight icon bits.
            /// </summary>
            PRINTER_ENUM_ICONMASK = 0x00ff0000,  // For Win9x, enumerates the icon resource that should be loaded to represent the printers. The least significant byte of this is requested in the Level member of the input INFO_1 structure.
            PRINTER_ENUM_ICON1 = 0x00010000,  // Not supported by any of the platforms
            PRINTER_ENUM_ICON2 = 0x00020000,// Not supported by any of the platforms
            PRINTER_ENUM_ICON3 = 0x00040000, // Not supported by any of the platforms
            PRINTER_ENUM_ICON4 = 0x00080000, // Specifies small icon IDI_WINLOGO.
            PRINTER_ENUM_ICON5 = 0x00100000, // Not supported by any of the platforms
            PRINTER_ENUM_ICON6 = 0x00200000, // Not supported by any of the platforms
            PRINTER_ENUM_ICON7 = 0x00400000,  // Not supported by any of the platforms
            PRINTER_ENUM_ICON8 = 0x00800000,  // Specifies large icon IDI_WINLOGO.
            PRINTER_ENUM_HIDE = 0x01000000,  // Not supported by any of the platforms
            /// <summary>
            /// A high bit kept here only so combined values show by name.
            /// </summary>
            PRINTER_ENUM_CATEGORY_ALL = 0x02000000,
            PRINTER_ENUM_CATEGORY_3D = 0x04000000  // Not supported by any of the platforms

        }

        /// <summary>
        /// The SYSTEMTIME structure represents a date and time using individual members for 
        /// the month, day, year, weekday, hour, minute, second, and millisecond. The time is expressed in Coordinated Universal Time (UTC).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SYSTEMTIME
        {
            /// <summary>
            /// The year. The valid values for this member are 1601 through 30827.
            /// </summary>
            public ushort wYear;

            /// <summary>
            /// The month. The valid values for this member are 1 through 12.
            /// </summary>
            public ushort wMonth;

            /// <summary>
            ///  The day of the week. The valid values for this member are 0 through 6. 
            ///  This member is ignored when setting the time.
            /// </summary>
            public ushort wDayOfWeek;

            /// <summary>
            /// The day of the month. The valid values for this member are 1 through 31.
            /// </summary>
            public ushort wDay;

            /// <summary>
            /// The hour. The valid values for this member are 0 through 23.
            /// </summary>
            public ushort wHour;

            /// <summary>
            /// The minute. The valid values for this member are 0 through 59.
            /// </summary>
            public ushort wMinute;

            /// <summary>
            /// The second. The valid values for this member are 0 through 59.
            /// </summary>
            public ushort wSecond;

            /// <summary>
            /// The millisecond. The valid values for this member are 0 through 999.
            /// </summary>
            public ushort wMilliseconds;
        }

        /// <summary>
        /// Structure used to specify printing job
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public class DOCINFOW
        {
            /// <summary>
            /// Document name
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pDocName;

            /// <summary>
            /// Name of output file (used only when printing to disk)
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pOutputFile;

            /// <summary>
            /// Data type for print job
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string? pDataType;
        };

        /// <summary>
        /// Binds to OpenPrinterW with a PrinterDefaults passed by reference, so a desired access
        /// right can be asked for. Changing a job with SetJob generally needs a handle opened with
        /// administer rights, and the default handle may not have them.
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "OpenPrinterW", SetLastError = true, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern bool OpenPrinterWithDefaults([In, MarshalAs(UnmanagedType.LPWStr)] string printerName, out nint printerHandle, ref PrinterDefaults options);

        /// <summary>
        /// Same entry point as OpenPrinterWithDefaults, but the defaults argument is a raw pointer.
        /// Passing zero opens the printer with the spooler's default data type, DEVMODE and access.
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "OpenPrinterW", SetLastError = true, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern bool OpenPrinter([In, MarshalAs(UnmanagedType.LPWStr)] string printerName, out nint printerHandle, nint options);

        /// <summary>
        /// Convenience overload that passes a null defaults pointer. Whatever handle it returns
        /// must later be released with ClosePrinter, or the spooler handle leaks.
        /// </summary>
        public static bool OpenPrinter(string printerName, out nint printerHandle)
        {
            return OpenPrinter(printerName, out printerHandle, nint.Zero);
        }

        /// <summary>
        ///  The ClosePrinter function closes an open printer object or a print server object
        /// </summary>
        /// <param name="printerHandle">[in] Handle to the printer object or print server object to be closed. 
        /// This handle must have been retrieved by an earlier call to the OpenPrinter function.
        /// </param>
        /// <returns>If the function succeeds, the return value is nonzero.
        /// If the function fails, the return value is zero. To get extended error information, 
        /// call GetLastError function.
        /// </returns>
        [DllImport("winspool.Drv", EntryPoint = "ClosePrinter",
        CallingConvention = CallingConvention.StdCall, ExactSpelling = true,
        SetLastError = true,
        CharSet = CharSet.Unicode)]
        public static extern bool ClosePrinter(nint printerHandle);
        /// <summary>
        /// The StartDocPrinter function notifies the print spooler that a document is to be 
        /// spooled for printing.
        /// </summary>
        /// <param name="printerHandle">[in] Handle to the printer object.This handle is returned 
        /// by the OpenPrinter, AddPrinter, or DeletePrinter function.
        /// </param>
        /// <param name="docInfoLevel">[in] Specifies the level of the structure to which the 
        /// pDocInfo parameter points. This parameter can be 1.
        /// </param>
        /// <param name="docInfo">[in] Pointer to a structure that contains the name of the 
        /// document file, the name of an output file to which the spooler will write the 
        /// rendered output, and the type of data type (raw, emf or xps).
        /// </param>
        /// <returns>If the function succeeds, the return value is the job identifier of the 
        /// document. If the function fails, the return value is zero. To get extended error information, 
        /// call GetLastError function.
        /// </returns>
        [DllImport("winspool.Drv", EntryPoint = "StartDocPrinterW",
        CallingConvention = CallingConvention.StdCall, ExactSpelling = true,
        SetLastError = true,
        CharSet = CharSet.Unicode)]
        public static extern uint StartDocPrinter(nint printerHandle, uint docInfoLevel, [In, MarshalAs(UnmanagedType.LPStruct)] DOCINFOW docInfo);

        /// <summary>
        /// The EndDocPrinter function ends a print job for the specified printer. 
        /// </summary>
        /// <param name="printerHandle">[in] Handle to the printer on which to end the print job. 
        /// You must call this function once for each successful call to StartPagePrinter.
        /// </param>
        /// <returns>If the function succeeds, the return value is nonzero. If the function fails,
        /// the return value is zero. To get extended error information, 
        /// call GetLastError function.
        /// </returns>
        [DllImport("winspool.Drv", EntryPoint = "EndDocPrinter",
        CallingConvention = CallingConvention.StdCall, ExactSpelling = true,
        SetLastError = true,
        CharSet = CharSet.Unicode)]
        public static extern bool EndDocPrinter(nint printerHandle);

        /// <summary>
        /// The WritePrinter function sends data directly to a printer.
        /// </summary>
        /// <param name="printerHandle">[in] Handle to the printer object.</param>
        /// <param name="bytesBuffer"> [in] Pointer to a buffer that contains the data to be written
        /// to the printer's device context.</param>
        /// <param name="bufferSize">[in] Integer containing the number of bytes to write to the buffer. </param>
        /// <param name="writtenBytes">[out] Integer containing the number bytes actually written 
        /// to the device context</param>
        /// <returns>If the function succeeds, the return value is nonzero.
        /// If the function fails, the return value is zero. To get extended error information, 
        /// call GetLastError function.
        /// </returns>
        [DllImport("winspool.Drv", EntryPoint = "WritePrinter",
        CharSet = CharSet.Unicode, SetLastError = true,
        CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        public static extern bool WritePrinter(nint printerHandle, nint bytesBuffer, uint bufferSize, out uint writtenBytes);

        /// <summary>
        /// <para>The EnumJobs function retrieves information about a specified set of print jobs for a specified printer.
        /// </para>
        /// </summary>
        /// <param name="printerHandle">[in] Handle to the printer object.
        /// </param>
        /// <param name="firstJob">[in] Specifies the zero-based index of the first print-job to be returned.
        /// </param>
        /// <param name="numberOfJobs">[in] Specifies the number of print-jobs to be returned. 
        /// Specifies the number of entries to be returned.
        /// </param>
        /// <param name="jobInfoLevel">[in] Specifies the information level of the structures to be returned. 
        /// This parameter can be one (see the JOB_INFO_1 structure) or two. 
        /// The value of two retrieves a larger amount of information about each print job, but may take longer to return results. 
        /// </param>
        /// <param name="jobInfosBuffer">[out] Pointer to a buffer that receives an array of JOB_INFO_1 or JOB_INFO_2 structures. 
        /// If the value of Level is one, this buffer receives an array of JOB_INFO_1 structures. 
        /// If the value of Level is two, this buffer receives an array of JOB_INFO_2 structures. 
        /// </param>
        /// <param name="bufferSize">[in] Specifies the size, in bytes, of the buffer pointed to by pJob.
        /// </param>
        /// <param name="neededBytes">[out] Pointer to a variable that receives the number of bytes 
        /// copied to the buffer if the call succeeds, or the number of bytes required if 
        /// the call fails because the buffer was too small.
        /// </param>
        /// <param name="returnedBytes">[out] Pointer to a variable that receives the number of JOB_INFO_2 structures actually returned,
        ///  if the Level member is 2. Pointer to a variable that receives the number of JOB_INFO_1 structures actually returned, 
        ///  if the Level member is 1.
        /// </param>
        /// <returns>If the function succeeds, the return value is nonzero.
        /// If the function fails, the return value is zero. To get extended error information, 
        /// call GetLastError function.
        /// </returns>
        [DllImport("winspool.drv", EntryPoint = "EnumJobsW",
        CallingConvention = CallingConvention.StdCall, ExactSpelling = true,
        SetLastError = true,
        CharSet = CharSet.Unicode)]
        public static extern bool EnumJobs(nint printerHandle,
           uint firstJob, uint numberOfJobs, uint jobInfoLevel, nint jobInfosBuffer,
            uint bufferSize, out uint neededBytes, out uint returnedBytes);

        /// <summary>
        /// The GetPrinter function retrieves information about a specified printer. 
        /// </summary>
        /// <param name="printerHandle">[in] Handle to a printer object. 
        /// The printer object can be retrieved by a call to the OpenPrinter, AddPrinter, or DeletePrinter function.
        /// </param>
        /// <param name="printerInfoLevel">[in] Specifies the type of structure that must be returned in the buffer pointed to by pPrinter. 
        /// This value must be the number 2.
        /// </param>
        /// <param name="printerInfoBuffer">[out] Optional pointer to a buffer that receives a structure that contains information about the printer. 
        /// </param>
        /// <param name="bufferSize">[in] Specifies the size, in bytes, of the buffer pointed to by pPrinter.
        /// </param>
        /// <param name="neededBytes">[out] Pointer to a variable that receives the number of bytes copied if the function succeeds, 
        /// or the number of bytes required if the buffer is too small.
        /// </param>
        [DllImport("winspool.drv", EntryPoint = "GetPrinterW",
        CallingConvention = CallingConvention.StdCall, ExactSpelling = true,
        SetLastError = true,
        CharSet = CharSet.Unicode)]
        public static extern bool GetPrinter(nint printerHandle, uint printerInfoLevel, nint printerInfoBuffer, uint bufferSize,
            out uint neededBytes);


        /// <summary>
        /// The EnumPrinters function enumerates available printers, print servers, domains, or print providers
        /// </summary>
        /// <param name="enumerationFlags">[in] Specifies the type of print objects that the function should enumerate
        /// </param>
        /// <param name="printProvider">[in] Pointer to a null-terminated string that specifies 
        /// the name of the object to be enumerated.
        /// </param>
        /// <param name="printerInfoLevel">[in] Specifies the type of data structure pointed to by pPrinterEnum. This parameter can be 2, 4, or 5 
        /// if Flags is set to PRINTER_ENUM_LOCAL , 2 or 5 if Flags is set to PRINTER_ENUM_REMOTE, 
        /// or 1, 2, or 5 if Flags is set to PRINTER_ENUM_NAME.
        /// </param>
        /// <param name="printerInfosBuffer">[out] Pointer to an array of PRINTER_INFO_1, PRINTER_INFO_2, 
        /// PRINTER_INFO_4, or PRINTER_INFO_5 structures (depending on the value of the Level parameter) 
        /// that receives information about the printer.
        /// </param>
        /// <param name="buffersize">[in] Specifies the size, in bytes, of the buffer pointed to by pPrinterEnum.
        /// </param>
        /// <param name="neededBytes">[out] Pointer to a variable that receives the number of bytes copied, 
        /// if the function succeeds, or the number of bytes required, if the buffer is too small.
        /// </param>
        /// <param name="returnedBytes">[out] Pointer to a variable that receives the number of PRINTER_INFO_1, PRINTER_INFO_2, 
        /// PRINTER_INFO_4, or PRINTER_INFO_5 structures that the function returns in the array to which 
        /// pPrinterEnum points.</param>
        /// <returns>If the function succeeds, the return value is nonzero.
        /// If the function fails, the return value is zero. To get extended error information, call GetLastError function.
        /// </returns>
        [DllImport("winspool.drv", EntryPoint = "EnumPrintersW",
       CallingConvention = CallingConvention.StdCall, ExactSpelling = true,
       SetLastError = true,
       CharSet = CharSet.Unicode)]
        public static extern bool EnumPrinters(
                    PrinterEnumFlags enumerationFlags,
                    string? printProvider,
                    uint printerInfoLevel,
                    nint printerInfosBuffer,
                    uint buffersize,
                    ref uint neededBytes,
                    ref uint returnedBytes);

        /// <summary>
        /// The SetJob function pauses, resumes, cancels, restarts a print job, or sets the job data
        /// </summary>
        /// <param name="printerHandle">[in] Handle to the printer object or print server object. 
        /// This handle is returned by the OpenPrinter, AddPrinter, or DeletePrinter function.
        /// </param>
        /// <param name="jobId">[in] Specifies the print-job identifier.
        /// </param>
        /// <param name="jobInfoLevel">[in] Specifies the level of information provided by the JobInfoBuffer buffer.
        /// </param>
        /// <param name="jobInfoBuffer">[in] Pointer to a buffer that contains job information. The format of this structure depends 
        /// the value of the Level parameter.
        /// </param>
        /// <param name="jobCommand">[in] Specifies the new state for the print job. 
        /// This member can be one of the following predefined values: 
        /// JOB_CONTROL_RESUME, JOB_CONTROL_RESTART , JOB_CONTROL_CANCEL, or JOB_CONTROL_PAUSE.
        /// </param>
        /// <returns>If the function succeeds, the return value is nonzero.
        /// If the function fails, the return value is zero. To get extended error information, call GetLastError function. 
        /// </returns>
        [DllImport("winspool.drv", EntryPoint = "SetJobW",
        CallingConvention = CallingConvention.StdCall, ExactSpelling = true,
        SetLastError = true,
        CharSet = CharSet.Unicode)]
        public static extern bool SetJob(nint printerHandle, uint jobId, uint jobInfoLevel, nint jobInfoBuffer, uint jobCommand);

        /// <summary>
        /// The GetJob function retrieves information about a specified print job.
        /// </summary>
        /// <param name="printerHandle">[in] Handle to the printer object. This handle is returned by the OpenPrinter, AddPrinter, or DeletePrinter function.
        /// </param>
        /// <param name="jobId"><para>[in] Specifies the print-job identifier.</para></param>
        /// <param name="jobInfoLevel"><para>[in] Specifies the type of data structure to use. 
        /// This parameter can be either 1 or 2.</para></param>
        /// <param name="jobInfoBuffer"><para>[out] Pointer to a buffer that receives an array of JOB_INFO_1 or JOB_INFO_2 structures. 
        /// If the value of the Level member is 2, this buffer receives an array of JOB_INFO_2 structures. If the Level member is 1, 
        /// this buffer receives an array of JOB_INFO_1 structures. 
        /// If the value of the pJob parameter is NULL, the function succeeds, and the value of the pcbNeeded parameter
        /// receives the required buffer size.</para></param>
        /// <param name="bufferSize"><para>[in] Specifies the size, in bytes, of the buffer pointed to by jobInfoBuffer.</para></param>
        /// <param name="neededBytes"><para>[out] Pointer to a value that receives the number of bytes copied if
        ///  the function succeeds or the number of bytes required if the buffer is too small.</para></param>
        /// <returns>If the function succeeds, the return value is nonzero. If the function fails, the return value is zero. 
        /// To get extended error information, call GetLastError function. 
        /// </returns>
        [DllImport("winspool.drv", EntryPoint = "GetJobW",
        CallingConvention = CallingConvention.StdCall, ExactSpelling = true,
        SetLastError = true,
        CharSet = CharSet.Unicode)]
        public static extern bool GetJob(nint printerHandle, uint jobId, uint jobInfoLevel, nint jobInfoBuffer,
                                            uint bufferSize, ref uint neededBytes);


        /// <summary>
        /// Bit flags for JOB_INFO_2W.Status. A job can carry several at once, such as printing
        /// together with paper out. So test a single bit with a bitwise AND, not with equality.
        /// </summary>
        public const int JOB_STATUS_RETAINED = 0x00002000;
        public const int JOB_STATUS_COMPLETE = 0x00001000;
        public const int JOB_STATUS_RESTART = 0x00000800;
        public const int JOB_STATUS_USER_INTERVENTION = 0x00000400;
        public const int JOB_STATUS_BLOCKED_DEVQ = 0x00000200;
        public const int JOB_STATUS_DELETED = 0x00000100;
        public const int JOB_STATUS_PRINTED = 0x00000080;
        public const int JOB_STATUS_PAPEROUT = 0x00000040;
        public const int JOB_STATUS_OFFLINE = 0x00000020;
        public const int JOB_STATUS_PRINTING = 0x00000010;
        public const int JOB_STATUS_SPOOLING = 0x00000008;
        public const int JOB_STATUS_DELETING = 0x00000004;
        public const int JOB_STATUS_ERROR = 0x00000002;
        public const int JOB_STATUS_PAUSED = 0x00000001;
        /// <summary>
        /// Zero means no bit is set. Test it only by comparing the whole Status with zero; ANDing
        /// with this value is always zero.
        /// </summary>
        public const int JOB_STATUS_NONE = 0x00000000;

        /// <summary>
        /// Win32 success code, for comparing with Marshal.GetLastWin32Error after a call that sets
        /// SetLastError. Check the error right after the call it belongs to, since a later interop
        /// call can overwrite it.
        /// </summary>
        public const int ERROR_SUCCESS = 0;
        /// <summary>
        /// Win32 error code for a buffer too small for the result. The size-query calls (EnumJobs,
        /// GetPrinter, EnumPrinters, GetJob) set it when they are first called with a zero-length
        /// buffer. The neededBytes value they return is then the size to allocate before calling
        /// again.
        /// </summary>
        public const int ERROR_INSUFFICIENT_BUFFER = 122;
    }
}
