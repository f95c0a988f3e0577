/*
 * View model contract exposing accept, cancel, reload, update and close commands, plus the
 * read-only IsValidating and IsWorking flags.
 */
using System.Windows.Input;

namespace JalveTec.Presentation.ViewModel.Interfaces
{
    public interface IActViewModel : IViewModelBase
    {
        ICommand AcceptCommand { get; }
        ICommand CancelCommand { get; }
        ICommand ReloadCommand { get; }
        ICommand UpdateCommand { get; }
        ICommand CloseCommand { get; }
        bool IsValidating { get; }
        bool IsWorking { get; }
    }
}
