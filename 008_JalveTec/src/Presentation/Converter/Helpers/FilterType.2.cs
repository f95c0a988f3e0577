namespace JalveTec.Presentation.Converter.Helpers
{
    /// <summary>
    /// Defines custom printer filter icon paths.
    /// </summary>
    public enum FilterType : uint
    {
        /// <summary>
        /// Values are explicit and start at zero with the magnifier.
        /// </summary>
        IconMagnifier = 0,

        IconColor = 1,

        IconGrayscale = 2,

        IconDuplex = 3
    }
}
