/*
 * Finds the TreeViewItem that displays a given data item and measures how deeply an item is
 * nested. Collapsed nodes are expanded and items are brought into view along the way, so their
 * containers get generated. All three public lookups feed into one private GetTreeViewItem. It
 * checks the container itself, finds the container's items panel, walks the child containers by
 * index and compares each DataContext with the target. The result of Compare steers the walk: zero
 * means found, and a positive result means descend when recursion is on. A comparer is picked from
 * a static type table; without one, plain Equals decides.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using Workstation.Model.Domain;
using Workstation.Utils;

namespace Workstation.View.Extensions
{
    public static class TreeViewItemExtensions
    {

        /// <summary>
        /// Maps a data type to the comparer used for any target assignable to it. With only the
        /// IWorkstationObject entry, every other target type falls back to Equals.
        /// </summary>
        private static Dictionary<Type, IComparer> _comparerDictionary =
            new Dictionary<Type, IComparer>
            {
                {typeof(IWorkstationObject), new WorkstationObjectLevelComparer() },
            };
 
        public static int GetDepth(this TreeViewItem item)
        {
            TreeViewItem parent;
            // The loop body returns on its first pass, so this acts as an if. A top-level item
            // gives 0; an item under one parent item gives GetDepth(parent) + 1 = 1.
            while ((parent = GetParent(item)) != null)
            {
                return GetDepth(parent) + 1;
            }

            return 0;
        }

        private static TreeViewItem GetParent(TreeViewItem item)
        {
            var parent = VisualTreeHelper.GetParent(item);
            if (parent != null)
            {
                // Skips intermediate visuals such as panels and presenters until it reaches the
                // next TreeViewItem or the owning TreeView. Reaching the TreeView makes the cast
                // below return null, which marks a top-level item.
                while (!(parent is TreeViewItem) && !(parent is TreeView))
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }
            }

            return parent as TreeViewItem;

        }

        public static TreeViewItem GetSubTreeViewItem(this TreeViewItem treeViewItem, object targetDataItem)
        {
            // Searches only the direct children, because recursion is off; a positive compare
            // result is therefore ignored.
            var comparer = GetComparer(targetDataItem);
            return GetTreeViewItem(treeViewItem, targetDataItem, false, comparer);
        }
 
        public static TreeViewItem GetDescendantTreeViewItem(this TreeViewItem treeViewItem, object targetDataItem)
        {
            // Recursive but passes no comparer, so matching is by Equals. Compare then returns 1
            // on every mismatch, which makes the search descend into every child.
            return GetTreeViewItem(treeViewItem, targetDataItem, true);
        }
 
        public static TreeViewItem GetTreeViewItem(this TreeView treeView, object targetDataItem)
        {
            var comparer = GetComparer(targetDataItem);
            // Starts at the TreeView itself. If the TreeView's own DataContext matched, the result
            // would be null, since a TreeView is not a TreeViewItem.
            return GetTreeViewItem(treeView, targetDataItem, true, comparer);
        }

        private static IComparer GetComparer(object targetDataItem)
        {
            IComparer comparer = null;
            if (targetDataItem != null)
            {
                Type targetType = targetDataItem.GetType();
                // Every table entry is checked, so if several keys match, the last one enumerated
                // wins. A null target, or no matching key, leaves the comparer null.
                _comparerDictionary.ForEach(p =>
                {
                    if (p.Key.IsAssignableFrom(targetType))
                    {
                        comparer = p.Value;
                    }
                });
            }

            return comparer;
        }

        private static TreeViewItem GetTreeViewItem(this ItemsControl container,
            object item,
            bool shouldSearchRecursively = false,
            IComparer comparer = null)
        {
            if (container != null && item != null)
            {
                // A match on the container itself returns it, or null when the container is the
                // TreeView.
                if (Compare(container.DataContext, item, comparer) == 0)
                {
                    return container as TreeViewItem;
                }
             
                // Collapsed items do not generate child containers, so the node is expanded before
                // its children are looked up.
                if (container is TreeViewItem && !((TreeViewItem)container).IsExpanded)
                {
                    container.SetValue(TreeViewItem.IsExpandedProperty, true);
                }
 
                container.ApplyTemplate();
                // Tries the template part named ItemsHost first. If the template has none, it
                // searches the visual tree, and forces a layout pass when even that finds nothing,
                // since presenters may only exist after layout.
                var itemsPresenter =
                    (ItemsPresenter)container.Template.FindName("ItemsHost", container);
                if (itemsPresenter != null)
                {
                    itemsPresenter.ApplyTemplate();
                }
                else
                {
                    itemsPresenter = container.GetDescendant<ItemsPresenter>();
                    if (itemsPresenter == null)
                    {
                        container.UpdateLayout();
                        itemsPresenter = container.GetDescendant<ItemsPresenter>();
                    }
                }
 
                var itemsHostPanel = itemsPresenter.GetDescendant<Panel>();
                var itemCollection = itemsHostPanel.Children;

                var virtualizingPanel = itemsHostPanel as VirtualizingStackPanel;
                // With a virtualizing panel, containers for off-screen indexes may not exist, so
                // each index is brought into view before ContainerFromIndex. Otherwise the
                // container is fetched first and then scrolled to, and it may be null if it was
                // not generated.
                for (int i = 0, count = container.Items.Count; i < count; i++)
                {
                    TreeViewItem subItem;
                    if (virtualizingPanel != null)
                    {
                        virtualizingPanel.BringIndexIntoViewPublic(i);
                        subItem = (TreeViewItem)container.ItemContainerGenerator.ContainerFromIndex(i);
                    }
                    else
                    {
                        subItem = (TreeViewItem)container.ItemContainerGenerator.ContainerFromIndex(i);
                        subItem?.BringIntoView();
                    }
 
                    if (subItem != null)
                    {
                        int result = Compare(subItem.DataContext, item, comparer);
                        if (result == 0)
                        {
                            return subItem;
                        }

                        // Only a positive comparison descends. The expansion state is remembered
                        // so that a subtree without the target is collapsed again; nodes on the
                        // path to a found item stay expanded.
                        if (shouldSearchRecursively && result > 0)
                        {
                            bool isExpanded = subItem.IsExpanded;
                            var targetItem = subItem.GetTreeViewItem(item, true, comparer);
                            if (targetItem != null)
                            {
                                return targetItem;
                            }
                            else if (!isExpanded)
                            {
                                subItem.IsExpanded = false;
                            }
                        }
                    }
                }
            }
 
            return null;
        }

        /// <summary>
        /// Returns the comparer's result when one is given. Otherwise it returns 0 when Equals
        /// holds and 1 for anything else, never a negative value, so without a comparer every
        /// mismatch means "descend".
        /// </summary>
        private static int Compare(object sourceItem, object target, IComparer compare)
        {
            if (compare != null)
            {
                return compare.Compare(sourceItem, target);
            }
            else if (!Equals(sourceItem, target)) 
            {
                return 1;
            }

            return 0;
        }
    }
}
