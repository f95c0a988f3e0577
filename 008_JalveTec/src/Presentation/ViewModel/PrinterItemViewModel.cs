/*
 * Each item pairs the backend's PrinterModel (Inner) with a ChangeManager that tracks the
 * selection, and a parent list drives it through Update, Unselect, Accept and Cancel. The user's
 * choice is read from and written to Change.Intended and mirrored into Inner.IsSelected, so the
 * model and the manager agree after each step. Item commands do no work here; they raise
 * RequestPrnItemAction or RequestPrnListAction for the owner to handle. Property changes of the
 * manager are re-raised as this item's own, so bindings follow the transition state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using JalveTec.Backend.Interfaces;
using JalveTec.Manager;
using JalveTec.Manager.Interfaces;
using JalveTec.Model;
using JalveTec.Model.Interfaces;
using JalveTec.Presentation.Commands;
using JalveTec.Presentation.Events;
using JalveTec.Presentation.ViewModel.Interfaces;
using JalveTec.Services.Interfaces;
using static CheckPrinterAccessBackend.WinSpool;

namespace JalveTec.Presentation.ViewModel
{
    /// <summary>
    /// One printer of a group. Its selection goes through a change manager: proposed by the user,
    /// waiting once accepted, changing while it is applied, current once the backend reports it.
    /// </summary>
    public class PrinterItemViewModel : ViewModelBase, IPrinterItemViewModel
    {
        private readonly ICheckPrinterAccessBackend accessBackend;
        private readonly IAccessHintService accessHintService;
        private readonly IEventAggregator eventAggregator;
        private bool isAccessible = true;

        public PrinterItemViewModel(PrinterModel model, INavViewModel navViewModel, ICfgViewModel cfgViewModel,
            ICheckPrinterAccessBackend accessBackend, IAccessHintService accessHintService, IEventAggregator eventAggregator)
        {
            Inner = model;
            NavViewModel = navViewModel;
            CfgViewModel = cfgViewModel;
            this.accessBackend = accessBackend;
            this.accessHintService = accessHintService;
            this.eventAggregator = eventAggregator;
            // The manager starts from the model's selection, so a new item shows no pending
            // change.
            Change = new ChangeManager<IPrinterChange>(new PrinterChange { IsSelected = model.IsSelected });
            ((ChangeManager<IPrinterChange>)Change).PropertyChanged += (s, a) =>
            {
                OnPropertyChanged(a.PropertyName);
                OnPropertyChanged(nameof(IsInTransition));
            };
            MakeDefaultCommand = new RelayCommand(() => RequestPrnItemAction?.Invoke(this, PrnItemAction.Default));
            OpenPrinterCommand = new RelayCommand(() => RequestPrnItemAction?.Invoke(this, PrnItemAction.Properties));
            // Clearing the selection first goes through the IsSelected setter, so the selection
            // count is updated before the removal request reaches the owner.
            RemoveCommand = new RelayCommand(() =>
            {
                IsSelected = false;
                eventAggregator?.PublishOnCurrentThreadAsync(new PrinterRemovedEvent());
                RequestPrnItemAction?.Invoke(this, PrnItemAction.Remove);
            });
            SelectCommand = new RelayCommand(() => IsSelected = !IsSelected);
            ShowAccessHintCommand = new RelayCommand(() => accessHintService.ShowAccessHintDialog(SessionPrinterName, true));
            // Runs without being awaited; IsAccessible stays true until the check fails.
            CheckAccess();
        }

        public INavViewModel NavViewModel { get; }
        public ICfgViewModel CfgViewModel { get; }
        public PrinterModel Inner { get; private set; }
        public IPrinterStatus Status => Inner;
        public IChangeManager<IPrinterChange> Change { get; }

        public bool IsSelected
        {
            // Reads the intended selection, not Inner, so a choice still waiting for the backend
            // already shows as selected.
            get => Change.Intended.IsSelected;
            set
            {
                // Setting the same value proposes no change and raises no notification or count
                // update.
                if (value == IsSelected)
                    return;
                Change.Value = new PrinterChange { IsSelected = value };
                Inner.IsSelected = value;
                OnPropertyChanged(nameof(IsSelected));
                // Only the owner counts the selection; the item just asks for a recount.
                RequestPrnListAction?.Invoke(this, PrnListAction.UpdateSelectionCount);
            }
        }

        public string Comment => Inner.Comment;
        public bool IsAccessible => isAccessible;
        public bool IsColor => Inner.IsColor;
        public bool IsDefault { get => Inner.IsDefault; set => Inner.IsDefault = value; }
        public bool IsDuplex => Inner.IsDuplex;
        /// <summary>
        /// Only LocCur entries count as local.
        /// </summary>
        public bool IsLocal => Inner.EntryMode == EntryMode.LocCur;
        public bool IsNew => Inner.IsNew;
        public string Location => Inner.Location;
        public string Group => Inner.Group;
        public string SessionPrinterName => Inner.SessionPrinterName;

        /// <summary>"\\server\printer" is shown as "printer" when the print server names are hidden.</summary>
        public string SessionPrinterNameForDisplay => CfgViewModel != null && CfgViewModel.HidePrintserverNames && SessionPrinterName != null && SessionPrinterName.StartsWith(@"\\")
            ? SessionPrinterName.Substring(SessionPrinterName.LastIndexOf('\\') + 1) : SessionPrinterName;

        public bool HasProposed => Change.HasProposed;
        public bool HasWaiting => Change.HasWaiting;
        public bool HasChanging => Change.HasChanging;
        /// <summary>
        /// True from acceptance until the backend reports the change, that is while waiting or
        /// changing, but not while only proposed.
        /// </summary>
        public bool IsInTransition => HasWaiting || HasChanging;
        public bool IsValidating => HasProposed;
        public EntryMode EntryMode => Inner.EntryMode;
        public string TargetPrinterName => Inner.TargetPrinterName;
        public bool IsFailed => Inner.IsFailed;

        public ICommand MakeDefaultCommand { get; }
        public ICommand OpenPrinterCommand { get; }
        public ICommand SelectCommand { get; }
        public ICommand ShowAccessHintCommand { get; }
        public ICommand RemoveCommand { get; }

        /// <summary>
        /// These are delegate properties rather than events; the list attaches with +=, which reads
        /// the delegate, combines it and writes it back through the setter.
        /// </summary>
        public EventHandler<PrnItemAction> RequestPrnItemAction { get; set; }
        public EventHandler<PrnListAction> RequestPrnListAction { get; set; }

        public void Accept() => Change.AcceptProposed();

        public void Cancel()
        {
            Change.CancelProposed();
            // After the proposal is dropped, the model is set back to the intended selection, and
            // bindings are told it may have changed.
            Inner.IsSelected = Change.Intended.IsSelected;
            OnPropertyChanged(nameof(IsSelected));
        }

        /// <summary>The backend's state of this printer becomes current.</summary>
        public void Update(ICollection<PrinterModel> updatePrinters)
        {
            // The list passes a one-element collection; an empty one makes First throw.
            var model = updatePrinters.First();
            // Kept to compare with the selection once the backend's state is applied.
            var intended = Change.Intended.IsSelected;
            Change.AcceptAsCurrent(new PrinterChange { IsSelected = model.IsSelected });
            Inner = model;
            // The new model comes from the backend, so its selection is overwritten with the
            // manager's intended value to keep the two in step.
            Inner.IsSelected = Change.Intended.IsSelected;
            // Replacing Inner can change every model-backed property, so all bindings are
            // refreshed at once.
            ReevaluateAllProperties();
            // Example: intended true, backend reports false and Intended becomes false, so the
            // list recounts; if nothing changed, no recount is asked for.
            if (intended != IsSelected)
                RequestPrnListAction?.Invoke(this, PrnListAction.UpdateSelectionCount);
        }

        public void Unselect(ICollection<PrinterModel> unselectPrinters)
        {
            // Unselected becomes the current state directly, without passing through proposed or
            // waiting.
            Change.AcceptAsCurrent(new PrinterChange { IsSelected = false });
            Inner.IsSelected = false;
            OnPropertyChanged(nameof(IsSelected));
        }

        private async void CheckAccess()
        {
            // Without a backend or a printer name no check runs and the printer stays accessible.
            if (accessBackend == null || SessionPrinterName == null)
                return;
            try
            {
                // Only an exception counts as no access; a call that completes leaves IsAccessible
                // as it is, and nothing here sets it back to true.
                await accessBackend.CheckAccess(SessionPrinterName, AccessMask.PrinterAccessUse);
            }
            catch (Exception)
            {
                isAccessible = false;
                OnPropertyChanged(nameof(IsAccessible));
            }
        }
    }
}
