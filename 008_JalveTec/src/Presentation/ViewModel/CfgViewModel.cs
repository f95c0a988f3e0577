/*
 * Exposes settings to the UI. Language selection is delegated to the localization service, and the
 * flags are read from the registry backend. The four boolean flags are read only in BeginInit and
 * cached, so they stay false until BeginInit runs. MaxSelectedPrinters is read again on every
 * access. Any property change on the localization service re-evaluates every property here.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using JalveTec.Backend;
using JalveTec.Presentation.ViewModel.Interfaces;
using JalveTec.Services.Interfaces;

namespace JalveTec.Presentation.ViewModel {
	public class CfgViewModel : ViewModelBase, ICfgViewModel, System.ComponentModel.ISupportInitialize {

        private readonly IDalroToRegistryBackend backend;
        private readonly ILocalizationService service;
        private bool isSelfServiceEnabled;
        private bool isGroupingEnabled;
		private bool showCloseButton;
		private bool hidePrintserverNames;

        public CfgViewModel(ILocalizationService service, IDalroToRegistryBackend backend) {
            this.service = service;
            this.backend = backend;

            this.service.PropertyChanged += (sender, args) => ReevaluateAllProperties();
        }

        public CultureInfo Language {
            get { return this.service.SelectedLanguage; }
            set { this.service.SetLocale(value); }
        }

        public bool IsSelfServiceEnabled => this.isSelfServiceEnabled;

        /// <summary>
        /// Reads PrnSelLimit under JalveTec on each access, with 0 as the fallback.
        /// </summary>
        public uint MaxSelectedPrinters => (uint)this.backend.GetValue<int?>(@"JalveTec", @"PrnSelLimit", 0).Value;
        
        public bool ShowCloseButton => this.showCloseButton;

		public bool HidePrintserverNames => this.hidePrintserverNames;

		public string Version => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public IEnumerable<CultureInfo> Languages => this.service.SupportedLanguages;

        public bool IsGroupingEnabled => this.isGroupingEnabled;

        public void BeginInit() {
            // Each flag is true only when the stored value equals 1. The third argument is the
            // fallback, so self-service and the close button default to off, while grouping and
            // hiding print server names default to on.
            this.isSelfServiceEnabled = this.backend.GetValue<int?>(@"GardeRel", @"PrinterSelfService", 0) == 1;
            this.isGroupingEnabled = this.backend.GetValue<int?>(@"JalveTec", @"IsGroupingEnabled", 1) == 1;
			this.showCloseButton = this.backend.GetValue<int?>(@"JalveTec", @"ShowCloseButton", 0) == 1;
			this.hidePrintserverNames = this.backend.GetValue<int?>(@"JalveTec", @"HidePrintserverNames", 1) == 1;
		}

        public void EndInit() {
            
        }
    }
}
