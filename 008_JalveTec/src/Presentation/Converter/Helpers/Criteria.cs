namespace JalveTec.Presentation.Converter.Helpers
{
    /// <summary>
    /// Criteria enum
    /// </summary>
    public enum Criteria
    {
        /// <summary>
        /// Whether all or any conditions must hold.
        /// </summary>
        WhenAll,
        WhenAny
    }
}
