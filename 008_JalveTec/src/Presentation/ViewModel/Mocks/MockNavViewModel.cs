/*
 * Keeps the current page in a settable property and exposes a navigation callback slot; the
 * page-switch command getter throws.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using JalveTec.Presentation.ViewModel.Interfaces;

namespace JalveTec.Presentation.ViewModel.Mocks
{
    [ExcludeFromCodeCoverage]
    public class MockNavViewModel : ViewModelBase, INavViewModel
    {
        public MockNavViewModel()
        {
            // Object initializers run after this constructor, so callers that set Current, for
            // example to the selection page, override this summary default.
            Current = Pages.Summary;
        }

        public Pages Current { get; set; }

        public ICommand SwitchToPageCommand
        {
            get { throw new NotImplementedException(); }
        }

        public EventHandler<Navigation> Navigated {get; set;}
    }
}
