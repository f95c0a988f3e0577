/*
 * Formats a count with a format string chosen by its size. The format comes from a
 * PluralAwareDenominatorConverterParameter or, without one, from a default in which each case is
 * just the number.
 */
namespace JalveTec.Presentation.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Helpers;

    [ValueConversion(typeof(uint), typeof(string))]
    [ValueConversion(typeof(int), typeof(string))]
    public class PluralAwareDenominatorConverter : ConverterBase, IValueConverter
    {
        private static readonly PluralAwareDenominatorConverterParameter defaultParameter = new PluralAwareDenominatorConverterParameter
        {
            PlaceholderN = "{0}",
            Placeholder1 = "{0}",
            Placeholder0 = "{0}"
        };

        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // Anything that is not a boxed uint or int, including null, is treated as 0.
            long numeric = (long?)(value as uint?) ?? (value as int?) ?? 0;
            // This initial format is kept only for negative ints, which match none of the three
            // checks below, so -2 is shown as "-2".
            var placeholder = "{0}";

            var actualParameter = (parameter as PluralAwareDenominatorConverterParameter) ?? defaultParameter;
            if (numeric == 0)
            {
                placeholder = actualParameter.Placeholder0;
            }
            if (numeric == 1)
            {
                placeholder = actualParameter.Placeholder1;
            }
            if (numeric > 1)
            {
                placeholder = actualParameter.PlaceholderN;
            }
            // For example, 1 with Placeholder1 "{0} printer" gives "1 printer", and 3 with
            // PlaceholderN "{0} printers" gives "3 printers".
            return string.Format(placeholder, numeric);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
