/*
 * Upper-cases the first character of a bound string, so "printer" becomes "Printer"; null,
 * whitespace-only and non-string values pass through unchanged, and ConvertBack returns any value
 * unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace JalveTec.Presentation.Converter
{
    [ValueConversion(typeof(string), typeof(string))]
    public class CapitalizeFirstLetterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var str = value as string;
            if (string.IsNullOrWhiteSpace(str))
            {
                return value;
            }

            // ToUpper without arguments uses the current culture, not the culture passed to
            // Convert.
            return str.Substring(0, 1).ToUpper() + str.Substring(1, str.Length - 1);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
