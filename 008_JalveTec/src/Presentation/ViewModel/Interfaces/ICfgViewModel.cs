/*
 * Settings contract with a settable Language chosen from Languages, self-service and grouping
 * flags, a MaxSelectedPrinters limit, close button and server name display options, and a Version
 * string.
 */
using System.Collections.Generic;
using System.Globalization;

namespace JalveTec.Presentation.ViewModel.Interfaces
{
    public interface ICfgViewModel : IViewModelBase
    {
        CultureInfo Language { get; set; }
        IEnumerable<CultureInfo> Languages { get; }
        bool IsSelfServiceEnabled { get; }
        bool IsGroupingEnabled { get; }
        uint MaxSelectedPrinters { get; }
        bool ShowCloseButton { get; }
        bool HidePrintserverNames { get; }
        string Version { get; }
    }
}
