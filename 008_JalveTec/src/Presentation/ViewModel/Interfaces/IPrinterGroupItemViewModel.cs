using System;
using System.Windows.Data;

namespace JalveTec.Presentation.ViewModel.Interfaces
{
    public interface IPrinterGroupItemViewModel : IViewModelBase, IPrinterPatchThroughActions, IReqPrnListAction, IReqPrnItemAction
    {
        string Name { get; }
        /// <summary>
        /// Unsigned weight of the group.
        /// </summary>
        uint Weight { get; }
        IPrinterListViewModel PrinterList { get; }
        bool IsExpanded { get; set; }
        /// <summary>
        /// Total counts before filtering, Found after, and Selected as of the last commit, so the
        /// three can differ while the user edits.
        /// </summary>
        uint Total { get; } // total number of visible printers, e.g. before filtering
        uint Selected { get; } // number of selected printers after last commit
        uint Found { get; } // total number of printers after filtering
        /// <summary>
        /// Settable delegates; assigning one replaces the previous handler rather than adding to
        /// it.
        /// </summary>
        EventHandler<PrinterGroupItemDelta> PrinterDelta { get; set; }
        EventHandler<IPrinterItemViewModel> PrinterItemSelectionChangeAction { get; set; }
        CollectionViewSource PrinterCollectionViewSource { get; }
        IFltViewModel FltViewModel { get; }
        bool IsValidating { get; }
        /// <summary>
        /// Rebuilds the uncommitted per-view list; call UpdateFilteredPrinterCollection afterwards
        /// to apply the filter.
        /// </summary>
        void UpdatePerViewPrinterCollection(); // collection of printers before committing to mask
        void UpdateFilteredPrinterCollection(); // printer collection after filtering
    }
}
