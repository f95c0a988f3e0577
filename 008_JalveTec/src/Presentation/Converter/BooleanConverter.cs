namespace JalveTec.Presentation.Converter
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using Helpers;

    /// <summary>
    /// Object-to-boolean converter. Can be configured to invert the logic or compare against a given object.
    /// </summary>
    [ValueConversion(typeof(object), typeof(Visibility))]
    [System.Windows.Localizability(LocalizationCategory.NeverLocalize)] // Cannot be localized
    public sealed class BooleanConverter : ConverterBase, IValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a bool or nullable bool target is accepted, and object is rejected, unlike VisibilityConverter.
            if (targetType != typeof(bool) && targetType != typeof(bool?))
            {
                throw new ArgumentException("The type is incompatible.", nameof(targetType));
            }

            var actualParameter = (parameter as BooleanConverterParameter) ?? new BooleanConverterParameter();
            // The rules match VisibilityConverter except that numbers are not tested. An int or
            // uint falls through to the string test and counts as false.
            var visible = this.GetBooleanValue(value, actualParameter.CompareAgainst);
            if (actualParameter.InvertLogic)
            {
                visible = !visible;
            }
            return visible;
        }

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This yields "True" or "False", not a bool.
            return value.ToString();
        }

        private bool GetBooleanValue(object value, object other)
        {
            if (other != null)
            {
                return object.Equals(value, other);
            }

            if (value is bool?)
            {
                return (value as bool?).GetValueOrDefault(false);
            }

            return !string.IsNullOrWhiteSpace(value as string);
        }

    }
}
