/*
 * Turns a set-default-printer failure into a non-critical DetailException whose title and two-line
 * text come from fixed localization keys.
 */
using System;
using JalveTec.Backend.Exceptions;
using JalveTec.Services.Interfaces;

namespace JalveTec.Infrastructure.ExceptionManagement.Handlers
{
    public class DefPrinterBackendDetailWrapHandler : ConvertHandlerBase<DefPrinterBackendException, DetailException>
    {
        private readonly ILocalizationService localizationService;

        public DefPrinterBackendDetailWrapHandler(ILocalizationService localizationService)
        {
            this.localizationService = localizationService;
        }

        /// <summary>
        /// Nothing from the incoming exception is used or attached as the inner exception, so its
        /// message does not reach the DetailException. The application, parameters and error code
        /// are fixed values.
        /// </summary>
        protected override DetailException HandlerExceptionInner(DefPrinterBackendException exception, Guid handlingInstanceId)
        {
            var title = localizationService.GetLocalizedString("ATTENTION_TITLE_SET_DEFAULT_PRINTER");

            var text = $"{localizationService.GetLocalizedString("BACKEND_DEFAULT_PRINTER_SET_FAILED")}\r\n" +
                       $"{localizationService.GetLocalizedString("ATTENTION_REASON_SET_DEFAULT_PRINTER")}";

            var application = "External API";
            var parameter = string.Empty;
            uint errorCode = 0000;

            return new DetailException(text) { Application = application, ErrorCode = errorCode, IsCritical = false, Parameters = parameter, Title = title };
        }
    }
}
