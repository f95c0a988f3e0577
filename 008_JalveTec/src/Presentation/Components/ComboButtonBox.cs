/*
 * Extends ComboBox with an ActionCommand that runs when Escape is pressed, plus a Watermark string
 * property. On Loaded the control checks that its template contains a PART_EditableTextBox, and
 * only then attaches one Escape handler to the combo box itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalveTec.Presentation.Components
{
    public class ComboButtonBox : ComboBox
    {
        public static readonly DependencyProperty ActionCommandProperty = DependencyProperty.Register("ActionCommand", typeof(ICommand), typeof(ComboButtonBox), new UIPropertyMetadata(null));
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark", typeof(string), typeof(ComboButtonBox), new UIPropertyMetadata(null));

        /// <summary>
        /// Set once the Escape handler is attached, so later Loaded events, which can fire again
        /// when the control re-enters the tree, add no second handler.
        /// </summary>
        private bool escapeHandlerAttached;


        public ComboButtonBox()
        {
            Loaded += delegate
            {
                var tb = Template.FindName("PART_EditableTextBox", this) as TextBox;
                if (tb == null || escapeHandlerAttached)
                {
                    return;
                }

                escapeHandlerAttached = true;
                PreviewKeyDown += delegate (object o, KeyEventArgs eventArgs)
                {
                    if (eventArgs.Key == Key.Escape)
                    {
                        // The command gets a null parameter, and the key event is not marked
                        // handled.
                        ActionCommand?.Execute(null);
                    }
                };
            };
        }

        public ICommand ActionCommand
        {
            get => (ICommand)GetValue(ActionCommandProperty);
            set => SetValue(ActionCommandProperty, value);
        }

        public string Watermark
        {
            get => (string)GetValue(WatermarkProperty);
            set => SetValue(WatermarkProperty, value);
        }
    }
}
