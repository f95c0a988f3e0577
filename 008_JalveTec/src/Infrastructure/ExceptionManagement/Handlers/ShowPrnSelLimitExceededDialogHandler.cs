/*
 * Shows a dialog when a PrnSelLimitExceededException is handled, stating the limit and how many
 * more items can still be selected. Every exception, whether it matches or not, is returned
 * unchanged.
 */
using System;
using JalveTec.Infrastructure.ExceptionManagement.Raw;
using JalveTec.Presentation.ViewModel;
using JalveTec.Services.Interfaces;

namespace JalveTec.Infrastructure.ExceptionManagement.Handlers
{
    public class ShowPrnSelLimitExceededDialogHandler : IExceptionHandler
    {
        private readonly IAttentionDlgService attentionDlgService;

        private readonly ILocalizationService localizationService;

        public ShowPrnSelLimitExceededDialogHandler(IAttentionDlgService attentionDlgService, ILocalizationService localizationService)
        {
            this.attentionDlgService = attentionDlgService;
            this.localizationService = localizationService;
        }

        public Exception HandleException(Exception exception, Guid handlingInstanceId)
        {
            var limitExceededException = exception as PrnSelLimitExceededException;
            if (limitExceededException == null)
                return exception;

            // calculate selectable
            var selectable = (uint) (limitExceededException.Max > limitExceededException.CurOld ? limitExceededException.Max - limitExceededException.CurOld : 0);

            // selectable is Max minus CurOld, clamped at zero: Max 10 with CurOld 7 gives 3, and
            // CurOld 12 gives 0. The body text takes Max and selectable as format arguments; the
            // title takes only Max.
            var text = localizationService.GetLocalizedString("PRINTER_SELECTION_LIMIT_EXCEEDED_BODY", limitExceededException.Max, selectable);
            var title = localizationService.GetLocalizedString("PRINTER_SELECTION_LIMIT_EXCEEDED_HEAD", limitExceededException.Max);
            attentionDlgService.ShowAttentionDialog(text, title);
            return exception;
        }
    }
}
