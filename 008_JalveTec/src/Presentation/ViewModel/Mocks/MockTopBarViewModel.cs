/*
 * Gives the top bar three independent mocks: navigation on the summary page, configuration with
 * grouping off and the close button flag on, and action state.
 */
using System.Diagnostics.CodeAnalysis;
using JalveTec.Presentation.ViewModel.Interfaces;

namespace JalveTec.Presentation.ViewModel.Mocks
{
    [ExcludeFromCodeCoverage]
    public class MockTopBarViewModel : ViewModelBase, ITopBarViewModel
    {
        public INavViewModel NavViewModel { get; set; } = new MockNavViewModel();

        public ICfgViewModel CfgViewModel { get; set; } = new MockCfgViewModel();

        public IActViewModel ActViewModel { get; set; } = new MockActViewModel();

    }
}
