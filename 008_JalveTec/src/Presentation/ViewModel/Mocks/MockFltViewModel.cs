/*
 * Supplies filter view model state: a preset sample filter text, an empty filter list, and two
 * commands whose getters throw.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using JalveTec.Model;
using JalveTec.Presentation.ViewModel.Interfaces;


namespace JalveTec.Presentation.ViewModel.Mocks
{
    [ExcludeFromCodeCoverage]
    public class MockFltViewModel : ViewModelBase, IFltViewModel
    {
        public MockFltViewModel()
        {
            Filter = "Phas0r";
        }

        public string Filter { get; set; }

        public ICommand LeaveFilterCommand { get { throw new System.NotImplementedException(); } }

        public ICommand ClearFilterCommand { get { throw new System.NotImplementedException(); } }

        /// <summary>
        /// Each read builds a new empty collection, so items added through one read are gone on the
        /// next.
        /// </summary>
        public RangedObservableCollection<FltItemViewModel> Filters { get { return new RangedObservableCollection<FltItemViewModel>(); } }
    }
}
