/*
 * Composes the main window's view model from the navigation and configuration view models and
 * exposes both unchanged through read-only properties; it holds no state of its own.
 */
using JalveTec.Presentation.ViewModel.Interfaces;

namespace JalveTec.Presentation.ViewModel {
    public class MainViewModel : ViewModelBase, IMainViewModel {

        private readonly INavViewModel navViewModel;
        private readonly ICfgViewModel cfgViewModel;

        public MainViewModel(INavViewModel navViewModel,
            ICfgViewModel cfgViewModel) {

            this.navViewModel = navViewModel;
            this.cfgViewModel = cfgViewModel;
        }

        public INavViewModel NavViewModel {
            get { return navViewModel; }
        }

        public ICfgViewModel CfgViewModel {
            get { return cfgViewModel; }
        }

    }
}
