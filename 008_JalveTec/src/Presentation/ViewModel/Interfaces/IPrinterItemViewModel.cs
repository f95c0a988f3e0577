/*
 * Per-printer view model contract combining display and capability data, state flags, the
 * underlying PrinterModel, its IPrinterStatus and an IChangeManager of IPrinterChange, with
 * commands to make the printer default, open it, select it, show its access hint and remove it.
 */
using JalveTec.Manager.Interfaces;
using JalveTec.Model;
using JalveTec.Model.Interfaces;

namespace JalveTec.Presentation.ViewModel.Interfaces
{
    public interface IPrinterItemViewModel : IViewModelBase, IPrinterPatchThroughActions, IReqPrnItemAction, IReqPrnListAction
    {
        INavViewModel NavViewModel { get; }
        ICfgViewModel CfgViewModel { get; }
        /// <summary>
        /// IsSelected and IsDefault are the only properties declared settable here; every other
        /// property is read-only.
        /// </summary>
        bool IsSelected { get; set; }
        string Comment { get; }
        bool IsAccessible { get; } // applicable for grouping policy (reading permission)
        bool IsColor { get; }
        bool IsDefault { get; set; }
        bool IsDuplex { get; }
        bool IsLocal { get; }
        bool IsNew { get; }
        string Location { get; }
        string Group { get; }
        string SessionPrinterName { get; }
        string SessionPrinterNameForDisplay { get; }
        bool HasProposed { get; } // session printer name has been reset
        bool HasWaiting { get; } // task has been spawned to perform requested software action
        bool HasChanging { get; } // SSR write access in progress
        /// <summary>
        /// IsInTransition sits beside HasProposed, HasWaiting and HasChanging, and how these flags
        /// combine is left to the implementation.
        /// </summary>
        bool IsInTransition { get; }
        bool IsValidating { get; }
        EntryMode EntryMode { get; }
        string TargetPrinterName { get; }
        /// <summary>
        /// Inner exposes a PrinterModel, the same type that the inherited Update and Unselect
        /// methods receive in collections.
        /// </summary>
        PrinterModel Inner { get; }
        IPrinterStatus Status { get; }
        IChangeManager<IPrinterChange> Change { get; }
        /// <summary>
        /// The commands use the fully qualified System.Windows.Input.ICommand because this file has
        /// no using directive for that namespace.
        /// </summary>
        System.Windows.Input.ICommand MakeDefaultCommand { get; }
        System.Windows.Input.ICommand OpenPrinterCommand { get; }
        System.Windows.Input.ICommand SelectCommand { get; }
        System.Windows.Input.ICommand ShowAccessHintCommand { get; }
        System.Windows.Input.ICommand RemoveCommand { get; }
        bool IsFailed { get; }
    }
}
