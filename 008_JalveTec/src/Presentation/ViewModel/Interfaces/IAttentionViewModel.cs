/*
 * Attention dialog contract holding the message, title, advice, application, parameters, error
 * code and exception to show, plus copy, close and retry commands.
 */
using System;
using System.Windows.Input;

namespace JalveTec.Presentation.ViewModel.Interfaces
{
    public interface IAttentionViewModel : IViewModelBase
    {
        ICommand CopyCommand { get; set; }
        ICommand CloseCommand { get; set; }
        /// <summary>
        /// RetryCommand is get-only, while CanRetry is a separate settable flag.
        /// </summary>
        ICommand RetryCommand { get; }
        bool CanRetry { get; set; }
        bool IsCritical { get; set; }
        string Message { get; set; }
        string Title { get; set; }
        string Advice { get; set; }
        string Application { get; set; }
        string Parameters { get; set; }
        uint ErrorCode { get; set; }
        Exception Exception { get; set; }
    }
}
