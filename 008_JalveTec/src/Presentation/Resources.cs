/*
 * Defines resource dictionaries used from XAML. One shares each loaded dictionary per source URI
 * across instances, one is preset to the default theme, and one holds the name of the localization
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security;
using System.Windows;

using JalveTec.Infrastructure.ExceptionManagement;

namespace JalveTec.Presentation
{
    public class SharedResourceDictionary : ResourceDictionary
    {
        private static readonly Dictionary<Uri, ResourceDictionary> sharedDictionaries = new Dictionary<Uri, ResourceDictionary>();

        private Uri sourceUri;

        /// <summary>
        /// Hides the base Source. The first dictionary given a URI loads it and is cached as the
        /// shared copy, and every later one with the same URI merges that cached copy instead of
        /// loading the file again.
        /// </summary>
        public new Uri Source
        {
            get { return sourceUri; }
            set
            {
                sourceUri = value;

                if (!sharedDictionaries.ContainsKey(value))
                {
                    try
                    {
                        base.Source = value;
                    }
                    catch (Exception)
                    {
                        // In the designer a failed load is swallowed and the instance is still
                        // cached, so the designer keeps working. At run time the error propagates
                        // and nothing is cached for that URI.
                        if (!IsInDesignMode)
                        {
                            throw;
                        }
                    }

                    sharedDictionaries.Add(value, this);
                }
                else
                {
                    MergedDictionaries.Add(sharedDictionaries[value]);
                }
            }
        }

        private static bool IsInDesignMode
        {
            get { return (bool)DependencyPropertyDescriptor.FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(DependencyObject)).Metadata.DefaultValue; }
        }
    }

    internal class ThemableResourceDictionary : ResourceDictionary
    {
        public ThemableResourceDictionary()
        {
            this.Source = new Uri("pack://application:,,,/JalveTec;component/presentation/Resources/Themes/DefaultTheme.xaml", UriKind.RelativeOrAbsolute);
        }
    }

    internal class LocalizationNameProviderResourceDictionary : ResourceDictionary
    {
        public LocalizationNameProviderResourceDictionary()
        {
            // Maps the key DefaultDictionary to the name of the translations resource.
            this.Add("DefaultDictionary", "Localization.Translations");
        }
    }
}
