/*
 * Resolves a bound Type through App.Container and returns the resulting instance; a non-Type
 * value, or any exception during resolution, gives a new plain object instead of null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace JalveTec.Presentation.Converter
{
    /// <summary>
    /// Converts from interface type to concrete type using IoC container.
    /// </summary>
    [ValueConversion(typeof(Type), typeof(object))]
    public sealed class ViewModelConverter : ConverterBase, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            try
            {
                var type = value as Type;
                if (type == null)
                {
                    return new object();
                }

                return App.Container.Resolve(type);
            }
            catch (Exception)
            {
                // no error handling
            }
            return new object();
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // Returns the runtime type of the value, which for a resolved instance is its concrete
            // class and can differ from the Type that was passed to Convert.
            return value?.GetType();
        }
    }
}
