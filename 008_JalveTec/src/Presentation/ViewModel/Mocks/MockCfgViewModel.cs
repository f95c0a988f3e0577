/*
 * Holds configuration values as plain settable properties with no logic. All start at their type
 * defaults (null culture and language list, false flags, zero limit) except the close-button flag,
 * which starts true.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using JalveTec.Presentation.ViewModel.Interfaces;

namespace JalveTec.Presentation.ViewModel.Mocks
{
    [ExcludeFromCodeCoverage]
    public class MockCfgViewModel : ViewModelBase, ICfgViewModel
    {
        public CultureInfo Language { get; set; }
        public IEnumerable<CultureInfo> Languages { get; set; }
        public bool IsSelfServiceEnabled { get; set; }
        public bool IsGroupingEnabled { get; set; }
        public bool HidePrintserverNames { get; set; }
        public uint MaxSelectedPrinters { get; set; }
        public string Version { get; set; }
        public bool ShowCloseButton { get; set; } = true;
    }
}
