/*
 * Converts a PrinterBackendException into a non-critical DetailException for display. GetMessage
 * picks a localized text from the exception's Context, and the inner exception's message is
 * appended to it. When the inner exception is a TpacCallException, its application, parameters and
 * error code are copied over, and some codes replace the text entirely.
 */
using System;
using System.ComponentModel;
using JalveTec.Backend.Exceptions;
using JalveTec.Services.Interfaces;

namespace JalveTec.Infrastructure.ExceptionManagement.Handlers
{
    public class PrinterBackendDetailWrapHandler : ConvertHandlerBase<PrinterBackendException, DetailException>
    {
        private readonly ILocalizationService localizationService;

        public PrinterBackendDetailWrapHandler(ILocalizationService localizationService)
        {
            this.localizationService = localizationService;
        }

        [Localizable(false)]
        protected override DetailException HandlerExceptionInner(PrinterBackendException exception, Guid handlingInstanceId)
        {
            // The title is the same for every context.
            var title = localizationService.GetLocalizedString("HANDLER_TITLE_TPAC_APPLICATION");

            const string applicationExt = "TPAutoConnect";
            string msg = GetMessage(exception, applicationExt);

            // The inner message is appended on a new line, giving "<context text>\r\n<inner
            // message>". It is skipped when that message is missing or blank.
            if (!string.IsNullOrWhiteSpace(exception?.InnerException?.Message))
            {
                msg = $"{msg}\r\n{exception.InnerException?.Message}";
            }

            string application = applicationExt;
            string parameter = string.Empty;
            uint errorCode = 0000;
            bool canRetry = false;

            // Codes 230, 235 and 236 discard the text built above, including the inner message, in
            // favour of a fixed localized text. Only 235 and 236 set CanRetry. Any other code
            // keeps the composed text.
            if (exception?.InnerException is TpacCallException tpacException)
            {
                switch (tpacException.ErrorCode)
                {
                    case 230:
                        msg = localizationService.GetLocalizedString("TPAC_CALL_ERROR_LICENCES");
                        break;
                    case 235:
                    case 236:
                        msg = localizationService.GetLocalizedString("USER_DB_NOT_AVAILABLE");
                        canRetry = true;
                        break;
                }

                // These values overwrite the TPAutoConnect defaults for every TpacCallException,
                // whatever its code.
                application = tpacException.Application;
                parameter = tpacException.Parameters;
                errorCode = tpacException.ErrorCode;
            }

            return new DetailException(msg) { Application = application, ErrorCode = errorCode, IsCritical = false, Parameters = parameter, Title = title, CanRetry = canRetry };
        }
        private string GetMessage(PrinterBackendException exception, string application)
        {
            switch (exception.Context)
            {
                case PrinterBackendException.ErrorContext.TpacNotFound:
                    // The first three contexts pass the application name as a format argument to
                    // the localized text. The operation contexts use their text as it stands.
                    return localizationService.GetLocalizedString("EXTERNAL_CALL_ERROR_APP_NOT_FOUND", application);
                case PrinterBackendException.ErrorContext.ServiceNotRunning:
                    return localizationService.GetLocalizedString("EXTERNAL_CALL_ERROR_SVC_NOT_RUNNING", application);
                case PrinterBackendException.ErrorContext.ServiceNotInstalled:
                    return localizationService.GetLocalizedString("EXTERNAL_CALL_ERROR_SVC_NOT_INSTALLED", application);
                case PrinterBackendException.ErrorContext.WhileOpRemap:
                    return localizationService.GetLocalizedString("HANDLER_ERROR_CALL_TPAC_REMAP_FAILED");
                case PrinterBackendException.ErrorContext.WhileOpGet:
                    return localizationService.GetLocalizedString("HANDLER_ERROR_CALL_TPAC_GET_FAILED");
                case PrinterBackendException.ErrorContext.WhileOpSet:
                    return localizationService.GetLocalizedString("HANDLER_ERROR_CALL_TPAC_SET_FAILED");
                // An unlisted context throws ArgumentOutOfRangeException out of the handler
                // instead of producing a DetailException.
                default: throw new ArgumentOutOfRangeException();
            }
        }
    }
}
