/*
 * Update matches each incoming model with an existing item through
 * PrinterFilterProvider.MergeMainPredicate, creates items for models without one and drops items
 * no model matched. New items have their requests forwarded through this list's own delegates, so
 * one handler on the list sees the actions of all items. Accept, Cancel and Unselect pass through
 * to the items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalveTec.Model;
using JalveTec.Presentation.ViewModel.Interfaces;

namespace JalveTec.Presentation.ViewModel
{
    /// <summary>The printers of one group: merges the models that the backend delivers into item view models.</summary>
    public class PrinterListViewModel : ViewModelBase, IPrinterListViewModel
    {
        /// <summary>
        /// Builds the item for a model that matches no existing item.
        /// </summary>
        private readonly Func<PrinterModel, IPrinterItemViewModel> createItem;

        public PrinterListViewModel(Func<PrinterModel, IPrinterItemViewModel> createItem)
        {
            this.createItem = createItem;
        }

        public RangedObservableCollection<IPrinterItemViewModel> Printers { get; } = new RangedObservableCollection<IPrinterItemViewModel>();

        /// <summary>
        /// True while any item holds a proposed change.
        /// </summary>
        public bool IsValidating => Printers.Any(p => p.IsValidating);

        public EventHandler<PrnListAction> RequestPrnListAction { get; set; }

        public EventHandler<PrnItemAction> RequestPrnItemAction { get; set; }

        /// <summary>
        /// List&lt;T&gt;.ForEach needs a list, so the items are copied first.
        /// </summary>
        public void Accept() => Printers.ToList().ForEach(p => p.Accept());

        public void Cancel() => Printers.ToList().ForEach(p => p.Cancel());

        public void Update(ICollection<PrinterModel> updatePrinters)
        {
            // Items already matched in this pass; excluding them lets each item pair with at most
            // one model, so two equal models yield two items.
            var kept = new List<IPrinterItemViewModel>();
            foreach (var model in updatePrinters)
            {
                var item = Printers.Except(kept).FirstOrDefault(p => PrinterFilterProvider.MergeMainPredicate(p, model));
                if (item == null)
                {
                    item = createItem(model);
                    // Forwards the item's requests with the item as sender.
                    item.RequestPrnItemAction += (s, a) => RequestPrnItemAction?.Invoke(s, a);
                    item.RequestPrnListAction += (s, a) => RequestPrnListAction?.Invoke(s, a);
                    Printers.Add(item);
                }
                // The item takes its model as a one-element collection.
                item.Update(new[] { model });
                kept.Add(item);
            }
            // Example: items A and B, models B' and C: B takes B', C is created and A is removed
            // here. The copy allows removing while iterating.
            foreach (var removed in Printers.Except(kept).ToList())
                Printers.Remove(removed);
            OnPropertyChanged(nameof(IsValidating));
            RequestPrnListAction?.Invoke(this, PrnListAction.UpdateBase);
            RequestPrnListAction?.Invoke(this, PrnListAction.UpdateSelectionCount);
        }

        public void Unselect(ICollection<PrinterModel> unselectPrinters)
        {
            // An item matches when its TargetPrinterName and EntryMode equal those of any given
            // printer.
            foreach (var item in Printers.Where(p => unselectPrinters.Any(u => u.TargetPrinterName == p.TargetPrinterName && u.EntryMode == p.EntryMode)))
                item.Unselect(unselectPrinters);
            RequestPrnListAction?.Invoke(this, PrnListAction.UpdateSelectionCount);
        }
    }
}
