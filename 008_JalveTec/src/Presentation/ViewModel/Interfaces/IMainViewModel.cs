/*
 * Main view model contract that exposes NavViewModel and CfgViewModel.
 */
namespace JalveTec.Presentation.ViewModel.Interfaces
{
    public interface IMainViewModel : IViewModelBase
    {
        INavViewModel NavViewModel { get; }
        ICfgViewModel CfgViewModel { get; }
    }
}
