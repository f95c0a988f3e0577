using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using JalveTec.Presentation.ViewModel.Interfaces;

namespace JalveTec.Presentation.Behaviors
{
    /// <summary>
    /// Attached property for TreeViewItems. Expanding an item collapses the group recorded in the
    /// tree's view model, so only one group stays open.
    /// </summary>
    public static class SingletonTreeViewItemExpandedBehavior
    {
        #region IsBroughtIntoViewWhenSelected

        /// <summary>
        /// Gets the is brought into view when selected.
        /// </summary>
        /// <param name="treeViewItem">The tree view item.</param>
        /// <returns></returns>
        public static bool GetIsBroughtIntoViewWhenSelected(TreeViewItem treeViewItem)
        {
            return (bool)treeViewItem.GetValue(IsBroughtIntoViewWhenSelectedProperty);
        }

        /// <summary>
        /// Sets the is brought into view when selected.
        /// </summary>
        /// <param name="treeViewItem">The tree view item.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public static void SetIsBroughtIntoViewWhenSelected(TreeViewItem treeViewItem, bool value)
        {
            treeViewItem.SetValue(IsBroughtIntoViewWhenSelectedProperty, value);
        }

        /// <summary>
        /// Setting true subscribes to Expanded and setting false unsubscribes. The changed callback
        /// fires only on a real change, so repeated true values never subscribe twice.
        /// </summary>
        public static readonly DependencyProperty IsBroughtIntoViewWhenSelectedProperty =
            DependencyProperty.RegisterAttached(
                "IsBroughtIntoViewWhenSelected",
                typeof(bool),
                typeof(SingletonTreeViewItemExpandedBehavior),
                new UIPropertyMetadata(false, OnIsBroughtIntoViewWhenSelectedChanged));

        private static void OnIsBroughtIntoViewWhenSelectedChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            if (!(depObj is TreeViewItem item))
            {
                return;
            }

            if (!(e.NewValue is bool))
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                // A static handler is used, so the item holds no reference to a behaviour
                // instance.
                item.Expanded += OnTreeViewItemExpanded;
            }
            else
            {
                item.Expanded -= OnTreeViewItemExpanded;
            }
        }


        /// <summary>
        /// Walks up the visual tree for the given object until it hits a <see cref="TreeView" /> control.
        /// </summary>
        /// <param name="obj"> The dependency object, which is member of the visual tree. </param>
        /// <returns> The <see cref="TreeView" /> , or <c> null </c> if there is no parent. </returns>
        private static TreeView FindTreeViewParent(DependencyObject obj)
        {
            // Climbs the visual parents one level per call, because the item may sit several
            // containers below the TreeView.
            var parent = VisualTreeHelper.GetParent(obj);
            if (parent == null)
            {
                return null;
            }

            if (parent is TreeView)
            {
                return parent as TreeView;
            }

            return FindTreeViewParent(parent);
        }

        /// <summary>
        /// Handles the <see cref="TreeViewItem.Expanded" /> routed event.
        /// </summary>
        /// <param name="sender"> The sender of the event. </param>
        /// <param name="e"> The arguments for the routed event. </param>
        private static void OnTreeViewItemExpanded(object sender, RoutedEventArgs e)
        {
            // Only handle when expanded and the source is the item itself (not one of the items).
            if (sender != e.OriginalSource)
            {
                return;
            }

            var item = sender as TreeViewItem;
            if (item == null)
            {
                return;
            }

            var tree = FindTreeViewParent(item);
            if (tree == null)
            {
                return;
            }

            // Only a tree whose DataContext is IPrinterTreeViewViewModel is handled. Otherwise
            // nothing is collapsed and nothing is scrolled into view.
            if (tree.DataContext is IPrinterTreeViewViewModel node)
            {
                // A reference check keeps a group from collapsing itself when it is expanded
                // again.
                if (node.ExpandedTreeViewModel != null && node.ExpandedTreeViewModel != item.DataContext)
                {
                    // The collapse goes through the view model, not through the previous
                    // container.
                    node.ExpandedTreeViewModel.IsExpanded = false;
                }

                // If the item's DataContext is not an IPrinterGroupItemViewModel, null is
                // recorded, and the next expansion collapses nothing.
                node.ExpandedTreeViewModel = item.DataContext as IPrinterGroupItemViewModel;

                item.BringIntoView();
            }
        }

        #endregion
    }
}
