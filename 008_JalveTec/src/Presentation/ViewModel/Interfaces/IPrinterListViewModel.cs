/*
 * Printer list contract that keeps item view models in a ranged observable collection and exposes
 * an IsValidating flag.
 */
namespace JalveTec.Presentation.ViewModel.Interfaces
{
    public interface IPrinterListViewModel : IViewModelBase, IPrinterPatchThroughActions, IReqPrnListAction, IReqPrnItemAction
    {
        RangedObservableCollection<IPrinterItemViewModel> Printers { get; }
        bool IsValidating { get; }
    }
}
