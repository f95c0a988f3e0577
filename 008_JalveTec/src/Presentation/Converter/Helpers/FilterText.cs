/*
 * Constant filter strings in an "is:" form for duplex, grayscale and color, plus a FilterNothing
 * constant.
 */
namespace JalveTec.Presentation.Converter.Helpers
{
    /// <summary>
    /// Filter texts.
    /// </summary>
    public static class FilterText
    {
        public const string FilterDuplex = "is:duplex";

        public const string FilterGrayscale = "is:grayscale";

        public const string FilterColor = "is:color";

        public const string FilterNothing = "";
    }
}
