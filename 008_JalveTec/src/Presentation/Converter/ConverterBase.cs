using System;
using System.Windows.Markup;

namespace JalveTec.Presentation.Converter
{
    /// <summary>
    /// Acts as a base for all converters and make them usable from XAML.
    /// </summary>
    public abstract class ConverterBase : MarkupExtension
    {
        /// <inheritdoc/>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning itself lets each converter be written inline as a markup extension without
            // declaring a resource.
            return this;
        }
    }
}
