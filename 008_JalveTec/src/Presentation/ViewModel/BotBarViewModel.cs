/*
 * Takes the action, configuration and navigation view models at construction and exposes each one
 * unchanged through a read-only property, so a bottom-bar view can bind to their commands and
 * state through this single object.
 */
using JetBrains.Annotations;
using JalveTec.Model;
using JalveTec.Presentation.Commands;
using JalveTec.Presentation.Localization;
using JalveTec.Presentation.ViewModel.Interfaces;

namespace JalveTec.Presentation.ViewModel {
    public class BotBarViewModel : ViewModelBase, IBotBarViewModel {
        private readonly IActViewModel actViewModel;
        private readonly ICfgViewModel cfgViewModel;
        private readonly INavViewModel navViewModel;

        public BotBarViewModel(
            IActViewModel actViewModel,
            ICfgViewModel cfgViewModel,
            INavViewModel navViewModel)  {

            this.actViewModel = actViewModel;
            this.cfgViewModel = cfgViewModel;
            this.navViewModel = navViewModel;
        }

        public IActViewModel ActViewModel => this.actViewModel;
        public ICfgViewModel CfgViewModel => this.cfgViewModel;
        public INavViewModel NavViewModel => this.navViewModel;
    }
}
