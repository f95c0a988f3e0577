/*
 * Builds a Process from Application and Parameters with no shell or window, standard input, output
 * and error redirected and output read as UTF-8. It wraps the process and checkReturnCodeFunc in
 * an AsyncProcessHandle, then starts the process and returns the handle.
 */
using System;
using System.Diagnostics;
using System.Text;
using JalveTec.Backend.Interfaces;

namespace JalveTec.Backend
{
    /// <summary>Starts a program without shell or window, with its standard streams redirected.</summary>
    public class AsyncProcessCreator : IAsyncProcessCreator
    {
        public string Application { get; set; }
        /// <summary>
        /// A null value is passed as an empty argument string.
        /// </summary>
        public string Parameters { get; set; }

        /// <summary>
        /// Set Application and Parameters before calling, because they are read here.
        /// </summary>
        public IAsyncProcessHandle StartProcessAsync(IAsyncProcessOptions options, Func<int, bool> checkReturnCodeFunc)
        {
            var process = new Process
            {
                StartInfo = new ProcessStartInfo(Application, Parameters ?? string.Empty)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    StandardOutputEncoding = Encoding.UTF8
                }
            };
            // The handle subscribes to Exited before the process can end.
            var handle = new AsyncProcessHandle(process, checkReturnCodeFunc);
            process.Start();
            return handle;
        }
    }
}
