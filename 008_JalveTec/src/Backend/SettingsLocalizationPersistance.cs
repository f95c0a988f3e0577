/*
 * Keeps the user-interface language. A culture saved in the application settings wins; when the
 * settings hold the invariant culture, the language code from the registry backend is mapped to a
 * neutral culture instead. Setting the language saves it immediately.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JalveTec.Backend.Interfaces;
using JalveTec.Properties;

namespace JalveTec.Backend
{
    public class SettingsLocalizationPersistance : ILocalizationPersistance
    {
        private readonly IDalroToRegistryBackend backend;

        public SettingsLocalizationPersistance(IDalroToRegistryBackend backend)
        {
            this.backend = backend;
        }

        /// <summary>
        /// Leaves backend null; the getter touches backend only when the settings hold the
        /// invariant culture.
        /// </summary>
        public SettingsLocalizationPersistance()
        {
            
        }
        public CultureInfo Language
        {
            get
            {
                var localSettingsCulture = Settings.Default.Language;
                if (localSettingsCulture.LCID != CultureInfo.InvariantCulture.LCID)
                {
                    return localSettingsCulture;
                }
                // For example, a LANG value of "fra" matches "FRA" case-insensitively and gives
                // "fr". "ENU", the default, and any unmapped code fall through to "en".
                var fallback = this.backend.GetValue(string.Empty, "LANG", "ENU");
                var mapping = new[]
                { 
                    new KeyValuePair<string, string>("DEU", "de"),
                    new KeyValuePair<string, string>("FRA", "fr"),
                    new KeyValuePair<string, string>("ESN", "es"),
                };

                return new CultureInfo(mapping.Where(p => string.Equals(p.Key, fallback, System.StringComparison.InvariantCultureIgnoreCase))
                        .Select(p => p.Value)
                        .SingleOrDefault() ?? "en");
            }
            set
            {
                Settings.Default.Language = value;
                Settings.Default.Save();
            }
        }
    }
}
