namespace JalveTec.Presentation.Converter.Helpers
{
    using System;
    using System.Windows.Markup;

    /// <summary>
    /// Markup extension to realize the <see cref="BooleanConverter"/> class.
    /// </summary>
    public class BooleanConverterParameter : MarkupExtension
    {
        /// <summary>
        /// Controls whether or not the converter will invert the logic on the provided
        /// boolean value.
        /// </summary>
        public bool InvertLogic { get; set; }

        /// <summary>
        /// Specifies an object to compare against.
        /// </summary>
        public object CompareAgainst { get; set; }

        /// <inheritdoc/>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning itself lets the parameter be built inline with property setters inside
            // ConverterParameter.
            return this;
        }
    }
}
