/*
 * Group list contract that keeps groups in a ranged observable collection with a view source,
 * exposes Total, Found and Selected counts, and returns printer item view models through
 * GetPrinterModels; it also inherits the accept, cancel, update and unselect patch-through methods
 * and the item and list action request handlers.
 */
using System.Collections.Generic;
using System.Windows.Data;

namespace JalveTec.Presentation.ViewModel.Interfaces
{
    public interface IPrinterGroupListViewModel : IViewModelBase, IPrinterPatchThroughActions, IReqPrnItemAction, IReqPrnListAction
    {
        RangedObservableCollection<IPrinterGroupItemViewModel> Groups { get; }
        CollectionViewSource GroupCollectionViewSource { get; }
        INavViewModel NavViewModel { get; }
        uint Total { get; }
        uint Found { get; }
        uint Selected { get; }
        ICollection<IPrinterItemViewModel> GetPrinterModels();
        void UpdateVisibilePrinters(); // make printers unselectable if maximum number of printers has been selected
        bool IsValidating { get; }
    }
}
