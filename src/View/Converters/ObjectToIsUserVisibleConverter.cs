using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Workstation.ViewModel.Classes;
using Common.Logging;

namespace Workstation.View.Converters
{
    /// <summary>
    /// Utilized by the ListView that contains folders to determine which folders need to be rendered
    /// in relation to the visible section of the scroll panel.
    /// 
    /// Highly performance related.
    /// </summary>
    public class ObjectToIsUserVisibleConverter : IMultiValueConverter
    {
        public ObjectToIsUserVisibleConverter()
        {
            _logger = LogManager.GetLogger(GetType().FullName);
        }

        private ItemsControl _itemsControl;
        private bool _requieresHandler = true;

        private const int ELEMENT_IS_RENDERED_INDEX = 0;
        private const int ITEMS_CONTROL_ITEM_INDEX = 1;
        private const int ITEMS_CONTROL_INDEX = 2;
        private const int SCROLL_VIEWER_INDEX = 3;
        private const int EXPANDER_IS_EXPANDED_INDEX = 4;

        private static ILog _logger;

        /// <summary>
        /// Determine if the child element is visible inside the container element
        /// </summary>
        /// <param name="element">The child element</param>
        /// <param name="container">The container element that displays the children</param>
        /// <returns>True if the child element should be rendered</returns>
        private bool IsUserVisible(FrameworkElement element, FrameworkElement container)
        {
            // Items up to 200 pixels below the viewport count as visible, so they are rendered
            // before they scroll into view.
            const double PRELOAD_OFFSET = 200.0;

            // A hidden element has no layout relative to the container, so it is never counted as
            // visible.
            if (!element.IsVisible)
            {
                return false;
            }

            Rect bounds = element.TransformToAncestor(container).
                                  TransformBounds(new Rect(0.0, 0.0, element.ActualWidth, element.ActualHeight));
            var rect = new Rect(0.0, 0.0, container.ActualWidth, container.ActualHeight + PRELOAD_OFFSET);

            // Counting the element when either corner lies inside means rows cut off at the top or
            // bottom edge are still rendered.
            return rect.Contains(bounds.TopLeft) || rect.Contains(bounds.BottomRight);
        }

        /// <summary>
        /// Refresh the <see cref="IPartialRender.IsRendered"/> property for all of items inside the <see cref="parent"/>
        /// </summary>
        /// <param name="container"> the scroll panel </param>
        /// <param name="parent"> the <see cref="ItemsControl"/> instance that holds the <see cref="IPartialRender"/> items </param>
        private void RefreshIsRendered(ScrollViewer container, ItemsControl parent)
        {
            ScrollViewer scrollView = container;
            // The scan relies on item order matching screen order: it marks the first visible run
            // and then a few items after it.
            bool isVisibilityStarted = false;
            bool isVisibilityEnded = false;
            var visibleItemsCount = 0;

            foreach (IPartialRender item in parent.Items.OfType<IPartialRender>())
            {
                // Items already rendered are skipped and never reset, so the count below only
                // covers items not yet rendered.
                if (!item.IsRendered)
                {
                    // With recycling, an item far off screen may have no generated container; such
                    // an item is treated as not visible.
                    var element = (FrameworkElement)parent.ItemContainerGenerator.ContainerFromItem(item);

                    if (!isVisibilityEnded && element != null && IsUserVisible(element, scrollView))
                    {
                        isVisibilityStarted = true;
                    }
                    else if (isVisibilityStarted)
                    {
                        isVisibilityEnded = true;
                    }

                    if (isVisibilityStarted)
                    {
                        if (isVisibilityEnded)
                        {
                            // After the visible run ends, about five more items are still marked
                            // so short scrolls find them ready, then the loop stops.
                            if (++visibleItemsCount > 5)
                            {
                                break;
                            }
                        }

                        item.IsRendered = true;
                    }
                }
            }
        }

        /// <summary>
        /// Event handler for the <see cref="ScrollViewer.ScrollChanged"/> event of the <see cref="ScrollViewer"/> that contains the <see cref="ItemsControl"/>
        /// This event handler is trigerred because the ListView has VirtualizingPanel.IsVirtualizing="True" and VirtualizingPanel.VirtualizationMode="Recycling"
        /// </summary>
        /// <param name="sender"> The <see cref="ScrollViewer"/> which raised the <see cref="ScrollChanged"/> event </param>
        /// <param name="e"> The args </param>
        private void ParentContainer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            //This event handlers intercept the Mouse EnterEvent with this code
            if (!(e.Source is ScrollViewer))
            {
                // ScrollChanged bubbles, so nested scroll viewers inside items also raise it; only
                // events whose source is a ScrollViewer are used.
                return;
            }

            // Changes of 10 pixels or less are ignored to avoid rescanning every item during small
            // scroll or resize steps.
            if (Math.Abs(e.VerticalChange) > 10 || Math.Abs(e.ViewportHeightChange) > 10
                || Math.Abs(e.ViewportWidthChange) > 10 || e.ExtentHeightChange < 0)
            {
                // ExtentHeightChange < 0 usually means that the panel is resizing vertically to fit new items
                var scrollView = e.OriginalSource as ScrollViewer;

                // _itemsControl is set by Convert, so a scroll before the first conversion with an
                // expanded folder finds nothing to refresh.
                if (_itemsControl == null || _itemsControl.Items.Count == 0)
                {
                    return;
                }
                
                RefreshIsRendered(scrollView, _itemsControl);
            }
        }

        /// <summary>
        /// The ScrollViewer contains the ListView (or any other ItemsControl)
        /// </summary>
        /// <param name="elementIsRendered"> Will be set to TRUE if an element in the specified collection is chosen to be loaded </param>
        /// <param name="item"> The element that will need to be loaded </param>
        /// <param name="parent"> The MenuListView. </param>
        /// <param name="container"> The Scrollviewer. </param>
        /// <param name="isExpanded"><see cref="Expanded"/> Expand / Collapse flag of the item</param>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Values must arrive in the order of the index constants; an incomplete binding
            // renders the item, trading speed for a visible item.
            if (values.Count() != 5)
            {
                _logger.Error("The converter parameters are incomplete");
                return true;
            }

            var isExpanded = (bool)values[EXPANDER_IS_EXPANDED_INDEX];

            var elementIsRendered = (bool)values[ELEMENT_IS_RENDERED_INDEX];

            // A collapsed expander keeps the current flag without measuring layout.
            if (!isExpanded)
            {
                return elementIsRendered;
            }

            if (elementIsRendered)
            {
                // It is not efficient to recalculate all the items if it is already marked as IsRendered
                return true;
            }

            FrameworkElement item = values[ITEMS_CONTROL_ITEM_INDEX] as FrameworkElement;
            ScrollViewer container = values[SCROLL_VIEWER_INDEX] as ScrollViewer;

            // The items control is read as a ListBox; any other control type leaves the field null
            // and scroll refresh does nothing.
            _itemsControl = values[ITEMS_CONTROL_INDEX] as ListBox;

            // The handler is attached once per converter instance, to the first scroll viewer it
            // sees; the weak subscription keeps that viewer from holding the converter alive.
            if (_requieresHandler)
            {
                // ScrollChanged is triggerd by Scrollview when the Scrollview is resizing (vertically) to fit everything
                // so we cannot use LayoutUpdated (that fires often) because we will reset all the items

                WeakEventManager<ScrollViewer, ScrollChangedEventArgs>.AddHandler(container, "ScrollChanged", ParentContainer_ScrollChanged);
                _requieresHandler = false;
            }

            // This only decides the item being bound now; items scrolled into view later are set
            // by the ScrollChanged refresh.
            return IsUserVisible(item, container);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
