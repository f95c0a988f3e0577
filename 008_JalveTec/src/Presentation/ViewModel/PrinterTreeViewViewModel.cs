/*
 * Gathers the printer group list, configuration, navigation and filter view models given to the
 * constructor and exposes them as read-only properties, so a tree view can bind to all of them
 * through this single object.
 */
namespace JalveTec.Presentation.ViewModel
{
    using Interfaces;

    public class PrinterTreeViewViewModel :
        ViewModelBase,
        IPrinterTreeViewViewModel
    {
        private readonly ICfgViewModel cfgViewModel;
        private readonly IPrinterGroupListViewModel printerGroupListViewModel;
        private readonly INavViewModel navViewModel;
        private readonly IFltViewModel fltViewModel;

        public PrinterTreeViewViewModel(
            IPrinterGroupListViewModel printerGroupListViewModel,
            ICfgViewModel cfgViewModel,
            INavViewModel navViewModel,
            IFltViewModel fltViewModel)
        {
            this.printerGroupListViewModel = printerGroupListViewModel;
            this.cfgViewModel = cfgViewModel;
            this.navViewModel = navViewModel;
            this.fltViewModel = fltViewModel;
        }

        public INavViewModel NavViewModel
        {
            get
            {
                return this.navViewModel;
            }
        }

        public ICfgViewModel CfgViewModel
        {
            get
            {
                return this.cfgViewModel;
            }
        }

        public IFltViewModel FltViewModel
        {
            get
            {
                return this.fltViewModel;
            }
        }

        public IPrinterGroupListViewModel PrinterGroupListViewModel
        {
            get
            {
                return this.printerGroupListViewModel;
            }
        }
        
        /// <summary>
        /// Holds the group view model the tree currently treats as expanded. It is assigned from
        /// outside, and because it is an auto-property it raises no property-change notification.
        /// </summary>
        public IPrinterGroupItemViewModel ExpandedTreeViewModel { get; set; }
    }
}
