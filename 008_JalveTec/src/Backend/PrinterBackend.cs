/*
 * Drives an external command-line tool to read, write and reapply printer selections. For each
 * call, the tool's executable comes from the settings backend and is checked by the guard. The
 * creator's Application and Parameters are then set just before the process starts, and the run is
 * tied to a return-code check. Each public operation wraps any failure in a
 * PrinterBackendException naming that operation.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using JalveTec.Backend.Exceptions;
using JalveTec.Backend.Interfaces;
using System.Linq;

namespace JalveTec.Backend
{
    public class PrinterBackend : IPrinterBackend
    {
        private readonly ITpacSettingsBackend tpacSettingsBackend;
        private readonly IAsyncProcessCreator asyncProcessCreator;
        private readonly ITpacPreconditionGuard preconditionGuard;

        /// <summary>
        /// Returns true when the code is 0, 219, 220 or 224, since "not all differ" means at least
        /// one matches. For example, 220 gives true and 236 gives false.
        /// </summary>
        private static bool IsKnownAcceptableErrorCode(int errorCode)
        {
            return !(new int[] { 0, 219, 220, 224 }).All(acceptable => errorCode != acceptable);
        }
        /// <summary>
        /// Delete and Create runs accept every return code; only Get and Set runs are limited to
        /// the known list.
        /// </summary>
        readonly Func<int, bool> checkDelCallReturnCode = i => true;
        readonly Func<int, bool> checkRunCallReturnCode = i => true;
        readonly Func<int, bool> checkGetCallReturnCode = i => IsKnownAcceptableErrorCode(i);
        readonly Func<int, bool> checkSetCallReturnCode = i => IsKnownAcceptableErrorCode(i);

        public PrinterBackend(ITpacSettingsBackend tpacSettingsBackend, IAsyncProcessCreator asyncProcessCreator, ITpacPreconditionGuard preconditionGuard)
        {
            this.tpacSettingsBackend = tpacSettingsBackend;
            this.asyncProcessCreator = asyncProcessCreator;
            this.preconditionGuard = preconditionGuard;
        }

        public async Task<string> GetData()
        {
            try
            {
                // The result is the tool's whole standard output.
                var parameters = this.tpacSettingsBackend.GetParameters(Backend.TpacParam.Get);
                var result = await this.CallAutoconnectAsync(parameters, this.checkGetCallReturnCode);
                return result;
            }
            catch (Exception ex)
            {
                throw new PrinterBackendException(PrinterBackendException.ErrorContext.WhileOpGet, ex);
            }
        }

        public async Task SetData(string printerItems)
        {
            try
            {
                var parameters = this.tpacSettingsBackend.GetParameters(Backend.TpacParam.Set);
                // The selection goes to the tool's standard input, and closing the writer ends
                // that input before the output is awaited.
                await this.CallAutoconnectAsync(parameters, this.checkSetCallReturnCode, writer =>
                {
                    writer.WriteLine(printerItems);
                    writer.Flush();
                    writer.Close();
                });
                // A Create run follows the Set run; if the Set run throws, the Create run is
                // skipped.
                var createParam = this.tpacSettingsBackend.GetParameters(Backend.TpacParam.Create);

                await this.CallAutoconnectAsync(createParam, this.checkRunCallReturnCode);
            }
            catch (Exception ex)
            {
                throw new PrinterBackendException(PrinterBackendException.ErrorContext.WhileOpSet, ex);
            }
        }

        private async Task RemapIntern(bool discardAllPrinters)
        {
            try
            {
                // Delete uses the literal "-d" here rather than the Delete setting from the
                // settings backend.
                var deleteParam = "-d";
                var createParam = this.tpacSettingsBackend.GetParameters(Backend.TpacParam.Create);

                // Remap (true) runs Delete and then Create; RemapUpdated (false) runs only Create.
                if (discardAllPrinters)
                {
                    await this.CallAutoconnectAsync(deleteParam, this.checkDelCallReturnCode);
                }
                await this.CallAutoconnectAsync(createParam, this.checkRunCallReturnCode);
            }
            catch (Exception ex)
            {
                throw new PrinterBackendException(PrinterBackendException.ErrorContext.WhileOpRemap, ex);
            }
        }

        public async Task Remap()
        {
            await this.RemapIntern(true);
        }

        public async Task RemapUpdated()
        {
            await this.RemapIntern(false);
        }

        /// <summary>
        /// Input is written before output is read, and output and standard error are read together.
        /// The exit code is checked only after both streams are drained.
        /// </summary>
        private async Task<string> CallAutoconnectAsync(string parameters, Func<int, bool> checkReturnCodeFunc, Action<StreamWriter> actionOnInputStreamWriter = null)
        {
            // The executable is read again on every call, so a changed setting or file location is
            // picked up on the next run. A null or empty result goes to the guard as is.
            var application = tpacSettingsBackend.GetParameters(TpacParam.Executable);
            this.preconditionGuard.Guard(application);
            asyncProcessCreator.Application = application;
            asyncProcessCreator.Parameters = parameters;

            // Options are null, so the creator's Application and Parameters set above describe the
            // run. The using block disposes the handle even when an exception escapes.
            using (var processHandle = asyncProcessCreator.StartProcessAsync(null, checkReturnCodeFunc))
            {
                // Encodings are compared by EncodingName, so any UTF-8 encoding passes, with or
                // without a byte order mark.
                if (!Equals(processHandle.Input.Encoding.EncodingName, Encoding.UTF8.EncodingName))
                {
                    throw new TpacCallException(TpacCallException.ErrorContext.PreConditionInputEncoding);
                }
                actionOnInputStreamWriter?.Invoke(processHandle.Input);

                // Both reads start before either is awaited, so neither stream waits for the other
                // to be drained.
                var outputTask = processHandle.Output.ReadToEndAsync();
                var errorsTask = processHandle.Error.ReadToEndAsync();
                string output = await outputTask;
                string errors = await errorsTask;

                try
                {
                    await processHandle.ExecutionAsync();
                }
                catch (AsyncProcessException ape)
                {
                    // The rejected code becomes a TpacCallException holding the error text read
                    // above, the parameters and the exit code. The public caller then wraps it
                    // again.
                    throw new TpacCallException(TpacCallException.ErrorContext.Call, errors, parameters, ape.ExitCode);
                }

                return output;
            }
        }


    }
}
