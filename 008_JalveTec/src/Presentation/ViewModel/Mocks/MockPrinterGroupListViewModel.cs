/*
 * Builds a two-group sample list for views that show grouped printers. Each group gets its own
 * printer list mock, and its collection view source is pointed at that list's printers, so both
 * groups show the same three sample items. A separate view source wraps the group collection,
 * navigation starts on the selection page, and the methods all throw.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;
using JalveTec.Model;
using JalveTec.Presentation.ViewModel.Interfaces;
using JalveTec.Presentation.ViewModel.Mocks;

namespace JalveTec.Presentation.ViewModel.Mocks
{
    [ExcludeFromCodeCoverage]
    public class MockPrinterGroupListViewModel : ViewModelBase, IPrinterGroupListViewModel
    {
        public MockPrinterGroupListViewModel()
        {
            MockPrinterListViewModel printerList1 = new MockPrinterListViewModel();
            MockPrinterListViewModel printerList2 = new MockPrinterListViewModel();

            // The first group keeps its constructor name and expanded state; the second is renamed
            // and collapsed. Each group's constructor first builds its own list and view source,
            // which these initializers replace.
            Groups = new RangedObservableCollection<IPrinterGroupItemViewModel>
            {
                new MockPrinterGroupItemViewModel
                {
                    PrinterList = printerList1,
                    PrinterCollectionViewSource = new CollectionViewSource{Source = printerList1.Printers}
                },
                new MockPrinterGroupItemViewModel
                {
                    Name = "Springfield, Example Street 1a OG6",
                    PrinterList = printerList2,
                    IsExpanded = false,
                    PrinterCollectionViewSource = new CollectionViewSource{Source = printerList2.Printers}
                }
            };
            // Source captures the Groups instance at this moment, so assigning a new collection to
            // Groups later leaves this view source on the old one.
            GroupCollectionViewSource = new CollectionViewSource
            {
                Source = Groups
            };
            NavViewModel = new MockNavViewModel { Current = Pages.Selection };
            Found = 63;
        }

        public RangedObservableCollection<IPrinterGroupItemViewModel> Groups { get; set; }

        public void Cancel()
        {
            throw new NotImplementedException();
        }

        public void Accept()
        {
            throw new NotImplementedException();
        }

        public void Update(ICollection<PrinterModel> updatePrinters)
        {
            throw new NotImplementedException();
        }

        public void Unselect(ICollection<PrinterModel> unselectPrinters)
        {
            throw new NotImplementedException();
        }

        public ICollection<IPrinterItemViewModel> GetPrinterModels()
        {
            throw new NotImplementedException();
        }

        public void UpdateVisibilePrinters()
        {
            throw new NotImplementedException();
        }

        public CollectionViewSource GroupCollectionViewSource { get; set; }

        public INavViewModel NavViewModel { get; set; }

        public uint Total { get; set; }

        public uint Found { get; set; }

        public uint Selected { get; set; }

        /// <summary>
        /// Get-only with no initializer, so it always reads false.
        /// </summary>
        public bool IsValidating
        {
            get;
        }

        public EventHandler<PrnItemAction> RequestPrnItemAction { get; set; }

        public EventHandler<PrnListAction> RequestPrnListAction { get; set; }
    }
}
