/*
 * Turns a single bound value into a Visibility. The value is first reduced to a bool, either by
 * comparison with CompareAgainst or by its own truthiness, and may then be inverted. False maps to
 * the parameter's WhenNotVisible; without a parameter, a fresh default one gives Hidden.
 */
namespace JalveTec.Presentation.Converter
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using Helpers;

    /// <summary>
    /// Object-to-visibility converter. Can be configured to invert the logic, compare against
    /// a given object and choose the visibility used when not visible.
    /// </summary>
    [System.Windows.Localizability(LocalizationCategory.NeverLocalize)]
    [ValueConversion(typeof(object), typeof(Visibility), ParameterType = typeof(VisibilityConverterParameter))]
    public sealed class VisibilityConverter : ConverterBase, IValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(Visibility) && targetType != typeof(object))
            {
                throw new ArgumentException("The type is incompatible.", nameof(targetType));
            }

            var actualParameter = (parameter as VisibilityConverterParameter) ?? new VisibilityConverterParameter();
            var visible = this.GetBooleanValue(value, actualParameter.CompareAgainst);
            if (actualParameter.InvertLogic)
            {
                visible = !visible;
            }
            return visible ? Visibility.Visible : actualParameter.WhenNotVisible;
        }

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the incoming value's text, so Visibility.Collapsed comes back as "Collapsed"
            // rather than as the original bound value.
            return value.ToString();
        }

        private bool GetBooleanValue(object value, object other)
        {
            if (other != null)
            {
                // object.Equals compares both type and value, so a boxed int 1 does not equal the
                // string "1".
                return object.Equals(value, other);
            }

            if (value is bool?)
            {
                return (value as bool?).GetValueOrDefault(false);
            }

            // Ints count as true only when positive, so -1 is false, while uints count whenever
            // they are non-zero. Other types fall through to the string test, where only text with
            // a non-whitespace character is true.
            if (value is int?)
            {
                return (value as int?).GetValueOrDefault(0) > 0;
            }

            if (value is uint?)
            {
                return (value as uint?).GetValueOrDefault(0u) != 0u;
            }

            return !string.IsNullOrWhiteSpace(value as string);
        }
    }
}
