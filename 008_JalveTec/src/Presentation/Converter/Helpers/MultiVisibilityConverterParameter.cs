namespace JalveTec.Presentation.Converter.Helpers
{
    /// <summary>
    /// Markup extension to realize the <see cref="MultiVisibilityConverter"/> class.
    /// </summary>
    public class MultiVisibilityConverterParameter : VisibilityConverterParameter
    {
        /// <summary>
        /// Defaults to WhenAny. InvertLogic and the Hidden fallback are inherited.
        /// </summary>
        private Criteria whenCriteria = Criteria.WhenAny;

        public Criteria WhenCriteria
        {
            get { return this.whenCriteria; }
            set { this.whenCriteria = value; }
        }
    }
}
