/*
 * Turns the current page into the view control shown for it, resolved from the application
 * container rather than created here. Summary and selection share one tree view, the about page
 * shows the settings view, and the other listed pages map to their own controls. Input that is not
 * a page yields null, and a page value without a case throws.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using JalveTec.Presentation.ViewModel;
using JalveTec.Presentation.Views.Controls;
using LoadingView =JalveTec.Presentation.Views.Controls.Loading;

namespace JalveTec.Presentation.Converter
{
    /// <summary>
    /// Converts a page switch command argument to the respective view
    /// </summary>
    /// <remarks>
    /// http://msdn.microsoft.com/en-us/library/system.windows.data.ivalueconverter%28v=vs.110%29.aspx
    /// </remarks>
    [ValueConversion(typeof (Pages), typeof (UserControl))]
    public sealed class PageToViewConverter : ConverterBase, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The nullable cast returns null for any other type, such as an unset binding value,
            // so the view is left empty instead of throwing.
            Pages? page = value as Pages?;
            if (page == null)
            {
                return null;
            }

            // base view on page
            Type view = null;
            switch (page.Value)
            {
                case Pages.Summary:
                    view = typeof(PrinterTreeView);
                    break;
                case Pages.Selection:
                    view = typeof(PrinterTreeView);
                    break;
                case Pages.RemapPrinters:
                    view = typeof(RemapPrinters);
                    break;
                case Pages.About:
                    view = typeof(Settings);
                    break;
                case Pages.ServiceDisabled:
                    view = typeof(ServiceDisabled);
                    break;
                case Pages.Loading:
                    view = typeof(LoadingView);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Whether the same instance comes back on each page switch depends on how the
            // container registers the view type.
            return App.Container.Resolve(view);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
