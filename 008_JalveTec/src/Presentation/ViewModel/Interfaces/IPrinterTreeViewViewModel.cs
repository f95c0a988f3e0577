/*
 * Tree view contract that exposes NavViewModel, CfgViewModel, FltViewModel and
 * PrinterGroupListViewModel, plus a settable ExpandedTreeViewModel group item.
 */
namespace JalveTec.Presentation.ViewModel.Interfaces
{
    public interface IPrinterTreeViewViewModel : IViewModelBase
    {
        INavViewModel NavViewModel { get; }
        ICfgViewModel CfgViewModel { get; }
        IFltViewModel FltViewModel { get; }
        IPrinterGroupListViewModel PrinterGroupListViewModel { get; }
        IPrinterGroupItemViewModel ExpandedTreeViewModel { get; set; }
    }
}
