/*
 * Manages one named printer group. It takes the printers of a shared printer list and narrows them
 * in two stages: first by the current navigation view into a per-view array, then by the search
 * filter into an observable collection shown through a sorted CollectionViewSource. The Total,
 * Selected and Found counts raise PrinterDelta with their new and previous values, then
 * PropertyChanged. Events from the printer list are forwarded to this group's handlers or answered
 * by recounting or rebuilding. UpdateFilteredPrinterCollection searches only the per-view array,
 * so UpdatePerViewPrinterCollection must run first for the results to reflect the current view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using JalveTec.Extensions;
using JalveTec.Model;
using JalveTec.Presentation.ViewModel.Interfaces;

namespace JalveTec.Presentation.ViewModel
{
    public class PrinterGroupItemViewModel : ViewModelBase, IPrinterGroupItemViewModel
    {
        #region constructor

        [Localizable(false)]
        public PrinterGroupItemViewModel(string name, IPrinterListViewModel printerList, INavViewModel navViewModel, IFltViewModel fltViewModel)
        {
            this.name = name;
            this.printerList = printerList;
            this.navViewModel = navViewModel;
            this.fltViewModel = fltViewModel;
            // The view wraps the filtered collection itself, so adds and removes there appear in
            // the view already sorted by SessionPrinterName.
            printerCollectionViewSource.Source = filteredPrinters;
            printerCollectionViewSource.SortDescriptions.Add(new SortDescription("SessionPrinterName", System.ComponentModel.ListSortDirection.Ascending));
            // Runs last because the handlers it attaches read printerList, which is assigned
            // above.
            WireUpEvents();
        }

        #endregion
        #region fields

        private readonly IFltViewModel fltViewModel;
        /// <summary>
        /// Holds the printers that pass both the view predicate and the search filter, and is the
        /// view's source. UpdateFilteredPrinterCollection edits it one item at a time on the
        /// dispatcher, and UpdatePerViewPrinterCollection clears it.
        /// </summary>
        private readonly RangedObservableCollection<IPrinterItemViewModel> filteredPrinters = new RangedObservableCollection<IPrinterItemViewModel>();
        /// <summary>
        /// Serializes runs of UpdateFilteredPrinterCollection, so that two diffs are never computed
        /// against the same collection state at once.
        /// </summary>
        private readonly object lockObj = new object();
        private readonly string name;
        private readonly INavViewModel navViewModel;
        private readonly IPrinterListViewModel printerList;
        private readonly CollectionViewSource printerCollectionViewSource = new CollectionViewSource();
        private uint found;
        private bool isExpanded;
        private uint selected;
        private uint total;

        #endregion
        #region properties

        public string Name => name;

        /// <summary>
        /// Ranks groups for ordering using an invariant-culture name match: a group named
        /// SpecialGroupName.Local gets 2, SpecialGroupName.Default gets 1, and every other group
        /// gets 0.
        /// </summary>
        public uint Weight
        {
            get
            {
                if (string.Equals(Name, SpecialGroupName.Local, StringComparison.InvariantCulture))
                    return 2;
                if (string.Equals(Name, SpecialGroupName.Default, StringComparison.InvariantCulture))
                    return 1;
                return 0;
            }
        }

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                if (isExpanded == value)
                    return;
                isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        public CollectionViewSource PrinterCollectionViewSource => printerCollectionViewSource;
        #endregion
        #region delegating methods

        public void Accept()
        {
            printerList.Accept();
        }

        public void Cancel()
        {
            printerList.Cancel();
        }

        public void Update(ICollection<PrinterModel> updatePrinters)
        {
            printerList.Update(updatePrinters);
        }

        public void Unselect(ICollection<PrinterModel> unselectPrinters)
        {
            printerList.Unselect(unselectPrinters);
        }

        #endregion
        #region implementation of IPrinterPatchThroughActions

        public EventHandler<PrnListAction> RequestPrnListAction { get; set; }
        public EventHandler<PrnItemAction> RequestPrnItemAction { get; set; }
        public EventHandler<IPrinterItemViewModel> PrinterItemSelectionChangeAction { get; set; }
        #endregion
        #region ranking related fields and properties

        /// <summary>
        /// Total, Selected and Found share one pattern. An unchanged value raises nothing;
        /// otherwise PrinterDelta fires before PropertyChanged. For example, Total going from 5 to
        /// 3 sends cur 3 and prv 5.
        /// </summary>
        public uint Total
        {
            get => total;
            private set
            {
                if (total == value)
                    return;
                var tmp = total;
                total = value;
                OnPrinterDelta(PrinterGroupItemDelta.PrinterGroupItemDeltaProperty.Total, value, tmp);
                OnPropertyChanged(nameof(Total));
            }
        }

        public uint Selected
        {
            get => selected;
            private set
            {
                if (selected == value)
                    return;
                var tmp = selected;
                selected = value;
                OnPrinterDelta(PrinterGroupItemDelta.PrinterGroupItemDeltaProperty.Selected, value, tmp);
                OnPropertyChanged(nameof(Selected));
            }
        }

        public uint Found
        {
            get => found;
            private set
            {
                if (found == value)
                    return;
                var tmp = found;
                found = value;
                OnPrinterDelta(PrinterGroupItemDelta.PrinterGroupItemDeltaProperty.Found, value, tmp);
                OnPropertyChanged(nameof(Found));
            }
        }

        // backing field for IsValidating
        private bool isValidating;
        /// <summary>
        /// Mirrors printerList.IsValidating through the handler attached in WireUpEvents.
        /// </summary>
        public bool IsValidating
        {
            get => isValidating;
            private set
            {
                if (value == isValidating)
                    return;
                isValidating = value;
                OnPropertyChanged(nameof(IsValidating));
            }
        }

        /// <summary>
        ///     Occurs when a printer delta needs to be communicated
        /// </summary>
        public EventHandler<PrinterGroupItemDelta> PrinterDelta { get; set; }
        #endregion
        private void WireUpEvents()
        {
            PrinterList.RequestPrnItemAction += OnRequestPrnItemAction;
            PrinterList.RequestPrnListAction += OnRequestPrnListAction;
            PrinterList.PropertyChanged += (sender, args) =>
            {
                // Only IsValidating changes are copied across; all other property changes on the
                // list are ignored.
                if (args.PropertyName == nameof(PrinterList.IsValidating))
                    IsValidating = printerList.IsValidating;
            };
        }

        public IFltViewModel FltViewModel => fltViewModel;

        public IPrinterListViewModel PrinterList => printerList;

        /// <summary>
        /// Starts empty, so a search run before the first per-view update finds nothing and sets
        /// Found to 0.
        /// </summary>
        private IPrinterItemViewModel[] perViewPrinters = new IPrinterItemViewModel[0];

        public void UpdatePerViewPrinterCollection()
        {
            filteredPrinters.Clear();
            // Keeps only the printers that match the navigation view's current value. Selected is
            // reset to 0 here rather than recounted from the new set.
            perViewPrinters = PrinterList.Printers.Where(p => PrinterFilterProvider.FilterBasePredicate(p, navViewModel.Current)).ToArray();
            Total = (uint) perViewPrinters.Length;
            Selected = 0;
        }

        public void UpdateFilteredPrinterCollection()
        {
            lock (lockObj)
            {
                // Searches the per-view array only, never the whole printer list.
                var searchResults = perViewPrinters.Where(p => PrinterFilterProvider.FilterMainPredicate(p, fltViewModel.Filter)).ToArray();
                // Found is set on the dispatcher thread, so its PrinterDelta and PropertyChanged
                // events are raised there.
                printerCollectionViewSource.Dispatcher.Invoke(() =>
                {
                    var cnt = searchResults.Length;
                    var retVal = (uint) cnt;
                    Found = (uint) cnt;
                    return retVal;
                });

                // Compares by reference in both directions. With filtered {A,B} and results {B,C},
                // A is removed and C is added, while B stays in place and its view position is
                // kept.
                var toRemove = filteredPrinters.WhereOtherHasNoMatchingItem(searchResults, (a, b) => ReferenceEquals(a, b)).ToArray();
                var toAdd = searchResults.WhereOtherHasNoMatchingItem(filteredPrinters, (a, b) => ReferenceEquals(a, b)).ToArray();
                // When nothing differs, the collection is left untouched and the view raises no
                // change notifications.
                if (!toRemove.Any() && !toAdd.Any())
                    return;

                // Each edit is a separate blocking dispatcher call, so the collection is changed
                // on the thread that owns the view while the lock stays held.
                foreach (var prn in toRemove)
                {
                    var cpy = prn;
                    printerCollectionViewSource.Dispatcher.Invoke(() => { filteredPrinters.Remove(cpy); });
                }

                foreach (var prn in toAdd)
                {
                    var cpy = prn;
                    printerCollectionViewSource.Dispatcher.Invoke(() => { filteredPrinters.Add(cpy); });
                }
            }
        }

        #region event handling for bulbling up events

        private void OnRequestPrnListAction(object s, PrnListAction action)
        {
            // Every PrnListAction value is handled explicitly; any other value throws.
            switch (action)
            {
                case PrnListAction.UpdateMask:
                    // The mask request passes upward with the original sender, not with this
                    // group.
                    RequestPrnListAction?.Invoke(s, action);
                    return;
                case PrnListAction.UpdateSelectionCount:
                    // Only a sender of the concrete PrinterItemViewModel type is reported as the
                    // changed item. The count is taken afterwards regardless.
                    if (s is PrinterItemViewModel current)
                        PrinterItemSelectionChangeAction?.Invoke(this, current);
                    // Counts selected printers within the current view only. For example, if three
                    // per-view printers are selected, Selected becomes 3 and a delta is raised if
                    // that differs from before.
                    Selected = (uint) perViewPrinters.Count(p => p.IsSelected);
                    return;
                case PrnListAction.UpdateBase:
                    // Rebuilds the per-view set, which resets Total and sets Selected back to 0.
                    UpdatePerViewPrinterCollection();
                    return;
                default:
                    throw new ArgumentOutOfRangeException(nameof(action), action, null);
            }
        }

        private void OnRequestPrnItemAction(object s, PrnItemAction e)
        {
            // Item actions pass through unchanged, keeping the original sender.
            RequestPrnItemAction?.Invoke(s, e);
        }

        /// <summary>
        ///     Raise delta event.
        /// </summary>
        /// <param name="property">The property that changed</param>
        /// <param name="cur">The current value</param>
        /// <param name="prv">The previous value</param>
        private void OnPrinterDelta(PrinterGroupItemDelta.PrinterGroupItemDeltaProperty property, uint cur, uint prv)
        {
            // The property tag lets a single subscriber tell which of the three counts changed.
            PrinterDelta?.Invoke(this, new PrinterGroupItemDelta(property, cur, prv));
        }

        #endregion
    }
}
