/*
 * Picks a Style for a filter icon: values[0] is an element whose resources are searched, and
 * values[1] is a FilterType whose member name serves as the resource key. A missing or
 * non-FilterType second value falls back to IconMagnifier, and a missing key or a non-Style
 * resource gives null.
 */
namespace JalveTec.Presentation.Converter
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using Helpers;

    [ValueConversion(typeof(FilterType), typeof(string))]
    public class FilterIconConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var styleResources = values[0] as FrameworkElement;
            var filterResource = (values[1] as FilterType?).GetValueOrDefault(FilterType.IconMagnifier).ToString();

            return styleResources?.TryFindResource(filterResource) as Style;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
