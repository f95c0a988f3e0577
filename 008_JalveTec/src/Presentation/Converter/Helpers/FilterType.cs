namespace JalveTec.Presentation.Converter.Helpers
{
    /// <summary>
    /// The member names double as style resource keys, so renaming a member means renaming its
    /// resource. IconMagnifier is 0 and acts as the default.
    /// </summary>
    public enum FilterType
    {
        IconMagnifier,
        IconColor,
        IconGrayscale,
        IconDuplex
    }
}
