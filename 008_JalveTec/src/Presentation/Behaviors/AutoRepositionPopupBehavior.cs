/*
 * Keeps a Popup positioned while the window that hosts its PlacementTarget moves or is resized.
 * The behavior finds that window by climbing the tree and subscribes to its LocationChanged and
 * SizeChanged events. On each event it reassigns the popup's Placement so the popup works out its
 * position again. Subscribing happens on attach and on each Loaded, and unsubscribing on each
 * Unloaded and on detach. The single parent field records the hooked window, so repeated attach
 * calls do not stack handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace JalveTec.Presentation.Behaviors
{
    public class AutoRepositionPopupBehavior : Behavior<Popup>
    {
        /// <summary>
        /// Window whose events are currently hooked; null means nothing is subscribed.
        /// </summary>
        private Window parent;
        /// <summary>
        /// Climbs from an element to its root and returns the last non-null node, using the visual
        /// parent for Visual and Visual3D nodes and the logical parent for any other node; a null
        /// element gives null.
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
            this.AssociatedObject.Loaded += this.OnPopupLoaded;
            this.AssociatedObject.Unloaded += this.OnPopupUnloaded;
            this.AttachToWindow();
        }

        protected override void OnDetaching()
        {
            this.DetachFromWindow();
            this.AssociatedObject.Loaded -= this.OnPopupLoaded;
            this.AssociatedObject.Unloaded -= this.OnPopupUnloaded;
            base.OnDetaching();
        }

        private void OnPopupLoaded(object sender, RoutedEventArgs e)
        {
            this.AttachToWindow();
        }

        private void OnPopupUnloaded(object sender, RoutedEventArgs e)
        {
            this.DetachFromWindow();
        }

        private void AttachToWindow()
        {
            if (this.parent != null)
            {
                return;
            }

            // When the root is not a Window, which includes the case of a null PlacementTarget,
            // the application's main window is used instead.
            this.parent = GetTopmostParent(this.AssociatedObject.PlacementTarget) as Window ?? Application.Current.MainWindow;
            if (this.parent != null)
            {
                this.parent.LocationChanged += this.OnWindowLocationChanged;
                this.parent.SizeChanged += this.OnWindowSizeChanged;
            }
        }

        private void DetachFromWindow()
        {
            if (this.parent != null)
            {
                this.parent.LocationChanged -= this.OnWindowLocationChanged;
                this.parent.SizeChanged -= this.OnWindowSizeChanged;
                this.parent = null;
            }
        }

        private void OnWindowLocationChanged(object sender, EventArgs e)
        {
            this.Update();
        }

        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Update();
        }

        private void Update()
        {
            var mode = this.AssociatedObject.Placement;
            // Assigning a different value first makes Placement count as changed, and restoring
            // the original value keeps the configured mode.
            this.AssociatedObject.Placement = PlacementMode.Relative;
            this.AssociatedObject.Placement = mode;
        }
    }
}
