/*
 * Fills a printer group view model with sample values so views bound to a group have data: a long
 * name, an expanded state, its own printer list mock, a filter mock and fixed counts. The
 * operations and collection refresh methods all throw; only properties and callback slots are
 * usable. The group list mock builds its groups from this type and overrides some of these values
 * through object initializers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;
using JalveTec.Model;
using JalveTec.Presentation.ViewModel.Interfaces;

namespace JalveTec.Presentation.ViewModel.Mocks
{
    [ExcludeFromCodeCoverage]
    public class MockPrinterGroupItemViewModel : ViewModelBase, IPrinterGroupItemViewModel
    {
        /// <summary>
        /// Object initializer values are applied after this body, so they replace whatever is set
        /// here. The list and view source created here are discarded when a caller passes its own.
        /// </summary>
        public MockPrinterGroupItemViewModel()
        {
            Name = "關於線上圖書館上有（宋）王應麟 1819年刊本，還有香港中文大學《三字經釋句》版本，但不知此版本源於關於線上圖書館上有（宋）王應麟 1819年刊本，還有香港中文大學《三字經釋句》版本，但不知此版本源於";
            IsExpanded = true;
            PrinterList = new MockPrinterListViewModel();
            // This view source has no Source, so it shows nothing until one is assigned.
            PrinterCollectionViewSource = new CollectionViewSource();
            FltViewModel = new MockFltViewModel();
            // Counts are unsigned: 3 found of 8 in total with 1 selected; Weight is not set and
            // stays 0.
            Found = 3;
            Total = 8;
            Selected = 1;
        }

        public string Name { get; set; }

        public bool IsExpanded { get; set; }

        public IPrinterListViewModel PrinterList { get; set; }

        public void Accept()
        {
            throw new NotImplementedException();
        }

        public void Cancel()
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

        public CollectionViewSource PrinterCollectionViewSource { get; set; }
        public IFltViewModel FltViewModel { get; set; }

        public bool IsValidating { get; set; }

        public void UpdatePerViewPrinterCollection()
        {
            throw new NotImplementedException();
        }

        public void UpdateFilteredPrinterCollection()
        {
            throw new NotImplementedException();
        }

        public EventHandler<PrnListAction> RequestPrnListAction { get; set; }

        public EventHandler<PrnItemAction> RequestPrnItemAction { get; set; }

        public EventHandler<IPrinterItemViewModel> PrinterItemSelectionChangeAction { get; set; }

        public uint Weight { get; set; }

        public uint Total { get; set; }

        public uint Selected { get; set; }

        public uint Found { get; set; }


        public EventHandler<PrinterGroupItemDelta> PrinterDelta { get; set; }
    }
}
