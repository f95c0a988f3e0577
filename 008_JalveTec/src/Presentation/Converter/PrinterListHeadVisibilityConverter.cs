/*
 * Decides whether the head of a printer list shows, from the page, the grouping flag and the group
 * name. A blank name always hides it. Otherwise it shows on the summary page, and on the selection
 * page only without grouping, which is the reverse of the close button's grouping rule on those
 * two pages.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using JalveTec.Presentation.ViewModel;

namespace JalveTec.Presentation.Converter
{
    [ValueConversion(typeof(object[]), typeof(Visibility))]
    public sealed class PrinterListHeadVisibilityConverter : ConverterBase, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Pages? page = values.FirstOrDefault() as Pages?;
            bool? isGroupingEnabled = values.Skip(1).FirstOrDefault() as bool?;
            // A non-string third value reads as null and hides the head like a missing one.
            string groupName = values.Skip(2).FirstOrDefault() as string;
            if (page == null || isGroupingEnabled==null || groupName == null)
            {
                return Visibility.Collapsed;
            }

            if (string.IsNullOrWhiteSpace(groupName))
            {
                return Visibility.Collapsed;
            }
            if (page == Pages.Summary)
            {
                return Visibility.Visible;
            }
            if (page == Pages.Selection && !((bool)isGroupingEnabled))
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
