/*
 * Makes a TreeView's read-only selection bindable in both directions. User selections flow through
 * OnTreeViewSelectedItemChanged into SelectedItem. A value bound into SelectedItem goes through
 * OnSelectedItemChanged, which looks up the matching TreeViewItem and marks it selected. The last
 * item selected that way is stored on the tree view itself through SelectedTreeViewItemProperty
 * and is the first place searched next time.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Workstation.View.Extensions;

namespace Workstation.View.AttachedBehaviors
{
    public class BindableSelectedItemBehavior : Behavior<TreeView>
    {
        /// <summary>
        /// Using this property as the marker to locate the target tree view item.
        /// </summary>
        public static readonly DependencyProperty SelectedTreeViewItemProperty =
            DependencyProperty.Register("SelectedTreeViewItem", typeof(TreeViewItem), typeof(BindableSelectedItemBehavior), new PropertyMetadata(null));

        public TreeViewItem SelectedTreeViewItem
        {
            get { return (TreeViewItem)GetValue(SelectedTreeViewItemProperty); }
            set { SetValue(SelectedTreeViewItemProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(BindableSelectedItemBehavior), new UIPropertyMetadata(OnSelectedItemChanged));

        private static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null value returns early, so clearing the bound property leaves the current tree
            // selection in place.
            if (e.NewValue == null)
            {
                return;
            }

            var treeViewItem = e.NewValue as TreeViewItem;
            var behavior = sender as BindableSelectedItemBehavior;

            TreeView treeView = behavior.AssociatedObject;
            // The search runs only for data items the tree doesn't already have selected; after a
            // user click the values are equal and nothing is done, which avoids reselecting in a
            // loop.
            if (treeViewItem == null && treeView != null && !object.Equals(treeView.SelectedItem, e.NewValue))
            {
                TreeViewItem containerTreeViewItem =
                    (TreeViewItem)treeView.GetValue(SelectedTreeViewItemProperty);

                if (containerTreeViewItem != null)
                {
                    treeViewItem = containerTreeViewItem.GetSubTreeViewItem(e.NewValue);
                }

                // Next, the container of the current selection is tried; ContainerFromItem on the
                // tree view itself resolves only top-level items.
                if (treeViewItem == null)
                {
                    containerTreeViewItem =
                        (TreeViewItem)treeView.ItemContainerGenerator.ContainerFromItem(treeView.SelectedItem);
                    treeViewItem = containerTreeViewItem?.GetDescendantTreeViewItem(e.NewValue);
                }

                // The last resort is a search starting from the tree view root.
                if (treeViewItem == null)
                {
                    treeViewItem = treeView.GetTreeViewItem(e.NewValue);
                }
            }

            if (treeViewItem != null)
            {
                treeView.SetValue(SelectedTreeViewItemProperty, treeViewItem);
                // Setting IsSelected raises SelectedItemChanged, which writes the same value back
                // to SelectedItem; an equal value raises no further change callback.
                treeViewItem.SetValue(TreeViewItem.IsSelectedProperty, true);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.SelectedItemChanged += OnTreeViewSelectedItemChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (AssociatedObject != null)
            {
                AssociatedObject.SelectedItemChanged -= OnTreeViewSelectedItemChanged;
            }
        }

        private void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SelectedItem = e.NewValue;
        }
    }
}
