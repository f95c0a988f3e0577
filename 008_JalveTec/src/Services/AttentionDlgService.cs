/*
 * Shows the modal Attention error dialog, filling an attention view model from the given details
 * and giving the dialog an owner window when possible. The general overload takes its view model
 * from the factory passed to the constructor. The DetailException overload forwards that
 * exception's fields to it. ShowAttentionMessage builds an AttentionViewModel directly, with
 * commands borrowed from an access hint view model. Each call blocks in ShowDialog until the
 * dialog closes.
 */
using System;

using JalveTec.Infrastructure.ExceptionManagement;
using JalveTec.Presentation.ViewModel;
using JalveTec.Presentation.ViewModel.Interfaces;
using JalveTec.Presentation.Views;
using JalveTec.Services.Interfaces;

using Window = System.Windows.Window;
using Application = System.Windows.Application;
using WindowStartupLocation = System.Windows.WindowStartupLocation;

namespace JalveTec.Services
{
    public class AttentionDlgService : IAttentionDlgService
    {
        /// <summary>
        /// Called once per dialog, so each dialog gets a fresh view model.
        /// </summary>
        private readonly Func<IAttentionViewModel> attentionViewModelCreator;

        public AttentionDlgService(Func<IAttentionViewModel> attentionViewModelCreator)
        {
            this.attentionViewModelCreator = attentionViewModelCreator;
        }

        public AttentionDlgService() {}

        public void ShowAttentionDialog(string message, string title = "Error", string advice = null, string application = null, string parameters = null, 
            uint errorCode = 0, bool canRetry = false, bool isCritical = false, Exception exception = null, Window window = null)
        {
            // Without an explicit window, the application's main window is the candidate owner.
            if (window is null)
            {
                window = Application.Current.MainWindow;
            }

            IAttentionViewModel attentionViewModel = attentionViewModelCreator();
            attentionViewModel.Message = message;
            attentionViewModel.Title = title;
            attentionViewModel.IsCritical = isCritical;
            attentionViewModel.ErrorCode = errorCode;
            attentionViewModel.Parameters = parameters;
            attentionViewModel.Application = application;
            attentionViewModel.Advice = advice;
            attentionViewModel.Exception = exception;
            attentionViewModel.CanRetry = canRetry;

            // A window that is not yet loaded cannot serve as owner. In that case the dialog has
            // no owner and is centered on the screen instead.
            Attention dlg = new Attention
            {
                DataContext = attentionViewModel,
                WindowStartupLocation = window.IsLoaded ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
                Owner = window.IsLoaded ? window : null
            };

            dlg.ShowDialog();
        }

        public void ShowAttentionDialog(DetailException exception)
        { 
            // The inner exception, not the DetailException itself, is shown as the exception, and
            // the owner falls back to the main window.
            ShowAttentionDialog(exception.Message, exception.Title, exception.Advice, exception.Application, exception.Parameters, exception.ErrorCode, exception.CanRetry, exception.IsCritical, exception.InnerException);
        }

        public virtual void ShowAttentionMessage(string message, Exception exception, AccessHintViewModel accessHintViewModel)
        {

            try
            {
                // With no exception, no dialog is shown.
                if (exception is null)
                {
                    return;
                }

                Window window = Application.Current.MainWindow;

                // The close and copy commands come from the access hint view model, so closing and
                // copying behave as it defines. The title is fixed.
                IAttentionViewModel attentionViewModel = new AttentionViewModel
                {
                    CloseCommand = accessHintViewModel.CloseCommand,
                    CopyCommand = accessHintViewModel.CopyCommand,
                    Message = message,
                    Exception = exception,
                    Title = "DalroTo Self Service cannot be started"
                };

                Attention dlg = new Attention
                {
                    DataContext = attentionViewModel,
                    WindowStartupLocation = window.IsLoaded ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
                    Owner = window.IsLoaded ? window : null
                };
                
                dlg.ShowDialog();
            }
            catch (Exception)
            {

                throw new Exception("exception == null");
            }

        }

    }
}
