/*
 * Draws the drop-target highlight for GongSolutions drag and drop. On each render, it paints a
 * half-transparent rounded rectangle with a thin border over the item under the pointer, placed in
 * the adorned element's coordinates.
 */
using System.Windows;
using System.Windows.Media;
using GongSolutions.Wpf.DragDrop;

namespace Workstation.View.Widgets
{
    public class CustomDropTargetHighlightAdorner : DropTargetAdorner
    {
        private SolidColorBrush highlightBrush;
        private Pen borderPen;
        public CustomDropTargetHighlightAdorner(UIElement adornedElement, DropInfo dropInfo) : base(adornedElement, dropInfo)
        {
            highlightBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#E5EEF7");
            borderPen = new Pen((SolidColorBrush)new BrushConverter().ConvertFrom("#79B2EE"), 0.2);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var element = this.DropInfo.VisualTargetItem;
            
            if (element != null)
            {
                // The item's origin, translated into the adorned element's coordinates, gives the
                // top-left corner; its descendant bounds give the size, so the rectangle covers
                // everything the item draws.
                var rect = new Rect(element.TranslatePoint(new Point(), this.AdornedElement), VisualTreeHelper.GetDescendantBounds(element).Size);

                highlightBrush.Opacity = 0.5;
                // A corner radius of 2 on both axes gives slightly rounded corners.
                drawingContext.DrawRoundedRectangle(highlightBrush, borderPen, rect, 2, 2);
            }
        }
    }
}
