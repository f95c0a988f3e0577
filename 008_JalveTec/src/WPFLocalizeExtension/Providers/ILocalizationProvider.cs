using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;

namespace WPFLocalizeExtension.Providers
{
    /// <summary>
    /// Events
    /// </summary>
    internal delegate void ProviderChangedEventHandler(object sender, ProviderChangedEventArgs args);
    /// <summary>
    /// Raised with the error details when the provider fails.
    /// </summary>
    internal delegate void ProviderErrorEventHandler(object sender, ProviderErrorEventArgs args);
    internal delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs args);

    /// <summary>
    /// Base class of all providers that can be added/removed with the ResourceManager
    /// </summary>
    internal interface ILocalizationProvider
    {
        /// <summary>
        /// Builds a fully qualified key for a key and its target.
        /// </summary>
        FullyQualifiedResourceKeyBase GetFullyQualifiedResourceKey(string key, DependencyObject target);

        /// <summary>
        /// Looks up the value for the key and target in the given culture.
        /// </summary>
        object GetLocalizedObject(string key, DependencyObject target, CultureInfo culture);

        /// <summary>
        /// List of Cultures, available by this key
        /// </summary>
        ObservableCollection<CultureInfo> AvailableCultures { get; }

        /// <summary>
        /// StronglyTyped Event
        /// </summary>
        event ProviderChangedEventHandler ProviderChanged;

        /// <summary>
        /// Event when any error occurs within the provider
        /// </summary>
        event ProviderErrorEventHandler ProviderError;

        /// <summary>
        /// StronglyTyped Event
        /// </summary>
        event ValueChangedEventHandler ValueChanged;
    }
}
