/*
 * Shows an element only when a selected number lies strictly between optional bounds: values[0] is
 * the selection, values[1] the lower bound and values[2] the upper bound.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace JalveTec.Presentation.Converter
{
    [ValueConversion(typeof(uint), typeof(Visibility))]
    public class VisibleBetweenMultiValueConverter : ConverterBase, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var boundaries = values.Select(v =>
            {
                if (v == null)
                {
                    return (uint?)null;
                }
                if (v is int)
                {
                    // Ints are converted to uint, and a negative int makes Convert.ToUInt32 throw
                    // OverflowException; values of any other type become null, just as null does.
                    return System.Convert.ToUInt32((int)v);
                }
                return v as uint?;
            }).ToArray();
            var selected = boundaries.FirstOrDefault();
            var lower = boundaries.Skip(1).FirstOrDefault();
            var upper = boundaries.Skip(2).FirstOrDefault();
            if (!selected.HasValue)
            {
                return Visibility.Hidden;
            }
            // Bounds are exclusive and a null or missing bound is ignored: with lower 1 and upper
            // 5, a selection of 3 is Visible while 1 or 5 is Hidden.
            if (lower.HasValue && selected <= lower.Value)
            {
                return Visibility.Hidden;
            }
            if (upper.HasValue && selected >= upper.Value)
            {
                return Visibility.Hidden;
            }
            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
