/*
 * Adds nothing to Translations; every member comes from the base class.
 */
using JalveTec.Presentation.Localization;

namespace JalveTec.Presentation.LocalizationCurrent
{
    public class TranslationsCurrent : Translations
    {
    }
}
