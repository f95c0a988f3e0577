/*
 * Stands in for the action bar's view model with fixed state. Only the two flags can be read;
 * every command getter throws on access.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using JalveTec.Presentation.ViewModel.Interfaces;


namespace JalveTec.Presentation.ViewModel.Mocks
{

    [ExcludeFromCodeCoverage]
    public class MockActViewModel : ViewModelBase, IActViewModel
    {

        public ICommand AcceptCommand
        {
            get { throw new NotImplementedException(); }
        }

        public ICommand CancelCommand
        {
            get { throw new NotImplementedException(); }
        }

        public ICommand ReloadCommand
        {
            get { throw new NotImplementedException(); }
        }

        public ICommand UpdateCommand
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The auto-property raises no change notification when set.
        /// </summary>
        public bool IsWorking { get; set; }

        /// <summary>
        /// Get-only with no initializer or assignment, so it always reads false.
        /// </summary>
        public bool IsValidating { get; }
        public ICommand CloseCommand { get { throw new NotImplementedException(); } }
    }
}
