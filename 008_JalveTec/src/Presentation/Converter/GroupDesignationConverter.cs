/*
 * Builds a group's display label from three or four bound values: the group name, the label to
 * show for the default group, the label for the local group, and an optional member count. The two
 * special names are swapped for their labels, and a count above one appends an ellipsis suffix.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using JalveTec.Presentation.ViewModel;

namespace JalveTec.Presentation.Converter
{
    public class GroupDesignationConverter : ConverterBase, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other number of values yields an empty label before the name is even read.
            if (values.Length < 3 || values.Length > 4)
            {
                return string.Empty;
            }

            var name = values[0] as string;
            var defaultName = values[1] as string;
            var localName = values[2] as string;
            string groupLabelRemainder;
            if (values.Length >= 4)
            {
                var countInGroup = values[3] as int?;
                // A missing or non-int count compares as false, so the suffix is empty; a count of
                // 3 turns name X into "X, ...".
                groupLabelRemainder = countInGroup > 1 ? ", ..." : "";
            }
            else
            {
                groupLabelRemainder = "";
            }

            if (name == null)
            {
                return string.Empty;
            }

            if (name == SpecialGroupName.Default)
            {
                return defaultName + groupLabelRemainder;
            }

            if (name == SpecialGroupName.Local)
            {
                return localName + groupLabelRemainder;
            }

            return name + groupLabelRemainder;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
