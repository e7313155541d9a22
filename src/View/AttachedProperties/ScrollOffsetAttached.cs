/*
 * Drives a ScrollViewer's vertical position from a bindable offset. Both attached properties live
 * on the same element: ScrollOffset holds the target offset and ScrollViewer names the viewer to
 * move. Each change callback applies the offset whenever both are present, so the two can be set
 * in either order.
 */
using System.Windows;
using System.Windows.Controls;

namespace Workstation.View.AttachedProperties
{
    public class ScrollOffsetAttached
    {
        public static readonly DependencyProperty ScrollViewerProperty =
            DependencyProperty.RegisterAttached("ScrollViewer", typeof(ScrollViewer), typeof(ScrollOffsetAttached),
                new FrameworkPropertyMetadata(null, OnScrollViewerChanged));


        public static ScrollViewer GetScrollViewer(UIElement uiElement)
        {
            return (ScrollViewer)uiElement.GetValue(ScrollViewerProperty);
        }

        public static void SetScrollViewer(UIElement uiElement, ScrollViewer value)
        {
            uiElement.SetValue(ScrollViewerProperty, value);
        }

        private static void OnScrollViewerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as UIElement;

            if (element == null)
            {
                return;
            }

            // Clearing the viewer to null does nothing.
            if (e.NewValue is ScrollViewer)
            {
                var sc = e.NewValue as ScrollViewer;
                // An offset set before the viewer arrives is applied here; with none set, the
                // default 0.0 scrolls to the top.
                var offset = GetScrollOffset(element);

                sc.ScrollToVerticalOffset(offset);
            }
        }

        public static readonly DependencyProperty ScrollOffsetProperty =
            DependencyProperty.RegisterAttached("ScrollOffset", typeof(double), typeof(ScrollOffsetAttached),
                new FrameworkPropertyMetadata(0.0, OnScrollOffsetChanged));


        public static double GetScrollOffset(UIElement uiElement)
        {
            return (double)uiElement.GetValue(ScrollOffsetProperty);
        }

        public static void SetScrollOffset(UIElement uiElement, double value)
        {
            uiElement.SetValue(ScrollOffsetProperty, value);
        }

        /// <summary>
        /// Scrolling is one-way: the user scrolling the viewer does not write back to ScrollOffset.
        /// </summary>
        private static void OnScrollOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as UIElement;

            if (element == null)
            {
                return;
            }

            ScrollViewer sc = GetScrollViewer(element);

            // Without a viewer the value just stays stored until OnScrollViewerChanged applies it.
            if (sc == null)
            {
                return;
            }

            if (!(e.NewValue is double))
            {
                return;
            }

            sc.ScrollToVerticalOffset((double)e.NewValue);
        }
    }
}
