/*
 * Gives the app bar access to the action and navigation view models, and creates the window
 * minimize, maximize and shutdown commands once, exposing them through get-only properties.
 */
using System.Windows.Input;
using JalveTec.Presentation.Commands;
using JalveTec.Presentation.ViewModel.Interfaces;

namespace JalveTec.Presentation.ViewModel {
    public class AppBarViewModel : ViewModelBase, IAppBarViewModel {

        private readonly IActViewModel actViewModel;
        private readonly INavViewModel navViewModel;

        public AppBarViewModel(IActViewModel actViewModel, INavViewModel navViewModel) {
            this.actViewModel = actViewModel;
            this.navViewModel = navViewModel;
            // The window commands are created without any of the injected view models, so they
            // work independently of them.
            this.WindowMinimizeCommand = new WindowMinimizeCommand();
			this.WindowMaximizeCommand = new WindowMaximizeCommand();
			this.WindowShutdownCommand = new WindowShutdownCommand();
        }

        public IActViewModel ActViewModel {
            get { return actViewModel; }
        }

        public INavViewModel NavViewModel {
            get { return navViewModel; }
        }

        public ICommand WindowShutdownCommand { get; }

		public ICommand WindowMinimizeCommand { get; }

		public ICommand WindowMaximizeCommand { get; }
	}
}
