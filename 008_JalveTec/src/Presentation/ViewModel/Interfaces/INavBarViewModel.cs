/*
 * Bar view model contract that exposes NavViewModel and CfgViewModel.
 */
namespace JalveTec.Presentation.ViewModel.Interfaces
{
    public interface INavBarViewModel : IViewModelBase
    {
        INavViewModel NavViewModel { get; }
        ICfgViewModel CfgViewModel { get; }
    }
}
