/*
 * Represents one filter choice with a display label and a category, plus four shared instances for
 * duplex, color, grayscale and an empty filter. FilterIcon classifies the raw filter text. Label
 * and Category both branch on that result: known property filters get translated captions in the
 * properties category. Text that FromString reports as None is treated as a recent entry, which is
 * labelled by its own text.
 */
using JalveTec.Presentation.Converter.Helpers;
using JalveTec.Presentation.Localization;
using JalveTec.Presentation.ViewModel;

namespace JalveTec.Model
{
    public class FltItemViewModel : ViewModelBase
    {
        public static readonly FltItemViewModel FilterDuplex = new FltItemViewModel("is:duplex");
        public static readonly FltItemViewModel FilterColor = new FltItemViewModel("is:color");
        public static readonly FltItemViewModel FilterGrayscale = new FltItemViewModel("is:grayscale");
        public static readonly FltItemViewModel FilterNothing = new FltItemViewModel("");

        public FltItemViewModel(string filter)
        {
            Filter = filter;
        }

        public string Label
        {
            get
            {
                // Blank or whitespace filters show the placeholder before FilterIcon is consulted.
                if (string.IsNullOrWhiteSpace(Filter)) return Translations.APP_PLACEHOLDER_EMPTY;
                switch (FilterIcon)
                {
                    case FilterType.IconColor:
                        return Translations.PRINTER_ITEM_LABEL_COLOR_CAPT;
                    case FilterType.IconGrayscale:
                        return Translations.PRINTER_ITEM_LABEL_MONO_CAPT;
                    case FilterType.IconDuplex:
                        return Translations.PRINTER_ITEM_LABEL_DUPLEX_CAPT;
                    // IconRecent and any other type fall through to the raw filter text, so a
                    // recent entry is labelled by what was typed.
                    default:
                        return Filter;
                }
            }
        }

        public string Filter { get; }

        public string Category
        {
            get
            {
                if (FilterIcon == FilterType.IconRecent) return Translations.FILTER_CATEGORY_RECENT;
                return Translations.FILTER_CATEGORY_PROPERTIES;
            }
        }

        /// <summary>
        /// None is remapped to IconRecent, so any text FromString does not recognize counts as a
        /// recent entry; Category depends on this mapping.
        /// </summary>
        public FilterType FilterIcon => Filter.FromString() == FilterType.None ? FilterType.IconRecent : Filter.FromString();

        /// <summary>
        /// String conversion yields the query text, not the translated label.
        /// </summary>
        public override string ToString()
        {
            return Filter;
        }
    }
}
