using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace JalveTec.Presentation.Behaviors
{
    /// <summary>
    /// Blend behaviour that collapses the other top-level containers when one item expands.
    /// </summary>
    public class TreeViewItemExpandedBehavior : Behavior<TreeViewItem>
    {
        protected override void OnAttached()
        {
            this.AssociatedObject.Expanded += OnTreeViewItemExpanded;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.Expanded -= OnTreeViewItemExpanded;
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

            // Only the owning items control is checked; if it is not a TreeView, nothing
            // happens.
            var tree = ItemsControl.ItemsControlFromItemContainer(item) as TreeView;
            if (tree == null)
            {
                return;
            }

            // Items yields items, not containers. Only items added directly as TreeViewItem pass
            // the cast, and data-bound entries are skipped.
            foreach (var treeItem in tree.Items)
            {
                var container = treeItem as TreeViewItem;
                if (container != null && container != item)
                {
                    container.IsExpanded = false;
                }
            }

            item?.BringIntoView();
        }
    }
}
