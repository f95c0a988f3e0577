/*
 * Extends the boolean parameter with the Visibility to use when the converted result is false.
 */
using System;
using System.Windows;

namespace JalveTec.Presentation.Converter.Helpers
{
    /// <summary>
    /// Markup extension to realize the <see cref="VisibilityConverter"/> class.
    /// </summary>
    public class VisibilityConverterParameter : BooleanConverterParameter
    {
        private Visibility whenNotVisible = Visibility.Hidden;

        public Visibility WhenNotVisible
        {
            get { return this.whenNotVisible; }

            set
            {
                // Visible is ignored so that the not-visible state stays Hidden or Collapsed;
                // assigning Visible keeps the earlier value, which is Hidden by default.
                if (value == Visibility.Visible)
                {
                    return;
                }

                this.whenNotVisible = value;
            }
        }
    }
}
