/*
 * Localization contract with property change notification, the supported and selected cultures,
 * string lookup by key with optional parameters, and SetLocale by name or by CultureInfo.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace JalveTec.Services.Interfaces
{
    public interface ILocalizationService : INotifyPropertyChanged
    {
        IList<CultureInfo> SupportedLanguages { get; }
        CultureInfo SelectedLanguage { get; set; }

        string GetLocalizedString(string key);
        string GetLocalizedString(string key, params object[] parameters);

        void SetLocale(string locale);
        void SetLocale(CultureInfo culture);
    }
}
