/*
 * Manages the UI language through WPFLocalizeExtension. It offers five cultures, applies the saved
 * language at startup and resolves keys into strings in the current culture. Every change goes
 * through SetLocale, which moves a regional culture to its parent, stores it and applies it to
 * LocalizeDictionary. SetLocale then raises change notification for SelectedLanguage. The
 * parameterless constructor sets up neither persistence nor the provider, so SetLocale needs an
 * instance built with the other one.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JalveTec.Backend.Interfaces;
using JalveTec.Presentation.Localization;
using JalveTec.Presentation.ViewModel.Interfaces;
using JalveTec.Services.Interfaces;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;
using WPFLocalizeExtension.Providers;

namespace JalveTec.Services
{
    public class LocalizationService : JalveTec.Presentation.ViewModel.ViewModelBase, ILocalizationService
    {
        private readonly ILocalizationPersistance localizationPersistence;

        public IList<CultureInfo> SupportedLanguages { get; private set; }

        public CultureInfo SelectedLanguage
        {
            // Reads the live dictionary culture, not the persisted value.
            get => LocalizeDictionary.Instance.Culture;
            set => SetLocale(value);
        }

        public LocalizationService(ILocalizationPersistance localizationPersistence)
        {
            // Matches tags exactly, so regional cultures such as de-DE are left out.
            SupportedLanguages = CultureInfo.GetCultures(CultureTypes.AllCultures)
                .Where(c => c.IetfLanguageTag.Equals("de") ||
                            c.IetfLanguageTag.Equals("en") ||
                            c.IetfLanguageTag.Equals("es") ||
                            c.IetfLanguageTag.Equals("fr") ||
                            c.IetfLanguageTag.Equals("it")).ToList();
            this.localizationPersistence = localizationPersistence;
            // Resources are looked up in Localization.Translations of the JalveTec assembly. This
            // provider must be in place before SetLocale runs.
            ResxLocalizationProvider.Instance.FallbackAssembly = "JalveTec";
            ResxLocalizationProvider.Instance.FallbackDictionary = "Localization.Translations";
            LocalizeDictionary.Instance.DefaultProvider = ResxLocalizationProvider.Instance;
            SetLocale(this.localizationPersistence.Language);
        }

        public LocalizationService()
        {
        }

        public string GetLocalizedString(string key)
        {
            var binding = new LocExtension(key);
            // LocExtension resolves the key in the dictionary's current culture.
            binding.ResolveLocalizedValue(out string localizedValue);
            return localizedValue;
        }

        public string GetLocalizedString(string key, params object[] parameters)
        {
            // The localized text is a format template; placeholders such as {0} are filled from
            // parameters in order.
            return string.Format(GetLocalizedString(key), parameters);
        }

        public void SetLocale(string locale)
        {
            // CultureInfo.GetCultureInfo throws CultureNotFoundException for an unknown name.
            SetLocale(CultureInfo.GetCultureInfo(locale));
        }

        public void SetLocale(CultureInfo culture)
        {
            // Regional cultures move one level up: de-AT becomes de. A neutral culture such as de
            // has the invariant culture as parent and stays as it is.
            var effectiveCulture = culture.Parent.LCID != CultureInfo.InvariantCulture.LCID ? culture.Parent : culture;
            localizationPersistence.Language = effectiveCulture;
            LocalizeDictionary.Instance.Culture = effectiveCulture;
            // Lets bindings on SelectedLanguage pick up the change.
            OnPropertyChanged("SelectedLanguage");
        }
    }
}
