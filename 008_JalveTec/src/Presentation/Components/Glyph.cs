/*
 * Adds an IsActive dependency property, false by default, to a ContentControl; the class itself
 * never reads or sets it, so its meaning is left to whatever binds or sets it from outside.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalveTec.Presentation.Components
{
    public class Glyph : ContentControl
    {
        /// <summary>
        /// Identifies the IsActive dependency property
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
                DependencyProperty.Register("IsActive", typeof(bool),
                typeof(Glyph), new UIPropertyMetadata(false));

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }
    }
}
