// Stand-in for the WPFLocalizeExtension library (not served by any registry): localized texts from a
// resx dictionary for code (LocExtension.ResolveLocalizedValue) and XAML ({lex:Loc KEY}), in the
// culture of LocalizeDictionary; XAML targets follow its changes.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Providers;

[assembly: XmlnsDefinition("http://wpflocalizeextension.codeplex.com", "WPFLocalizeExtension.Extensions")]

namespace WPFLocalizeExtension.Providers
{
    public interface ILocalizationProvider
    {
        object GetLocalizedObject(string key, CultureInfo culture);
    }

    /// <summary>Looks keys up in the resources of FallbackAssembly whose name ends with FallbackDictionary.</summary>
    public class ResxLocalizationProvider : ILocalizationProvider
    {
        public static ResxLocalizationProvider Instance { get; } = new ResxLocalizationProvider();

        public string FallbackAssembly { get; set; }
        public string FallbackDictionary { get; set; }

        public object GetLocalizedObject(string key, CultureInfo culture)
        {
            var assembly = Assembly.Load(FallbackAssembly);
            var name = assembly.GetManifestResourceNames().First(n => n.EndsWith("." + FallbackDictionary + ".resources"));
            return new ResourceManager(name.Substring(0, name.Length - ".resources".Length), assembly).GetObject(key, culture);
        }
    }
}

namespace WPFLocalizeExtension.Engine
{
    public sealed class LocalizeDictionary : INotifyPropertyChanged
    {
        private CultureInfo culture = Thread.CurrentThread.CurrentUICulture;

        public static LocalizeDictionary Instance { get; } = new LocalizeDictionary();

        public event PropertyChangedEventHandler PropertyChanged;

        public ILocalizationProvider DefaultProvider { get; set; }

        public CultureInfo Culture
        {
            get => culture;
            set
            {
                culture = value;
                Thread.CurrentThread.CurrentUICulture = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Culture)));
            }
        }
    }
}

namespace WPFLocalizeExtension.Extensions
{
    /// <summary>The text of a key in the current culture ("" when the key is unknown).</summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class LocExtension : MarkupExtension
    {
        public LocExtension() { }

        public LocExtension(string key) { Key = key; }

        [ConstructorArgument("key")]
        public string Key { get; set; }

        public bool ResolveLocalizedValue<T>(out T value)
        {
            var dictionary = LocalizeDictionary.Instance;
            var found = dictionary.DefaultProvider?.GetLocalizedObject(Key, dictionary.Culture);
            value = found is T typed ? typed : default(T);
            return found is T;
        }

        /// <summary>
        /// The text now; on a dependency property also the text of each later culture of
        /// LocalizeDictionary, as the library keeps its targets up to date (held weakly).
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (serviceProvider?.GetService(typeof(IProvideValueTarget)) is IProvideValueTarget target
                && target.TargetObject is DependencyObject element && target.TargetProperty is DependencyProperty property)
            {
                var weak = new WeakReference<DependencyObject>(element);
                PropertyChangedEventHandler update = null;
                update = (sender, args) =>
                {
                    if (weak.TryGetTarget(out var alive))
                        alive.Dispatcher.BeginInvoke((Action)(() => alive.SetValue(property, Text())));
                    else
                        LocalizeDictionary.Instance.PropertyChanged -= update;
                };
                LocalizeDictionary.Instance.PropertyChanged += update;
            }
            return Text();
        }

        private string Text()
        {
            return ResolveLocalizedValue(out string text) ? text : string.Empty;
        }
    }
}
