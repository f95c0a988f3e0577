/*
 * Provides an app bar view model built from the mock action and navigation view models. Those
 * children are created by property initializers and can be replaced; the three window command
 * getters throw on access.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using JalveTec.Presentation.ViewModel.Interfaces;


namespace JalveTec.Presentation.ViewModel.Mocks
{
    [ExcludeFromCodeCoverage]
    public class MockAppBarViewModel : ViewModelBase, IAppBarViewModel
    {

        public IActViewModel ActViewModel { get; set; } = new MockActViewModel();

        public ICommand WindowShutdownCommand
        {
            get { throw new NotImplementedException(); }
        }

        public ICommand WindowMinimizeCommand
        {
            get { throw new NotImplementedException(); }
        }

        public ICommand WindowMaximizeCommand
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The navigation mock starts on the summary page.
        /// </summary>
        public INavViewModel NavViewModel { get; set; } = new MockNavViewModel();
    }
}
