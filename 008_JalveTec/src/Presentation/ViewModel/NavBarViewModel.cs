/*
 * Hands the navigation and configuration view models to the navigation bar through get-only
 * properties set once in the constructor.
 */
using JalveTec.Presentation.ViewModel.Interfaces;

namespace JalveTec.Presentation.ViewModel {
	public class NavBarViewModel : ViewModelBase, INavBarViewModel {
        public NavBarViewModel(INavViewModel navViewModel,
            ICfgViewModel cfgViewModel) {
            this.NavViewModel = navViewModel;
            this.CfgViewModel = cfgViewModel;
        }

        public INavViewModel NavViewModel { get; }

        public ICfgViewModel CfgViewModel { get; }
    }
}
