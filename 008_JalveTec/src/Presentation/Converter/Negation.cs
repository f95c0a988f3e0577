/*
 * Inverts a bool in both directions, so a two-way binding round-trips; null counts as false and
 * gives true, and a non-bool value fails the unboxing cast.
 */
namespace JalveTec.Presentation.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    [ValueConversion(typeof(bool), typeof(bool))]
    public class Negation : ConverterBase, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !((bool)(value ?? false));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !((bool)(value ?? false));
        }
    }
}
