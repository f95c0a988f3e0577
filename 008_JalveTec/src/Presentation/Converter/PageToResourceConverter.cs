/*
 * Maps a Pages value to the name of its heading resource, returning the member name from the
 * translation class rather than the translated text.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using JalveTec.Presentation.ViewModel;
using en = JalveTec.Presentation.Localization.Translations;

namespace JalveTec.Presentation.Converter
{
    public class PageToResourceConverter : ConverterBase, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var page = value as Pages?;
            // A null or non-Pages value is treated as Summary; ServiceDisabled and Loading share
            // the summary heading, and any other Pages member throws.
            switch (page ?? Pages.Summary)
            {
                case Pages.Summary:
                case Pages.ServiceDisabled:
                case Pages.Loading:
                    return nameof(en.APP_HEADING_SUMMARY);
                case Pages.Selection:
                    return nameof(en.APP_HEADING_SELECTION);
                case Pages.RemapPrinters:
                    return nameof(en.APP_HEADING_REMAP);
                case Pages.About:
                    return nameof(en.APP_HEADING_ABOUT);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
