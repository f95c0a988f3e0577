/*
 * Bar view model contract that exposes ActViewModel, CfgViewModel and NavViewModel.
 */
namespace JalveTec.Presentation.ViewModel.Interfaces
{
    public interface IBotBarViewModel : IViewModelBase
    {
        IActViewModel ActViewModel { get; }
        ICfgViewModel CfgViewModel { get; }
        INavViewModel NavViewModel { get; }
    }
}
