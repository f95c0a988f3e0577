using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace JalveTec.Presentation.Behaviors
{
    /// <summary>
    /// A WPF Popup does not follow its owner window when the window moves or resizes. This
    /// behaviour forces it to recompute its position.
    /// </summary>
    public class AutoRepositionPopupBehavior : Behavior<Popup>
    {
        /// <summary>
        /// Climbs to the root through visual parents where possible and logical parents otherwise.
        /// VisualTreeHelper.GetParent throws for anything that is not a Visual or Visual3D.
        /// </summary>
        private DependencyObject GetTopmostParent(DependencyObject element)
        {
            var parent = element;
            var root = element;
            while (parent != null)
            {
                root = parent;
                parent = parent is Visual || parent is Visual3D
                    ? VisualTreeHelper.GetParent(parent)
                    : LogicalTreeHelper.GetParent(parent);
            }
            return root;
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // A null PlacementTarget, or a root that is not a Window, falls back to the main
            // window.
            var parent = GetTopmostParent(this.AssociatedObject.PlacementTarget) as Window ?? Application.Current.MainWindow;
            if (parent != null)
            {
                parent.LocationChanged += (sender, args) =>
                {
                    this.Update();
                };
                parent.SizeChanged += (sender, args) =>
                {
                    this.Update();
                };
            }
        }

        private void Update()
        {
            var mode = this.AssociatedObject.Placement;
            // Switching Placement away and back makes the popup recompute its position.
            this.AssociatedObject.Placement = PlacementMode.Relative;
            this.AssociatedObject.Placement = mode;
        }
    }
}
