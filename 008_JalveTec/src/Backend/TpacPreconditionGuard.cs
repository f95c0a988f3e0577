/*
 * Checks, in order, that a non-blank path was supplied, that a Windows service named TPAutoConnSvc
 * exists, and that the service is running. The first check that fails throws a
 * PrinterBackendException whose context names that check, with no inner exception.
 */
using System.Linq;
using System.ServiceProcess;
using JalveTec.Backend.Exceptions;

namespace JalveTec.Backend
{
    public class TpacPreconditionGuard : ITpacPreconditionGuard
    {
        public void Guard(string path)
        {
            // TPAC not found
            if (string.IsNullOrWhiteSpace(path))
            {
                // Only blankness is checked here; whether the path exists is not tested.
                throw new PrinterBackendException(PrinterBackendException.ErrorContext.TpacNotFound, null);
            }
            // service not instaleld

            ServiceController[] scServices = ServiceController.GetServices();
            var svcController = scServices.SingleOrDefault(s => s.ServiceName == "TPAutoConnSvc");

            if (svcController == null)
            {
                throw new PrinterBackendException(PrinterBackendException.ErrorContext.ServiceNotInstalled, null);
            }
            // service not running
            if (svcController.Status != ServiceControllerStatus.Running)
            {
                // Any status other than Running, such as StartPending or Paused, counts as not
                // running.
                throw new PrinterBackendException(PrinterBackendException.ErrorContext.ServiceNotRunning, null);
            }
        }
    }
}
