/*
 * Event handlers for a ListBox style that control keyboard and mouse behavior. For arrow keys, the
 * handlers move the Items view's current item the way the key would. They mark the key handled
 * when that step would leave the list or land on a placeholder, so the selection stays put. In
 * grid layouts built on a WrapPanel, Up and Down move by a row width measured from item positions
 * and cached until a resize. Clicking empty list space focuses the list and broadcasts an
 * unselect-all message for its window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using Workstation.Model.Domain;
using Workstation.ViewModel;
using Workstation.ViewModel.Enums;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using Workstation.ViewModel.Classes;
using Workstation.View.Extensions;
using Workstation.Utils;

namespace Workstation.View.EventHandlers
{
    public partial class ListBoxEventHandlers
    {
        public ListBoxEventHandlers()
        {
            InitializeComponent();
        }

        private void Unselect_Listbox_While_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox == null) return;

            // Only a hit whose innermost visual is the ListBoxItem itself counts as a click on an
            // item. Every other hit falls through to the unselect step.
            var hitTestResult = VisualTreeHelper.HitTest(listBox, e.GetPosition(listBox));
            if (hitTestResult.VisualHit.GetType() == typeof (ListBoxItem))   // Click Item Box
                return;

            (sender as ListBox).Focus();
            var windowId = (listBox.DataContext as WorkstationViewModelBase)?.WindowId;
            // The window id is the message token, so only receivers registered for this list's
            // window see the unselect; it is null when the DataContext is not a
            // WorkstationViewModelBase.
            Messenger.Default.Send(new GenericMessage<WorkStationObjectAction>(WorkStationObjectAction.UnselectAll), windowId);
        }

        private void IgnoreNavigateToPlaceHolderWhileKeyDown(object sender, KeyEventArgs e)
        {
            var listBox = sender as ListBox;
            // Keys outside the arrow set for this layout pass through untouched.
            if (!ValidateToIgnore(listBox, e)) return;

            // With no items or no selection there is nowhere valid to move, so the arrow key is
            // swallowed.
            if (listBox.Items.Count > 0 && listBox.SelectedItem != null)
            {
                if (MoveToNextItem(listBox, e))
                {
                    // Only items wrapped in WidgetCollectionDataItem<> are inspected; dynamic
                    // reaches DataItem without knowing the type argument.
                    if (listBox.Items.CurrentItem.GetType().IsSubclassOfRawGeneric(typeof (WidgetCollectionDataItem<>)))
                    {
                        var dataItem = ((dynamic)listBox.Items.CurrentItem).DataItem;
                        if (dataItem is IPlaceHolder)
                        {
                            e.Handled = true;
                        }
                    }
                }
                else
                {
                    // The step would go past either end of the list, so the key is swallowed.
                    e.Handled = true;
                }
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns true when the key is one these checks apply to: all four arrows for a wrap-panel
        /// grid, only Up and Down for a plain vertical list.
        /// </summary>
        private bool ValidateToIgnore(ListBox listBox, KeyEventArgs e)
        {
            if (listBox == null)
                return false;

            if (HasWrapPanel(listBox))
            {
                return _navigateWrapPanelCheckIgnoreList.Contains(e.Key);
            }

            return _navigateListBoxCheckIgnoreList.Contains(e.Key);
        }

        private static List<Key> _navigateListBoxCheckIgnoreList = new List<Key>
        {
            Key.Up,
            Key.Down
        };

        private static List<Key> _navigateWrapPanelCheckIgnoreList = new List<Key>
        {
            Key.Left,
            Key.Right,
            Key.Up,
            Key.Down
        };

        /// <summary>
        /// These caches are per instance of the dictionary, which every ListBox using the style
        /// shares, so they hold the answers for the last ListBox inspected.
        /// </summary>
        private bool? _isWrapPanelAsItemPanel;
        private int? _itemCountPerRow;
        private ListBox _cachedListBox;

        private bool MoveToNextItem(ListBox listBox, KeyEventArgs e)
        {
            // The moves below step from the view's current position, so it is first aligned with
            // the selection.
            listBox.Items.MoveCurrentTo(listBox.SelectedItem);

            if (HasWrapPanel(listBox))
            {
                return MoveToNextItemInWrapPanel(listBox, e);
            }

            switch (e.Key)
            {
                case Key.Up:
                    return listBox.Items.MoveCurrentToPrevious();
                case Key.Down:
                    return listBox.Items.MoveCurrentToNext();
                default:
                    return false;
            }
        }

        private bool HasWrapPanel(ListBox listBox)
        {
            // Computed once per ListBox and cached; another ListBox recomputes it and drops the
            // cached row count.
            if (_isWrapPanelAsItemPanel == null || _cachedListBox != listBox)
            {
                _cachedListBox = listBox;
                _itemCountPerRow = null;
                // The list is treated as a grid whenever this lookup finds a WrapPanel.
                var wrapPanel = listBox.GetDescendant<WrapPanel>();
                _isWrapPanelAsItemPanel = wrapPanel != null;
            }

            return _isWrapPanelAsItemPanel.Value;
        }

        private bool MoveToNextItemInWrapPanel(ListBox listBox, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Left:
                    return listBox.Items.MoveCurrentToPrevious();
                case Key.Right:
                    return listBox.Items.MoveCurrentToNext();
                case Key.Up:
                {
                    var itemsPerRow = GetItemCountPerRow(listBox);
                    // No measurable row width (a single row) makes vertical moves fail, so Up and
                    // Down are swallowed.
                    if (itemsPerRow == null) return false;

                    // Example: with 4 items per row and the current item at position 5, Up targets
                    // 1 and Down targets 9. On an 8-item list, 9 is out of range, so the key is
                    // swallowed.
                    var newPosition = listBox.Items.CurrentPosition - itemsPerRow.Value;
                    return MoveCurrentToPosition(listBox, newPosition);
                }
                case Key.Down:
                {
                    var itemsPerRow = GetItemCountPerRow(listBox);
                    if (itemsPerRow == null) return false;

                    var newPosition = listBox.Items.CurrentPosition + itemsPerRow.Value;
                    return MoveCurrentToPosition(listBox, newPosition);
                }
                default:
                    return false;
            }
        }

        private bool MoveCurrentToPosition(ListBox listBox, int newPosition)
        {
            // Rejects a row jump past either end, so the current item is never moved before the
            // first or after the last item.
            if (newPosition >= listBox.Items.Count || newPosition < 0)
                return false;
            
            return listBox.Items.MoveCurrentToPosition(newPosition);
        }

        private int? GetItemCountPerRow(ListBox listBox)
        {
            // Cached until the next SizeChanged, or HasWrapPanel for another ListBox, clears it,
            // because the row width depends on the layout width.
            if (_itemCountPerRow == null)
            {
                _itemCountPerRow = CalculateItemCountPerRow(listBox);
            }

            // A null result is not remembered, so a single-row list is measured again on each Up
            // or Down.
            return _itemCountPerRow;
        }

        /// <summary>
        /// Records the top of the first container and counts containers until one sits lower, which
        /// marks the start of the second row. Collapsed containers met on the first row are
        /// subtracted. Example: items 0 to 3 share top 0 with item 2 collapsed, and item 4 sits at
        /// top 50; the loop returns 4 - 1 = 3. It returns null when every item shares one row or
        /// the list is empty.
        /// </summary>
        private static int? CalculateItemCountPerRow(ItemsControl itemsControl)
        {
            var currentTop = -1.0;
            var ignoredItemCount = 0;

            for (int i = 0; i < itemsControl.Items.Count; i++)
            { 
                var container = (UIElement)itemsControl.ItemContainerGenerator.ContainerFromIndex(i);
                var containerTop = container.TranslatePoint(new Point(), itemsControl).Y;
                if(currentTop == -1)
                    currentTop = containerTop;
                else {
                    if (containerTop > currentTop)
                        return i - ignoredItemCount;
                    else
                        if (container.Visibility == Visibility.Collapsed)
                            ignoredItemCount++;
                }
            }
            return null;
        }

        private void CleanCachedRowCount(object sender, SizeChangedEventArgs e)
        {
            // A resize can change how many items fit per row, so the next vertical move measures
            // again.
            _itemCountPerRow = null;
        }
    }
}
