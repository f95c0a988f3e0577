/*
 * Shows a printer-access warning whose text is the localized PRINTER_ACCESS_WARN_DESC string for
 * the current printer. Its copy command puts a second localized string, PRINTER_ACCESS_WARN_ADMN,
 * for the same printer on the clipboard.
 */
using System.Windows;
using System.Windows.Input;
using JalveTec.Presentation.Commands;
using JalveTec.Presentation.ViewModel.Interfaces;
using JalveTec.Services.Interfaces;

namespace JalveTec.Presentation.ViewModel {
    public class AccessHintViewModel : ViewModelBase, IAccessHintViewModel
    {
        private readonly ILocalizationService localizationService;
        private string printer;

        public AccessHintViewModel(ILocalizationService localizationService)
        {
            this.localizationService = localizationService;

            CopyCommand = new RelayCommand(ExecuteCopyCommand);
            CloseCommand = new RelayCommand<object>(ExecuteCloseCommand);
        }

        public ICommand CloseCommand { get; set; }
        public ICommand CopyCommand { get; set; }

        public string Printer {
            get { return this.printer; }
            set {
                if (value == this.printer)
                    return;
                this.printer = value;
                this.OnPropertyChanged(nameof(this.Printer));
                // Message has no backing field and is computed from Printer, so its change must be
                // announced here for bindings to refresh it.
                this.OnPropertyChanged(nameof(this.Message));
            }
        }

        public string Message => this.localizationService.GetLocalizedString("PRINTER_ACCESS_WARN_DESC", this.Printer);

        /// <summary>
        /// The command parameter must be the Window to close, because the cast throws for any other
        /// object.
        /// </summary>
        private void ExecuteCloseCommand(object o)
        {
            ((Window)o).Close();
        }

        private void ExecuteCopyCommand()
        {
            Clipboard.SetText(this.localizationService.GetLocalizedString("PRINTER_ACCESS_WARN_ADMN", this.Printer));
        }
    }
}
