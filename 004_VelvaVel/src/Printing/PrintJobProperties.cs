using System.Text;
using Serilog;

namespace VelvaVel.Printing
{
    /// <summary>
    /// A simple helper class to parse control file and check validity of job properties.
    /// This probably should **not** be in this namespace/assembly; but worked for lil' lpd...
    /// </summary>
    internal class PrintJobProperties(string clientIp)
	{
        /// <summary>
        /// Gets the client IP of the request.
        /// </summary>
        /// <value>
        /// The client ip.
        /// </value>
        public string ClientIp { get; private set; } = clientIp;

        /// <summary>
        /// Gets the owner of the print/data-file.
        /// </summary>
        /// <value>
        /// The owner.
        /// </value>
        public string Owner { get; private set; } = string.Empty;

        /// <summary>
        /// Gets the document name of the print job.
        /// </summary>
        /// <value>
        /// The name of the document.
        /// </value>
        public string DocName { get; private set; } = string.Empty;

        /// <summary>
        /// Gets the name of the control file.
        /// </summary>
        /// <value>
        /// The name of the control file.
        /// </value>
        public string ControlFileName { get; private set; } = string.Empty;

        /// <summary>
        /// Gets the name of the data file.
        /// </summary>
        /// <value>
        /// The name of the data file.
        /// </value>
        public string DataFileName { get; private set; } = string.Empty;

        /// <summary>
        /// Gets the full name (including path, e.g.: 'str_Temp_dfA123') of the data file.
        /// </summary>
        /// <value>
        /// The the full name of the data file.
        /// </value>
        public string DataFileFullName { get; private set; } = string.Empty;

        /// <summary>
        /// Constructs or fills job properties object with control file.
        /// </summary>
        /// <param name="controlFileInfo">FileInfo over control file.</param>
        /// <param name="dataFileInfo">FileInfo over data file.</param>
        /// <returns></returns>
        public bool FromJobFiles(FileInfo controlFileInfo, FileInfo dataFileInfo)
        {
            // The names are set before reading, so they stay filled even when parsing fails.
            DataFileName = dataFileInfo.Name;
            DataFileFullName = dataFileInfo.FullName;
            ControlFileName = controlFileInfo.Name;

            try
            {
                // Read control file:
                using var cfFile = controlFileInfo.OpenRead();
                // The buffer is 100 bytes larger than the file. A read that returns fewer bytes
                // than the file length is treated as a failure.
                byte[] cfBuffer = new byte[controlFileInfo.Length + 100];

                if (cfFile.Read(cfBuffer, 0, cfBuffer.Length) < controlFileInfo.Length)
                {
                    Log.Error("Failed to read control file. Insufficient bytes where read.");
                    return false;
                }

                UTF8Encoding cfEncoding = new(encoderShouldEmitUTF8Identifier: true);
                string strControlFile = cfEncoding.GetString(cfBuffer);
                // Each line of an LPD control file is a one-letter command followed by its
                // operand.
                var splits = strControlFile.Split('\n');

                // Parse control file:
                foreach (var split in splits)
                {
                    // Only 'P' (user) and 'N' (source file name) are kept. Other commands are
                    // ignored, and a later line of the same kind overwrites an earlier one.
                    char cf = split.ToCharArray()[0];
                    if (cf is 'P')
                    {
                        // Print identification - a user
                        Owner = split[1..];
                    }
                    else if (cf is 'N')
                    {
                        // Print identification - a file
                        DocName = split[1..];
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including an I/O error, returns false; fields set before the
                // failure stay set.
                Log.Error("Failed to read control file: {exception}", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Determines whether [is valid].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is valid]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsValid()
        {
            // Doc and Owner are for print-job in NativeQueue.
            if (string.IsNullOrEmpty(DataFileName) || string.IsNullOrEmpty(DataFileFullName))
            {
                // All four values must be non-empty. NativeQueue uses DocName as the document name
                // and Owner for impersonation and as the job owner.
                Log.Warning("Invalid data file name or path.");
                return false;
            }

            if (string.IsNullOrEmpty(ControlFileName))
            {
                Log.Warning("Invalid data file name or path.");
                return false;
            }

            if (string.IsNullOrEmpty(DocName))
            {
                Log.Warning("Invalid document name.");
                return false;
            }

            if (string.IsNullOrEmpty(Owner))
            {
                Log.Warning("Invalid owner name.");
                return false;
            }

            return true;
        }
    }
}
