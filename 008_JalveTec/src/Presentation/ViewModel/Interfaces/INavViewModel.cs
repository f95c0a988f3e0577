/*
 * Navigation contract with the Current page, a command that switches pages, and a settable
 * Navigated handler.
 */
using System;
using System.Windows.Input;

namespace JalveTec.Presentation.ViewModel.Interfaces
{
    public interface INavViewModel : IViewModelBase
    {
        Pages Current { get; }
        ICommand SwitchToPageCommand { get; }
        EventHandler<Navigation> Navigated { get; set; }
    }
}
