/*
 * Shows the access hint dialog modally for a printer name, at most once per service instance
 * unless force is passed.
 */
using System.ComponentModel.Design;
using System.Windows;
using JalveTec.Presentation.Views;
using JalveTec.Presentation.ViewModel.Interfaces;
using JalveTec.Services.Interfaces;

namespace JalveTec.Services
{
    public class AccessHintService : IAccessHintService
    {
        private readonly IAccessHintViewModel viewModel;
        private bool wasAlreadyShown;

        public AccessHintService(IAccessHintViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public void ShowAccessHintDialog(string printerName, bool force = false)
        {
            if (wasAlreadyShown && !force) return;

            // One view model instance serves every dialog; its Printer is overwritten each time.
            viewModel.Printer = printerName;
            var dialog = new AccessHint
            {
                DataContext = viewModel
            };
            dialog.ShowDialog();
            // Set only after ShowDialog returns, that is after the dialog has closed.
            wasAlreadyShown = true;
        }
    }

}
