/*
 * Bar view model that exposes ActViewModel and NavViewModel, along with commands to shut down,
 * minimize and maximize the window.
 */
using System.Windows.Input;

namespace JalveTec.Presentation.ViewModel.Interfaces
{
    public interface IAppBarViewModel : IViewModelBase
    {
        IActViewModel ActViewModel { get; }
        INavViewModel NavViewModel { get; }
        ICommand WindowShutdownCommand { get; }
        ICommand WindowMinimizeCommand { get; }
        ICommand WindowMaximizeCommand { get; }
    }
}
