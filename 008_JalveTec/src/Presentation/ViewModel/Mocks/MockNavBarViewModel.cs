/*
 * Pairs a navigation mock and a configuration mock for the navigation bar.
 */
using System.Diagnostics.CodeAnalysis;
using JalveTec.Presentation.ViewModel.Interfaces;

namespace JalveTec.Presentation.ViewModel.Mocks
{
    [ExcludeFromCodeCoverage]
    public class MockNavBarViewModel : ViewModelBase, INavBarViewModel
    {
        /// <summary>
        /// Get-only properties can only be assigned here, so both children stay fixed after
        /// construction.
        /// </summary>
        public MockNavBarViewModel()
        {
            NavViewModel = new MockNavViewModel();

            CfgViewModel = new MockCfgViewModel();
        }

        public INavViewModel NavViewModel { get; }

        public ICfgViewModel CfgViewModel { get; }
    }
}
