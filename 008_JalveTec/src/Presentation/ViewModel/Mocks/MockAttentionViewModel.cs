/*
 * Supplies an IAttentionViewModel filled with fixed sample text, so views bound to that interface
 * have content to show without real error data. The constructor sets only CanRetry, Title, Message
 * and Advice; every other property keeps its default (null, false or zero) until a caller assigns
 * it.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using JalveTec.Presentation.ViewModel.Interfaces;

namespace JalveTec.Presentation.ViewModel.Mocks {
    [ExcludeFromCodeCoverage]
    public class MockAttentionViewModel : ViewModelBase, IAttentionViewModel {
        public MockAttentionViewModel() {
            CanRetry = true;
            Title = "Critical Fatal User Error";
            Message = "This is where I ll tell you what was your fault.";
            Advice = "And this is where i explain to you why it was your fault... and maybe how to avoid it.";
        }

        public ICommand CopyCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        /// <summary>
        /// With no setter and no initializer, this stays null for the object's whole lifetime.
        /// </summary>
        public ICommand RetryCommand { get; }
        public bool CanRetry { get; set; }
        public bool IsCritical { get; set; }
        public string Message { get; set; }
        public string Title { get; set; }
        public string Advice { get; set; }
        public string Application { get; set; }
        public string Parameters { get; set; }
        public uint ErrorCode { get; set; }
        public System.Exception Exception { get; set; }
    }
}
