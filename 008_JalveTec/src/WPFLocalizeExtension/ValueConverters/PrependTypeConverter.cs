using System;
using System.Windows.Data;

namespace WPFLocalizeExtension.ValueConverters
{
    /// <summary>
    /// A <see cref="IValueConverter"/> that is attached to
    /// a <see cref="Binding"/> which will prepend the output of the resulting
    /// <see cref="Binding"/> of the binding with the result of
    /// <see cref="TypeValueConverterBase.ToString"/> of the source
    /// <see cref="TypeValueConverterBase.Type"/> of the <see cref="Binding"/>.
    /// </summary>
    internal class PrependTypeConverter : TypeValueConverterBase, IValueConverter
    {
        /// <summary>
        /// Converts the incoming value to the new type and prepends it with the source type name.
        /// </summary>
        /// <param name="value">The value being sent into this converter.</param>
        /// <param name="targetType">
        /// The data type of this converters output.
        /// Always <see cref="string"/>
        /// </param>
        /// <param name="parameter">An optional parameter.</param>
        /// <param name="culture">Unused culture.</param>
        /// <returns>A <see cref="string"/> represinting the incoming value prepended by the incoming type.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null passes through as null so the binding shows nothing.
            if (value != null)
            {
                var prependingChar = "_";

                // A string parameter replaces the "_" separator; any parameter of another type is
                // ignored. For example, the int 5 with parameter "-" gives "Int32-5".
                if (parameter != null && parameter.GetType() == typeof(string))
                {
                    prependingChar = parameter as string;
                }

                // Uses the runtime type's short name without namespace, so the boxed int 3 becomes
                // "Int32_3".
                return value.GetType().Name + prependingChar + value.ToString();
            }

            return null;
        }

        /// <summary>
        /// NOT IMPLEMENTED YET.
        /// </summary>
        /// <param name="value">Unused value.</param>
        /// <param name="targetType">Unsued targetType.</param>
        /// <param name="parameter">Unsued paramter.</param>
        /// <param name="culture">Unused culture.</param>
        /// <returns>Nothing.</returns>
        /// <exception cref="NotImplementedException">The method is not implemented yet.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding back to the source is not supported; TwoWay bindings throw here.
            throw new NotImplementedException();
        }
    }
}
