/*
 * Manages the printer groups shown in a tree, keeps running counts of total, selected and found
 * printers across all groups, and exposes the groups sorted and filtered for binding. Update
 * spreads incoming printer models over named groups, copies printers that belong to several
 * groups, creates missing groups and drops groups that received no printers. Each group reports
 * count changes as deltas, which PrinterDelta adds into the shared counters under a lock. Filter
 * changes, navigation to the Summary or Selection page, and printer-removed events re-run the
 * per-group filtering and then refresh the view.
 */
namespace JalveTec.Presentation.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows.Data;
    using Caliburn.Micro;
    using Extensions;
    using Interfaces;
    using Model;
    using JalveTec.Presentation.Events;

    public class PrinterGroupListViewModel :
        ViewModelBase,
        IPrinterGroupListViewModel, IHandle<PrinterRemovedEvent>
    {
        /// <summary>
        /// Factory that takes a group name; Update uses it to build a view model for a group it has
        /// not seen before.
        /// </summary>
        private readonly Func<string, IPrinterGroupItemViewModel> printerGroupItemCreator;
        /// <summary>
        /// Guards the read-modify-write of the three counters, since group deltas can arrive from
        /// more than one source.
        /// </summary>
        private readonly object lockObj = new object();
        /// <summary>
        /// The counters are sums over all groups, kept only by applying deltas and never recounted
        /// from scratch.
        /// </summary>
        private uint total;
        private uint selected;
        private uint found;

        private bool isValidating;

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [SuppressMessage("csharpsquid", "S1699",
            Justification = "Virtual call in constructor is preferred.")]
        [Localizable(false)]
        public PrinterGroupListViewModel(
            Func<string, IPrinterGroupItemViewModel> printerGroupItemCreator,
            JalveTec.Services.Interfaces.IDelayService delayService,
            INavViewModel navViewModel,
            IFltViewModel filterViewModel,
            IEventAggregator eventAggregator)
        {
            this.printerGroupItemCreator = printerGroupItemCreator;
            this.NavViewModel = navViewModel;
            // Hooked up before any group exists, so every group added later gets its event
            // handlers attached in GroupsOnCollectionChanged.
            this.Groups.RangeChanged += this.GroupsOnCollectionChanged;

            // Registers this instance so HandleAsync receives PrinterRemovedEvent messages.
            eventAggregator.Subscribe(this);
            filterViewModel.PropertyChanged += this.WhenFilterPropertyChanges;
            navViewModel.Navigated += (sender, args) =>
            {
                // Only the Summary and Selection pages rebuild each group's per-view printer set;
                // the visible printers are refiltered afterwards because the filter works on that
                // rebuilt set.
                if (new[] { Pages.Summary, Pages.Selection }.Any(p => p == args.Dst))
                {
                    this.Groups.ForEach(g => g.UpdatePerViewPrinterCollection());
                    this.UpdateVisibilePrinters();
                }
            };

            // https://msdn.microsoft.com/en-us/library/ff645128.aspx
            this.GroupCollectionViewSource = new CollectionViewSource
            {
                Source = this.Groups,

                // Sort the groups by weight first and then by name.
                SortDescriptions =
                {
                    new SortDescription(
                        nameof(IPrinterGroupItemViewModel.Weight), ListSortDirection.Ascending),

                    new SortDescription(
                        nameof(IPrinterGroupItemViewModel.Name), ListSortDirection.Ascending)
                }
            };

            // Hides a group that has no printers, or whose printers all fail the filter; for
            // example, a group with Total 3 and Found 0 is hidden. Items that are not group view
            // models are rejected.
            this.GroupCollectionViewSource.Filter += (sender, args) =>
            {
                if (!(args.Item is IPrinterGroupItemViewModel p))
                {
                    args.Accepted = false;
                    return;
                }

                args.Accepted = p.Total > 0 && p.Found != 0;
            };
        }

        public RangedObservableCollection<IPrinterGroupItemViewModel> Groups { get; } = new RangedObservableCollection<IPrinterGroupItemViewModel>();

        public System.Threading.Tasks.Task HandleAsync(PrinterRemovedEvent message, System.Threading.CancellationToken cancellationToken)
        {
            // The work is synchronous, so the method returns an already completed task.
            this.UpdateVisibilePrinters();
            return System.Threading.Tasks.Task.CompletedTask;
        }

        private void WhenFilterPropertyChanges(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only when the sender is the concrete FltViewModel type.
            if (sender is FltViewModel)
            {
                this.UpdateVisibilePrinters();
            }
        }

        public void UpdateVisibilePrinters()
        {
            // Groups recompute their filtered printers first, because the Refresh that follows
            // re-runs the view filter, which reads each group's Found count.
            this.Groups.ForEach(g => g.UpdateFilteredPrinterCollection());
            this.GroupCollectionViewSource.View.Refresh();
        }

        private void GroupsOnCollectionChanged(object sender, RangeChange<IPrinterGroupItemViewModel> change)
        {
                // Removed groups are unhooked first, so they stop changing the shared counters.
                foreach (var grp in change.Del)
                {
                    grp.PrinterDelta -= this.PrinterDelta;
                    grp.RequestPrnItemAction -= this.OnRequestPrnItemAction;
                    grp.RequestPrnListAction -= this.OnRequestPrnListAction;
                    grp.PrinterItemSelectionChangeAction -= this.PrinterItemSelectionChangeAction;
                }

                foreach (var grp in change.Add)
                {
                    grp.PrinterDelta += this.PrinterDelta;
                    grp.RequestPrnItemAction += this.OnRequestPrnItemAction;
                    grp.RequestPrnListAction += this.OnRequestPrnListAction;
                    grp.PrinterItemSelectionChangeAction += this.PrinterItemSelectionChangeAction;
                }
        }

        /// <summary>
        /// Applies a group's change as new = old - Prv + Cur. For example, with Total at 10 and one
        /// group going from 3 to 5 printers, Total becomes 10 - 3 + 5 = 12.
        /// </summary>
        private void PrinterDelta(object sender, PrinterGroupItemDelta deltaEvent)
        {
            lock (this.lockObj)
            {
                switch (deltaEvent.Property)
                {
                    case PrinterGroupItemDelta.PrinterGroupItemDeltaProperty.Total:
                        this.Total = this.Total - deltaEvent.Prv + deltaEvent.Cur;
                        break;
                    
                    case PrinterGroupItemDelta.PrinterGroupItemDeltaProperty.Selected:
                        this.Selected = this.Selected - deltaEvent.Prv + deltaEvent.Cur;
                        break;
                    
                    case PrinterGroupItemDelta.PrinterGroupItemDeltaProperty.Found:
                        this.Found = this.Found - deltaEvent.Prv + deltaEvent.Cur;
                        break;
                    // Delta kinds other than the three counters are ignored.
                    default:
                        break;
                }
            }
        }

        public bool IsValidating
        {
            get { return this.isValidating; }

            private set
            {
                if (value == this.isValidating)
                {
                    return;
                }

                this.isValidating = value;
                this.OnPropertyChanged("IsValidating");
            }
        }

        public void Accept()
        {
            this.Groups.ForEach(model => model.Accept());
        }

        public void Cancel()
        {
            this.Groups.ForEach(model => model.Cancel());
        }

        /// <summary>
        /// Skips copies (IsCopiedFrom set), so a printer that belongs to several groups is returned
        /// once, as its original.
        /// </summary>
        public ICollection<IPrinterItemViewModel> GetPrinterModels()
        {
            return this.Groups.SelectMany(
                g => g.PrinterList
                    .Printers
                    .Where(p => p.Status.IsCopiedFrom == null)).ToList();
        }

        public void Update(ICollection<PrinterModel> updatePrinters)
        {
            // Printers with entry mode LocCur go to the Local group. This runs before the
            // blank-group step, so a LocCur printer with an empty Group ends up in Local, not
            // Default.
            updatePrinters
                .Where(p => p.EntryMode == EntryMode.LocCur)
                .ForEach(p => p.Group = SpecialGroupName.Local);

            updatePrinters
                .Where(p => string.IsNullOrWhiteSpace(p.Group))
                .ForEach(p => p.Group = SpecialGroupName.Default);

            // A printer listed in more than one group is expanded into copies made by
            // CreatePrinterModelForGroupListItems. The originals are appended after the copies, so
            // both are grouped together below.
            var prnsToCopy = updatePrinters
                .Where(e => e.GroupList?.Count > 1)
                .SelectMany(PrinterModel.CreatePrinterModelForGroupListItems)
                .ToList();

            prnsToCopy.AddRange(updatePrinters);

            var modelsGrouped = prnsToCopy
                .GroupBy(p => p.Group);

            foreach (var modelGroup in modelsGrouped)
            {
                // SingleOrDefault throws if two groups share a name; group names stay unique
                // because this loop creates a group only when none has the name.
                var printerVm = this.Groups.SingleOrDefault(g => g.Name == modelGroup.Key);
                if (printerVm == null)
                {
                    printerVm = this.printerGroupItemCreator.Invoke(modelGroup.Key);
                    this.Groups.Add(printerVm);
                    printerVm.PrinterItemSelectionChangeAction += this.PrinterItemSelectionChangeAction;
                }

                printerVm.Update(modelGroup.ToArray());
            }

            // Any existing group whose name got no printers in this update is removed, so passing
            // an empty collection removes every group.
            var rem = this.Groups
                .Where(g => !modelsGrouped.Any(mg => mg.Key == g.Name))
                .ToArray();
            foreach (var r in rem)
            {
                this.Groups.Remove(r);
            }
        }

        public void Unselect(ICollection<PrinterModel> prns)
        {
            // Group names are not normalised here as they are in Update, so a printer with a blank
            // Group matches only a group whose name is that exact value.
            foreach (var modelGroup in prns.GroupBy(p => p.Group))
            {
                // Printers whose group does not exist are ignored.
                var printerVm = this.Groups.SingleOrDefault(g => g.Name == modelGroup.Key);
                printerVm?.Unselect(modelGroup.ToArray());
            }
        }

        public CollectionViewSource GroupCollectionViewSource { get; }
        public INavViewModel NavViewModel { get; }
        public ICfgViewModel CfgViewModel { get; }
        public EventHandler<PrnListAction> RequestPrnListAction { get; set; }

        /// <summary>
        /// Keeps selection in step between an original printer and its copies in other groups. If e
        /// is a copy, its original and every other copy of that same original take e's IsSelected.
        /// If e is an original listed in more than one group, all its copies take e's IsSelected.
        /// Any other printer changes nothing.
        /// </summary>
        private void PrinterItemSelectionChangeAction(object s, IPrinterItemViewModel e)
        {
            if (e.Status.IsCopiedFrom != null)
            {
                this.Groups.SelectMany(g => g.PrinterList.Printers.Where(p => p != e && (e.Status.IsCopiedFrom == p.Status.IsCopiedFrom || p.Status == e.Status.IsCopiedFrom)))
                    .ForEach(p => { p.IsSelected = e.IsSelected; });
                return;
            }
            else if ((e.Status.GroupList?.Count ?? 0) > 1)
            {
                this.Groups.SelectMany(g => g.PrinterList.Printers.Where(p => (p != e) && e.Status == p.Status.IsCopiedFrom))
                    .ForEach(p => { p.IsSelected = e.IsSelected; });
                return;
            }
        }

        private void OnRequestPrnListAction(object s, PrnListAction e)
        {
            // Passes a group's list-action request on, with the group as sender, to whatever
            // handler was assigned to RequestPrnListAction.
            this.RequestPrnListAction?.Invoke(s, e);
        }

        /// <summary>
        /// Total, Selected and Found can be set only through PrinterDelta, and raise
        /// PropertyChanged only when the value actually changes.
        /// </summary>
        public uint Total
        {
            get
            {
                return this.total;
            }

            private set
            {
                if (this.total == value)
                {
                    return;
                }

                this.total = value;
                this.OnPropertyChanged(nameof(this.Total));
            }
        }

        public uint Selected
        {
            get
            {
                return this.selected;
            }

            private set
            {
                if (this.selected == value)
                {
                    return;
                }

                this.selected = value;
                this.OnPropertyChanged(nameof(this.Selected));
            }
        }

        public uint Found
        {
            get
            {
                return this.found;
            }

            private set
            {
                if (this.found == value)
                {
                    return;
                }

                this.found = value;
                this.OnPropertyChanged(nameof(this.Found));
            }
        }

        public EventHandler<PrnItemAction> RequestPrnItemAction { get; set; }

        private void OnRequestPrnItemAction(object s, PrnItemAction e)
        {
            // Passes a group's item-action request on unchanged to the handler assigned to
            // RequestPrnItemAction.
            this.RequestPrnItemAction?.Invoke(s, e);
        }
    }
}
