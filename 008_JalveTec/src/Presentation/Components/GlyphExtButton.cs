/*
 * Adds an IsActive flag, false by default, to ExtButton, so one button carries both IsSelected and
 * IsActive; it is registered with GlyphExtButton as owner and is separate from
 * Glyph.IsActiveProperty.
 */
using System.Windows;

namespace JalveTec.Presentation.Components
{
    public class GlyphExtButton : ExtButton
    {
        /// <summary>
        /// Identifies the IsActive dependency property
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
                DependencyProperty.Register("IsActive", typeof(bool),
                typeof(GlyphExtButton), new UIPropertyMetadata(false));

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }
    }
}
