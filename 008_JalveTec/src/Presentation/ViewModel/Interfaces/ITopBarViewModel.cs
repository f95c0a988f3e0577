/*
 * Bar view model contract that exposes CfgViewModel, NavViewModel and ActViewModel.
 */
namespace JalveTec.Presentation.ViewModel.Interfaces
{
    public interface ITopBarViewModel : IViewModelBase
    {
        ICfgViewModel CfgViewModel { get; }
        INavViewModel NavViewModel { get; }
        IActViewModel ActViewModel { get; }
    }
}
