/*
 * Exposes a navigation mock, starting on the summary page, and a configuration mock, both fixed
 * once the object is built.
 */
using System.Diagnostics.CodeAnalysis;
using JalveTec.Presentation.ViewModel.Interfaces;
using JalveTec.Presentation.ViewModel.Mocks;

namespace JalveTec.Presentation.ViewModel.Mocks
{
    [ExcludeFromCodeCoverage]
    public class MockMainViewModel : ViewModelBase, IMainViewModel
    {
        public INavViewModel NavViewModel => navViewModel;
        INavViewModel navViewModel = new MockNavViewModel();
        public ICfgViewModel CfgViewModel { get; } = new MockCfgViewModel();

    }
}
