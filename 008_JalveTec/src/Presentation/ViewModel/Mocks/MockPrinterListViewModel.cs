/*
 * Provides a printer list with three printer item mocks. Each item starts from the item mock's
 * constructor values and then gets its own target and session names, colour flag and group. The
 * first two share one group and the third has another. Command getters and the four operations
 * throw, and IsValidating always reads false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using JalveTec.Model;
using JalveTec.Presentation.ViewModel.Interfaces;
using JalveTec.Presentation.ViewModel.Mocks;


namespace JalveTec.Presentation.ViewModel.Mocks
{
    [ExcludeFromCodeCoverage]
    public class MockPrinterListViewModel : ViewModelBase, IPrinterListViewModel
    {

        public MockPrinterListViewModel()
        {
            // The initializers set SessionPrinterName after the item constructor has already
            // copied its sample name into SessionPrinterNameForDisplay, so the display name
            // differs from the session name set here.
            Printers = new RangedObservableCollection<IPrinterItemViewModel> {
                new MockPrinterItemViewModel()
                    {
                        TargetPrinterName = "marten",
                        SessionPrinterName = "marten",
                        IsColor = false,
                        Group = "Springfield, Example Street 1a, OG 5"
                    },
                new MockPrinterItemViewModel()
                    {
                        TargetPrinterName = "leif",
                        SessionPrinterName = "leif",
                        IsColor = true,
                        Group = "Springfield, Example Street 1a, OG 5"
                    },
                new MockPrinterItemViewModel()
                    {
                        TargetPrinterName = "sigurd",
                        SessionPrinterName = "sigurd",
                        IsColor = true,
                        Group = "Springfield, Example Street 1b, OG 6"
                    }
            };
        }

        public ICommand AcceptCommand
        {
            get { throw new NotImplementedException(); }
        }

        public ICommand CancelCommand
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The group list mock points each group's view source at this collection.
        /// </summary>
        public RangedObservableCollection<IPrinterItemViewModel> Printers { get; set; }

        public bool IsValidating { get; }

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

        public EventHandler<PrnListAction> RequestPrnListAction { get; set; }

        public EventHandler<PrnItemAction> RequestPrnItemAction { get; set; }

    }


}
