/*
 * Shows one overlay element above a content control through the WPF adorner layer. Setting
 * IsAdornerVisible, directly or through ShowAdorner and HideAdorner, calls UpdateAdorner, and so
 * does the Loaded event. UpdateAdorner adds a ContentAdorner that hosts AdornerContent, or removes
 * it again. At most one adorner exists at a time, and it is kept in _adorner.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Workstation.View
{
    /// <summary>
    /// Content control that lays AdornerContent (such as the busy or blocked mask of
    /// CustomizeWindowBase) over its content in the adorner layer while the adorner is shown.
    /// </summary>
    public class AdornedControl : ContentControl
    {
        public static readonly DependencyProperty AdornerContentProperty =
            DependencyProperty.Register("AdornerContent", typeof(FrameworkElement), typeof(AdornedControl), new PropertyMetadata(null));

        /// <summary>
        /// The callback runs on every change of the value, including before the control is loaded.
        /// At that point there is no layer yet, so the Loaded handler applies the value later.
        /// </summary>
        public static readonly DependencyProperty IsAdornerVisibleProperty =
            DependencyProperty.Register("IsAdornerVisible", typeof(bool), typeof(AdornedControl),
                new PropertyMetadata(false, (d, e) => ((AdornedControl)d).UpdateAdorner()));

        private ContentAdorner _adorner;

        public AdornedControl()
        {
            // The adorner layer exists only once the control is in a loaded window.
            Loaded += (s, e) => UpdateAdorner();
        }

        public FrameworkElement AdornerContent
        {
            get { return (FrameworkElement)GetValue(AdornerContentProperty); }
            set { SetValue(AdornerContentProperty, value); }
        }

        public bool IsAdornerVisible
        {
            get { return (bool)GetValue(IsAdornerVisibleProperty); }
            set { SetValue(IsAdornerVisibleProperty, value); }
        }

        public void ShowAdorner()
        {
            IsAdornerVisible = true;
        }

        public void HideAdorner()
        {
            IsAdornerVisible = false;
        }

        private void UpdateAdorner()
        {
            var layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
            {
                return;
            }
            // AdornerContent is read only when the adorner is created. Changing it while the
            // adorner is shown does not replace the element on screen.
            if (IsAdornerVisible && _adorner == null && AdornerContent != null)
            {
                _adorner = new ContentAdorner(this, AdornerContent);
                layer.Add(_adorner);
            }
            else if (!IsAdornerVisible && _adorner != null)
            {
                layer.Remove(_adorner);
                // Detach removes the element as a visual child of the old adorner. A WPF element
                // can have only one visual parent, so without this the same AdornerContent could
                // not be hosted by the next adorner.
                _adorner.Detach();
                _adorner = null;
            }
        }

        /// <summary>
        /// Hosts one element over the whole adorned control.
        /// </summary>
        private class ContentAdorner : Adorner
        {
            private readonly FrameworkElement _child;

            public ContentAdorner(UIElement adornedElement, FrameworkElement child) : base(adornedElement)
            {
                _child = child;
                // Together with VisualChildrenCount and GetVisualChild, this makes the element
                // part of the adorner's visual tree, so it is rendered and receives input.
                AddVisualChild(_child);
            }

            public void Detach()
            {
                RemoveVisualChild(_child);
            }

            protected override int VisualChildrenCount => 1;

            protected override Visual GetVisualChild(int index)
            {
                // There is exactly one child, so the index is not checked.
                return _child;
            }

            protected override Size MeasureOverride(Size constraint)
            {
                // The child is measured at the adorned control's rendered size rather than at the
                // given constraint. For example, a 300x200 control gets a 300x200 overlay covering
                // it completely.
                _child.Measure(AdornedElement.RenderSize);
                return AdornedElement.RenderSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                _child.Arrange(new Rect(finalSize));
                return finalSize;
            }
        }
    }
}
