/*
 * Shows an error to the user in an attention dialog, pairing a message with the exception that
 * caused it and filling in a localized generic title when none is set.
 */
using System;
using JalveTec.Infrastructure.ExceptionManagement;
using JalveTec.Presentation.ViewModel;
using JalveTec.Services;

namespace JalveTec.Backend.Exceptions
{
    public class GeneralErrorMessage
    {
        public readonly Exception exception_;
        public readonly string myMessage_;
        public virtual AttentionDlgService attentionDlgService_ { get; set; }
        public GeneralErrorMessage(string myMessage, System.Exception exception)
        {

            this.myMessage_ = myMessage;
            this.exception_ = exception;

        }

        public GeneralErrorMessage()
        {
        }


        public virtual void ShowGeneralErrorMessage()
        {
            // An existing DetailException is reused, so its own message and title win over
            // myMessage_; any other exception is wrapped with myMessage_.
            var detailEx = exception_ as DetailException ?? new DetailException(myMessage_, exception_);

            var locService = new LocalizationService();
            var accessHintVm = new AccessHintViewModel(locService);

            if (String.IsNullOrWhiteSpace(detailEx.Title))
            {
                detailEx.Title = locService.GetLocalizedString("HANDLER_TITLE_GENERIC_APPLICATION");
            }

            // A new dialog service is created on each call, replacing whatever the property held.
            attentionDlgService_ = new AttentionDlgService();
            attentionDlgService_.ShowAttentionMessage(detailEx.Message, exception_, accessHintVm);
        }
    }
}
