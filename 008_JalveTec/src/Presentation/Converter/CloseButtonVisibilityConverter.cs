/*
 * Decides whether a close button shows, from two bound values: a page and a grouping flag. The
 * button is visible on the selection page, and on the summary page only while grouping is on.
 * Anything else, including missing or wrongly typed values, collapses it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using JalveTec.Presentation.ViewModel;


namespace JalveTec.Presentation.Converter
{
    public sealed class CloseButtonVisibilityConverter : ConverterBase, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Pages? page = values.FirstOrDefault() as Pages?;
            // Skip(1) yields null when fewer than two values are bound, and the check below then
            // collapses the button.
            bool? isGroupingEnabled = values.Skip(1).FirstOrDefault() as bool?;

            if (page == null || isGroupingEnabled == null)
            {
                return Visibility.Collapsed;
            }

            if (page == Pages.Selection)
            {
                return Visibility.Visible;
            }

            if (page == Pages.Summary && (bool)isGroupingEnabled)
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
