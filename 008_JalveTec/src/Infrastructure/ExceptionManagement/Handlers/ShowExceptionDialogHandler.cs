/*
 * Shows an attention dialog for any exception and returns the original exception unchanged.
 */
using System;
using JalveTec.Infrastructure.ExceptionManagement.Raw;
using JalveTec.Services.Interfaces;

namespace JalveTec.Infrastructure.ExceptionManagement.Handlers
{
    public class ShowExceptionDialogHandler : IExceptionHandler
    {
        private readonly IAttentionDlgService attentionDlgService;

        private readonly ILocalizationService localizationService;

        public ShowExceptionDialogHandler(IAttentionDlgService attentionDlgService, ILocalizationService localizationService)
        {
            this.attentionDlgService = attentionDlgService;
            this.localizationService = localizationService;
        }

        public Exception HandleException(Exception exception, Guid handlingInstanceId)
        {
            // A non-DetailException is wrapped in a DetailException with a fixed English message
            // and the original as its inner exception. The wrapper is only shown, never returned.
            var detailException = exception as DetailException ?? new DetailException("An unexpected problem occured.", exception);

            // in case a custom title is missing, set a generic
            if (string.IsNullOrWhiteSpace(detailException.Title))
            {
                // When the exception already was a DetailException, this title is written onto
                // that same object, so later handlers see the generic title too.
                detailException.Title = localizationService.GetLocalizedString("HANDLER_TITLE_GENERIC_APPLICATION");
            }

            attentionDlgService.ShowAttentionDialog(detailException);
            return exception;
        }
    }
}
