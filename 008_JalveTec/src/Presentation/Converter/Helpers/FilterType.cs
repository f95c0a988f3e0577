namespace JalveTec.Presentation.Converter.Helpers
{
    /// <summary>
    /// Defines custom printer filter icon paths.
    /// The member names double as style resource keys, so renaming a member means renaming its
    /// resource. IconMagnifier is 0 and acts as the default.
    /// </summary>
    public enum FilterType : uint
    {
        /// <summary>
        /// Values are explicit and start at zero with the magnifier.
        /// </summary>
        IconMagnifier = 0,

        IconColor = 1,

        IconGrayscale = 2,

        IconDuplex = 3,

        /// <summary>Text that is no filter keyword.</summary>
        None = 4,

        /// <summary>A recent search.</summary>
        IconRecent = 5
    }
}
