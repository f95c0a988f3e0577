/*
 * Holds the three composite format strings that PluralAwareDenominatorConverter chooses between:
 * Placeholder0 for a count of 0, Placeholder1 for 1 and PlaceholderN for more than 1, each
 * receiving the count as {0}.
 */
namespace JalveTec.Presentation.Converter.Helpers
{
    using System;
    using System.Windows.Markup;

    /// <summary>
    /// Markup extension to realize the <see cref="PluralAwareDenominatorConverter"/> class.
    /// </summary>
    public class PluralAwareDenominatorConverterParameter : MarkupExtension
    {
        public string Placeholder0 { get; set; }
        public string Placeholder1 { get; set; }
        public string PlaceholderN { get; set; }

        /// <inheritdoc/>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
