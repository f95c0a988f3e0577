/*
 * Filter contract with a settable Filter text, commands to leave or clear it, and a ranged
 * observable collection of FltItemViewModel entries.
 */
using System.Windows.Input;
using JalveTec.Model;

namespace JalveTec.Presentation.ViewModel.Interfaces
{
    public interface IFltViewModel : IViewModelBase
    {
        string Filter { get; set; }

        ICommand LeaveFilterCommand { get; }

        ICommand ClearFilterCommand { get; }

        RangedObservableCollection<FltItemViewModel> Filters { get; }
    }
}
