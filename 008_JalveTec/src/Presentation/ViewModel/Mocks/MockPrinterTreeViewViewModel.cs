/*
 * Composes a tree view model from a two-group list mock, navigation on the selection page and
 * configuration with grouping on; the filter and expanded-group properties stay null. With those
 * values the close button converter returns Visible and the list head converter returns Collapsed.
 */
using System.Diagnostics.CodeAnalysis;
using JalveTec.Presentation.ViewModel.Interfaces;

namespace JalveTec.Presentation.ViewModel.Mocks
{
    [ExcludeFromCodeCoverage]
    public class MockPrinterTreeViewViewModel : ViewModelBase, IPrinterTreeViewViewModel
    {
        public MockPrinterTreeViewViewModel()
        {
            PrinterGroupListViewModel = new MockPrinterGroupListViewModel();
            // This navigation instance is separate from the one inside the group list mock, so
            // changing the page on one leaves the other as is.
            NavViewModel = new MockNavViewModel()
            {
                Current = Pages.Selection
            };
            CfgViewModel = new MockCfgViewModel()
            {
                IsGroupingEnabled = true
            };
        }

        public INavViewModel NavViewModel { get; set; }

        public ICfgViewModel CfgViewModel { get; set; }

        public IFltViewModel FltViewModel { get; set; }

        public IPrinterGroupListViewModel PrinterGroupListViewModel { get; set; }

        public IPrinterGroupItemViewModel ExpandedTreeViewModel { get; set; }

    }
}
