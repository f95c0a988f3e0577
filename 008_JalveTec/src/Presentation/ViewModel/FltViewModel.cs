/*
 * Holds the search text and the filter choices shown to the user. The choice list is rebuilt on
 * every read of Filters: a no-filter entry, up to two recent free-text searches, then the color,
 * grayscale and duplex filters. Leaving the search box records the text as a recent search when it
 * is non-blank, not already recorded, and not recognized as a filter type. Any navigation clears
 * the search text, and a localization change re-evaluates each listed item.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using JalveTec.Presentation.Commands;
using JalveTec.Presentation.Converter.Helpers;
using JalveTec.Presentation.ViewModel.Interfaces;
using JalveTec.Model;
using JalveTec.Services.Interfaces;

namespace JalveTec.Presentation.ViewModel {
    public class FltViewModel : ViewModelBase, IFltViewModel
    {
        private string filter;
        private readonly INavViewModel navViewModel;
        private readonly ICfgViewModel cfgViewModel;
        private readonly IEnumerable<FltItemViewModel> propertyFilters = new[]
        {
            FltItemViewModel.FilterColor,
            FltItemViewModel.FilterGrayscale,
            FltItemViewModel.FilterDuplex,
        };
        /// <summary>
        /// The argument 2 is only the initial capacity; LeaveFilterAction keeps the count at two by
        /// dequeuing the oldest entry before it adds a new one.
        /// </summary>
        private readonly Queue<FltItemViewModel> recentSearchesQueue = new Queue<FltItemViewModel>(2);
        public FltViewModel(INavViewModel navViewModel, ILocalizationService locService) {
            this.navViewModel = navViewModel;

            ClearFilterCommand = new RelayCommand(ClearFilterAction);
            LeaveFilterCommand = new RelayCommand(LeaveFilterAction);

            this.navViewModel.Navigated += OnNavigated;
            locService.PropertyChanged += (sender, args) =>
            {
                foreach (var item in this.Filters)
                {
                    item.ReevaluateAllProperties();
                }
            };
        }

        private void OnNavigated(object sender, Navigation args)
        {
            ClearFilterCommand.Execute(null);
        }

        public string Filter {
            get { return filter; }
            set {
                if (value == this.filter)
                    return;

                this.filter = value;
                this.OnPropertyChanged(nameof(this.Filter));
            }
        }

        public ICommand ClearFilterCommand { get; }
        public ICommand LeaveFilterCommand { get; }

        /// <summary>
        /// Each read returns a new collection rather than a live one, so raising PropertyChanged
        /// for Filters is what makes bindings pick up new recent searches.
        /// </summary>
        public RangedObservableCollection<FltItemViewModel> Filters => GetUIItems();

        private void LeaveFilterAction() {
            var tmpFilter = this.Filter;

            if (string.IsNullOrWhiteSpace(this.Filter))
                return;
            
            if (this.recentSearchesQueue.Any(r => r.Filter == this.Filter)) 
                return;

            // Text that maps to a known filter type is not stored as a recent search.
            if (this.Filter.FromString() != FilterType.None)
                return;

            // Example: with "a" and "b" queued, leaving with "c" removes "a", and the list then
            // shows "b" before "c".
            if (this.recentSearchesQueue.Count() > 1) 
                this.recentSearchesQueue.Dequeue();

            this.recentSearchesQueue.Enqueue(new FltItemViewModel(this.Filter));
            OnPropertyChanged(nameof(Filters));
            this.Filter = tmpFilter;
        }

        private void ClearFilterAction() {
            this.Filter = string.Empty;
        }

        private RangedObservableCollection<FltItemViewModel> GetUIItems() {
            var items = new RangedObservableCollection<FltItemViewModel>();

            items.Add(FltItemViewModel.FilterNothing);

            foreach (var item in this.recentSearchesQueue.ToArray())
                items.Add(item);

            foreach (var filter in this.propertyFilters) 
                items.Add(filter);
            
            return items;
        }

    }
}
