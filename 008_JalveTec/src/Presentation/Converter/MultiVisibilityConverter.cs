/*
 * Combines several bound Visibility values into one. With WhenAll every Visibility must be
 * Visible, and with WhenAny at least one must be. The result can then be inverted before false is
 * mapped to WhenNotVisible.
 */
namespace JalveTec.Presentation.Converter
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using Helpers;

    /// <summary>
    /// Multi-visibility converter. Can be configured to use "all" or "any" of the
    /// input visibility values.
    /// </summary>
    public sealed class MultiVisibilityConverter : ConverterBase, IMultiValueConverter
    {
        /// <summary>
        /// Shared default used when no parameter is given: WhenAny, no inversion, and Hidden when
        /// not visible.
        /// </summary>
        private static readonly MultiVisibilityConverterParameter defaultParameter = new MultiVisibilityConverterParameter();

        /// <inheritdoc/>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Values that are not a Visibility, such as null, are dropped, and a null array leaves
            // the result false. With WhenAll and no Visibility left, All on the empty sequence
            // gives true.
            var visibilities = values?.Where(o => o is Visibility).Cast<Visibility>();
            var actualParameter = (parameter as MultiVisibilityConverterParameter) ?? defaultParameter;

            var visible = false;
            switch (actualParameter.WhenCriteria)
            {
                case Criteria.WhenAll:
                    visible = visibilities?.All(v => v == Visibility.Visible) ?? false;
                    break;
                case Criteria.WhenAny:
                    visible = visibilities?.Any(v => v == Visibility.Visible) ?? false;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            visible = actualParameter.InvertLogic ? (!visible) : visible;

            return visible ? Visibility.Visible : actualParameter.WhenNotVisible;
        }

        /// <inheritdoc/>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
