/*
 * Access hint dialog contract with a settable Printer name, a read-only Message, and close and
 * copy commands.
 */
using System.Windows.Input;

namespace JalveTec.Presentation.ViewModel.Interfaces
{
    public interface IAccessHintViewModel : IViewModelBase
    {
        ICommand CloseCommand { get; }
        ICommand CopyCommand { get; }
        string Printer { get; set; }
        string Message { get; }
    }
}
