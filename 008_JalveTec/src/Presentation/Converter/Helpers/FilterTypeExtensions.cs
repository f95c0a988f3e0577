/*
 * Converts between FilterType and text: ToResourceName gives the resource key for the four icon
 * members, and FromString maps search text to the filter it names.
 */
namespace JalveTec.Presentation.Converter.Helpers
{
    using System;

    public static class FilterTypeExtensions
    {
        /// <summary>
        /// Each key is taken with nameof from its enum member, so the keys equal the member names
        /// and match what the enum's ToString gives in FilterIconConverter.
        /// </summary>
        private const string resourceIconMagnifier = nameof(FilterType.IconMagnifier);
        private const string resourceIconColor = nameof(FilterType.IconColor);
        private const string resourceIconGrayscale = nameof(FilterType.IconGrayscale);
        private const string resourceIconDuplex = nameof(FilterType.IconDuplex);

        public static string ToResourceName(this FilterType filterType)
        {
            switch (filterType)
            {
                case FilterType.IconMagnifier:
                    return resourceIconMagnifier;
                case FilterType.IconColor:
                    return resourceIconColor;
                case FilterType.IconGrayscale:
                    return resourceIconGrayscale;
                case FilterType.IconDuplex:
                    return resourceIconDuplex;
                // None and IconRecent, like any value outside the enum, land here and throw.
                default:
                    throw new ArgumentOutOfRangeException(nameof(filterType), filterType, null);
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive on the whole string. Null and empty text give the
        /// magnifier; "is:Color", padded text and other text are no keyword (None).
        /// </summary>
        public static FilterType FromString(this string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                return FilterType.IconMagnifier;
            }
            // Only three keywords are recognized and no input yields IconRecent; for example
            // "is:duplex" gives IconDuplex.
            if (string.Equals(filter, "is:duplex"))
            {
                return FilterType.IconDuplex;
            }
            if (string.Equals(filter, "is:grayscale"))
            {
                return FilterType.IconGrayscale;
            }
            if (string.Equals(filter, "is:color"))
            {
                return FilterType.IconColor;
            }
            return FilterType.None;
        }
    }
}
