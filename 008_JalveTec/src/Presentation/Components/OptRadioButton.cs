/*
 * Turns a RadioButton into one that a second click can clear when IsOptional is true, which is its
 * default; with IsOptional false it behaves as a plain RadioButton.
 */
namespace JalveTec.Presentation.Components
{
    using System.Windows;
    using System.Windows.Controls;

    public class OptRadioButton : RadioButton
    {
        public static DependencyProperty IsOptionalProperty = DependencyProperty.Register("IsOptional",
            typeof(bool),
            typeof(OptRadioButton),
            new PropertyMetadata(
                true,
                (obj, args) => ((OptRadioButton)obj).OnIsOptionalChanged(args)));

        public bool IsOptional
        {
            get { return (bool)this.GetValue(IsOptionalProperty); }
            set { this.SetValue(IsOptionalProperty, value); }
        }

        private void OnIsOptionalChanged(DependencyPropertyChangedEventArgs args)
        {
            
        }

        protected override void OnClick()
        {
            // The state before the click is needed because base.OnClick checks the button: a click
            // on an already checked button leaves it checked, and only then is it cleared, while
            // an unchecked button stays checked.
            var isChecked = this.IsChecked;
            base.OnClick();

            if (IsOptional)
            {
                if (isChecked == true)
                {
                    IsChecked = false;
                }
            }
        }
    }
}
