/*
 * Adds an IsSelected dependency property, false by default, to a Button; nothing in the class
 * reads or changes it, so its value comes only from whatever sets it from outside.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalveTec.Presentation.Components
{
    public class ExtButton : Button
    {
        /// <summary>
        /// Identifies the IsSelected dependency property
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
                DependencyProperty.Register("IsSelected", typeof(bool),
                typeof(ExtButton), new UIPropertyMetadata(false));

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }
    }
}
