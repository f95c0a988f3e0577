/*
 * Supplies the static predicates that decide which printer items a list shows: a page-based base
 * filter, a free-text filter that also accepts icon keywords, and a match test that pairs an item
 * view model with a printer model.
 */
using System;
using JalveTec.Extensions;
using JalveTec.Presentation.Converter.Helpers;
using JalveTec.Presentation.Localization;
using JalveTec.Presentation.ViewModel.Interfaces;

namespace JalveTec.Presentation.ViewModel {
    public class PrinterFilterProvider {
        public static bool FilterBasePredicate(
            IPrinterItemViewModel p, Pages page) {

            // Summary and Loading show selected or local printers that aren't copies; any other
            // page except Selection shows nothing.
            if (page == Pages.Summary || page == Pages.Loading) {
                return (p.IsSelected || p.IsLocal) && p.Status.IsCopiedFrom == null;
            } else
            if (page == Pages.Selection) {
                // Selection shows unselected, non-local printers that are copies or have at most
                // one group entry; a null group list counts as zero.
                return (!p.IsSelected && !p.IsLocal)
                    ? (p.Status.IsCopiedFrom != null || (p.Status.GroupList?.Count ?? 0) <= 1)
                    : false;
            } else {
                return false;
            }
        }

        public static bool FilterMainPredicate(
            IPrinterItemViewModel p, string filter) {


            if (p == null)
                return false;

            if (String.IsNullOrWhiteSpace(filter))
                return true;

            // Any text match wins first. A group equal to the fixed identifier string is searched
            // by its translated default name instead.
            if (FilterTextPredicate(p.SessionPrinterName, filter) ||
                FilterTextPredicate(p.Group == "{748B62A0-4945-441E-9339-473F719061FD}" ? Translations.PRINTER_SPECIALGROUPNAME_DEFAULT : p.Group, filter) ||
                FilterTextPredicate(p.Comment, filter) ||
                FilterTextPredicate(p.Location, filter))
                return true;

            // If no text matches, the filter is read as an icon keyword; any other value hides the
            // item.
            switch (filter.FromString()) {
                case FilterType.IconColor:      return p.IsColor;
                case FilterType.IconGrayscale:  return !p.IsColor;
                case FilterType.IconDuplex:     return p.IsDuplex;
                default:                        return false;
            }
        }

        public static bool FilterTextPredicate(string text, string filter) {
            // Whitespace-only or null text never matches.
            return !(String.IsNullOrWhiteSpace(text) || false == text.Contains(filter, StringComparison.InvariantCultureIgnoreCase));
        }

        public virtual bool MergeMainPredicateTest(IPrinterItemViewModel p, Model.PrinterModel r) {
            return MergeMainPredicate(p, r);
        }

        public static bool MergeMainPredicate(
            IPrinterItemViewModel p, Model.PrinterModel r) {

            // Copy sources must be the same object, and two null sources also match.
            return r.TargetPrinterName == p.TargetPrinterName &&
                   p.EntryMode == r.EntryMode &&
                   ReferenceEquals(r.IsCopiedFrom, p.Status.IsCopiedFrom) &&
                   r.IsSelected == p.IsSelected;
        }
    }
}
