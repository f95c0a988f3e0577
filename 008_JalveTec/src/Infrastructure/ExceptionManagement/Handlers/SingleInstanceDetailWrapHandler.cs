/*
 * Replaces any exception with a critical DetailException that carries the localized
 * single-instance title and text and keeps the original as its inner exception.
 */
using System;
using JalveTec.Infrastructure.ExceptionManagement.Raw;
using JalveTec.Services.Interfaces;

namespace JalveTec.Infrastructure.ExceptionManagement.Handlers
{
    public class SingleInstanceDetailWrapHandler : IExceptionHandler
    {
        public SingleInstanceDetailWrapHandler(ILocalizationService localizationService)
        {
            this.localizationService = localizationService;
        }
        private readonly ILocalizationService localizationService;

        /// <summary>
        /// The type is not checked, so every exception that reaches this handler is converted.
        /// </summary>
        public Exception HandleException(Exception exception, Guid handlingInstanceId)
        {
            var text = localizationService.GetLocalizedString("APP_SINGLE_INSTANCE_DESC");
            var title = localizationService.GetLocalizedString("APP_SINGLE_INSTANCE_HEAD");
            localizationService.GetLocalizedString("APP_NAME_ABBR");
            var application = "N/A";

            var parameter = string.Empty;
            uint errorCode = 0000;

            // IsCritical is true here, unlike the other wrap handlers. The application is the
            // literal "N/A" and the error code is 0.
            return new DetailException(text, exception) { Application = application, ErrorCode = errorCode, IsCritical = true, Parameters = parameter, Title = title };
        }
    }
}
