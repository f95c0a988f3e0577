/*
 * Tracks the current page and raises Navigated with the source and destination pages whenever
 * SwitchToPageCommand changes it. The Current getter can report a different page from the stored
 * one. With self-service disabled it shows ServiceDisabled unless About is selected. During the
 * first run it shows Loading while the loading view model is working.
 */
using System;
using System.Windows.Input;
using JalveTec.Presentation.Commands;
using JalveTec.Presentation.ViewModel.Interfaces;

namespace JalveTec.Presentation.ViewModel {
	public class NavViewModel : ViewModelBase, INavViewModel {

        private Pages current;
        private readonly ICfgViewModel cfgViewModel;
        private readonly ILoadingViewModel loadingViewModel;
        private bool isFirstRun = true;

        public NavViewModel(ICfgViewModel cfgViewModel, ILoadingViewModel loadingViewModel) {
            this.cfgViewModel = cfgViewModel;
            this.loadingViewModel = loadingViewModel;
            // When IsWorking changes, all properties are re-evaluated, so bindings re-read Current
            // and can move off the Loading page.
            this.loadingViewModel.PropertyChanged += (sender, args) => {
                if (args.PropertyName == nameof(this.loadingViewModel.IsWorking))
                    this.ReevaluateAllProperties();
            };
            this.SwitchToPageCommand = new SwitchToPageCommand(p => this.Current = p);
        }

        public ICommand SwitchToPageCommand { get; }

        public Pages Current {
            get {
                // The getter itself clears isFirstRun, so once Current is read while not loading,
                // or with self-service disabled, Loading is never reported again.
                if (!this.cfgViewModel.IsSelfServiceEnabled) {
                    this.isFirstRun = false;
                    if (this.current != Pages.About)
                        return Pages.ServiceDisabled;
                }

                if (this.isFirstRun && this.loadingViewModel.IsWorking)
                    return Pages.Loading;
                
                this.isFirstRun = false;
                return this.current;
            }
            private set {
                if (value == this.current)
                    return;

                // The old page is captured before assignment so that Navigated reports it as the
                // source.
                var src = this.current;
                this.current = value;
                this.OnPropertyChanged(nameof(this.Current));
                this.OnNavigation(src, this.current);
            }
        }

        public EventHandler<Navigation> Navigated { get; set; }

        private void OnNavigation(Pages src, Pages dst) {
            this.Navigated?.Invoke(this, new Navigation(src, dst));
        }
    }
}
