/*
 * Provides an IBotBarViewModel whose three child view models are mock instances, each created once
 * per object by a property initializer and exposed read-only, so every access returns the same
 * instance.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using JalveTec.Presentation.ViewModel.Interfaces;

namespace JalveTec.Presentation.ViewModel.Mocks {
    [ExcludeFromCodeCoverage]
    public class MockBotBarViewModel : ViewModelBase, IBotBarViewModel {
        #region Properties

        public IActViewModel ActViewModel { get; } = new MockActViewModel();
        public ICfgViewModel CfgViewModel { get; } = new MockCfgViewModel();
        public INavViewModel NavViewModel { get; } = new MockNavViewModel();

        #endregion
    }
}
