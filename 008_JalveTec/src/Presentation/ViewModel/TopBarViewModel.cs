/*
 * Gives the top bar access to the configuration, navigation and action view models. It exposes the
 * instances received in the constructor through read-only properties and adds no state or behavior
 * of its own.
 */
using JalveTec.Presentation.ViewModel.Interfaces;

namespace JalveTec.Presentation.ViewModel
{
    public class TopBarViewModel : ViewModelBase, ITopBarViewModel {
        private readonly ICfgViewModel cfgViewModel;
        private readonly INavViewModel navViewModel;
        private readonly IActViewModel actViewModel;

        public TopBarViewModel(ICfgViewModel cfgViewModel,
            INavViewModel navViewModel,
            IActViewModel actViewModel) 
        {
            this.cfgViewModel = cfgViewModel;
            this.navViewModel = navViewModel;
            this.actViewModel = actViewModel;
        }

        public ICfgViewModel CfgViewModel {
            get { return this.cfgViewModel; }
        }

        public INavViewModel NavViewModel {
            get { return this.navViewModel; }
        }

        public IActViewModel ActViewModel {
            get { return this.actViewModel; }
        }

    }
}
