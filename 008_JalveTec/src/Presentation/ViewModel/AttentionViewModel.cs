/*
 * Backs an error dialog: bound properties hold the error details, and three commands act on them.
 * Copy pushes the current values into the error detail provider and places the result of Provide()
 * on the clipboard. Retry asks the printer manager to repeat its most recent action and then
 * closes the dialog. Close shuts down the whole application first when IsCritical is true.
 * IsCritical starts as true, so a dialog that never changes it ends the application when closed.
 */
using System;
using System.Windows;
using System.Windows.Input;
using JalveTec.Backend.Interfaces;
using JalveTec.Manager.Interfaces;
using JalveTec.Presentation.Commands;
using JalveTec.Presentation.ViewModel.Interfaces;

namespace JalveTec.Presentation.ViewModel {
    public class AttentionViewModel : ViewModelBase, IAttentionViewModel
    {
        private bool critical = true;
        private string advice;
        private string application;
        private uint errorCode;
        private Exception exception;
        private string message;
        private string parameters;
        private string title;
		private readonly IErrorXmlDetailProvider errorDetailProvider;
		private readonly IPrnManager prnManager;

		public AttentionViewModel(IErrorXmlDetailProvider errorDetailProvider, IPrnManager prnManager) {
            this.errorDetailProvider = errorDetailProvider;
			this.prnManager = prnManager;
			CopyCommand = new RelayCommand(ExecuteCopyCommand);
            CloseCommand = new RelayCommand<object>(ExecuteCloseCommand);
			RetryCommand = new RelayCommand<object>(ExecuteRetryCommand);
		}

        /// <summary>
        /// This constructor leaves the provider, the printer manager and all three commands null.
        /// </summary>
        public AttentionViewModel() { }

		/// <summary>
		/// Closing goes through CloseCommand with the same window parameter, so the IsCritical
		/// check in ExecuteCloseCommand applies after the retry as well.
		/// </summary>
		private void ExecuteRetryCommand(object o) {
			this.prnManager.RetryMostRecentAction();
			CloseCommand.Execute(o);
		}

		public bool IsCritical {
			get { return this.critical; }
			set {
				if (value == this.critical)
					return;

				this.critical = value;
				this.OnPropertyChanged(nameof(this.IsCritical));
			}
		}

		public ICommand CloseCommand { get; set; }
        public ICommand CopyCommand { get; set; }

        public string Message {
            get { return message; }
            set {
                if (value == this.message)
                    return;

                this.message = value;
                this.OnPropertyChanged(nameof(this.Message));
            }
        }

        public string Title {
            get { return title; }
            set {
                if (value == this.title)
                    return;

                this.title = value;
                this.OnPropertyChanged(nameof(this.Title));
            }
        }
        public string Application {
            get { return application; }
            set {
                if (value == this.application)
                    return;

                this.application = value;
                this.OnPropertyChanged(nameof(this.Application));
            }
        }
        public string Parameters {
            get { return parameters; }
            set {
                if (value == this.parameters)
                    return;

                this.parameters = value;
                this.OnPropertyChanged(nameof(this.Parameters));
            }
        }
        public uint ErrorCode {
            get { return errorCode; }
            set {
                if (value == this.errorCode)
                    return;

                this.errorCode = value;
                this.OnPropertyChanged(nameof(this.ErrorCode));
            }
        }

        /// <summary>
        /// Exception has no equality operator of its own, so == compares references here, and any
        /// different instance raises the notification even if it carries the same content.
        /// </summary>
        public Exception Exception {
            get { return exception; }
            set {
                if (value == this.exception)
                    return;

                this.exception = value;
                this.OnPropertyChanged(nameof(this.Exception));
            }
        }

        public string Advice {
            get { return advice; }
            set {
                if (value == this.advice)
                    return;

                this.advice = value;
                this.OnPropertyChanged(nameof(this.Advice));
            }
        }

        /// <summary>
        /// Shutdown is requested before the window is closed. The parameter must be a Window, or
        /// the cast throws.
        /// </summary>
        private void ExecuteCloseCommand(object o) {
            if (this.IsCritical)
                System.Windows.Application.Current.Shutdown();
            
            ((Window)o).Close();
        }

        private void ExecuteCopyCommand()
        {
            // With no provider, as after the parameterless constructor, copying does nothing.
            if (this.errorDetailProvider == null)
                return;

            // The provider's fields are overwritten on every copy, so Provide() reflects the
            // dialog's values at the moment of copying.
            this.errorDetailProvider.Application = this.Application;
            this.errorDetailProvider.ErrorCode = this.ErrorCode;
            this.errorDetailProvider.Parameters = this.Parameters;
            this.errorDetailProvider.Message = this.Message;
            this.errorDetailProvider.Exception = this.Exception;

            Clipboard.SetText(this.errorDetailProvider.Provide());
        }

		public ICommand RetryCommand { get; }

		/// <summary>
		/// CanRetry is a plain auto-property without change notification, so bindings see only the
		/// value present when they read it.
		/// </summary>
		public bool CanRetry { get; set; }
	}
}
