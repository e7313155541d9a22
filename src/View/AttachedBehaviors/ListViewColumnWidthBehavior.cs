/*
 * Enforces a minimum width on ListView grid columns and can block column resizing altogether. It
 * listens for thumb drag events bubbling up from the column headers. It reacts only to thumbs
 * templated inside a GridViewColumnHeader, so other thumbs such as scroll bars are ignored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using Workstation.View.Extensions;

namespace Workstation.View.AttachedBehaviors
{
    public class ListViewColumnWidthBehavior : Behavior<ListView>
    {
        private static int MIN_WIDTH = 50;
        /// <summary>
        /// Handlers are kept in fields so OnDetaching removes the same delegate instances that
        /// OnAttached added.
        /// </summary>
        private DragDeltaEventHandler _dragDeltaEventHandler;
        private DragStartedEventHandler _dragStartEventHandler;

        public static readonly DependencyProperty MinColumnWidthProperty =
            DependencyProperty.Register("MinColumnWidth", typeof(int), typeof(ListViewColumnWidthBehavior), new UIPropertyMetadata(MIN_WIDTH));

        /// <summary>
        /// The default comes from MIN_WIDTH (50) and is compared with the column's ActualWidth in
        /// device-independent units.
        /// </summary>
        public int MinColumnWidth
        {
            get { return (int)GetValue(MinColumnWidthProperty); }
            set { SetValue(MinColumnWidthProperty, value); }
        }

        public static readonly DependencyProperty AllowColumnResizeProperty =
            DependencyProperty.Register("AllowColumnResize", typeof(bool), typeof(ListViewColumnWidthBehavior), new UIPropertyMetadata(true));

        public bool AllowColumnResize
        {
            get { return (bool)GetValue(AllowColumnResizeProperty); }
            set { SetValue(AllowColumnResizeProperty, value); }
        }

        public ListViewColumnWidthBehavior()
        {
            _dragDeltaEventHandler = ListViewColumnDragDeltaHandler;
            _dragStartEventHandler = ColumnStartDragHandler;
        }

        void ListViewColumnDragDeltaHandler(object sender, DragDeltaEventArgs e)
        {
            if ((e.OriginalSource as Thumb)?.TemplatedParent is GridViewColumnHeader columnHeader)
            {
                if (columnHeader.Column != null)
                {
                    // Runs on every drag step: with MinColumnWidth 50, dragging a column down to
                    // 30 resets its Width to 50.
                    if (columnHeader.Column.ActualWidth < MinColumnWidth)
                    {
                        columnHeader.Column.Width = MinColumnWidth;
                    }
                }
            }
        }

        void ColumnStartDragHandler(object sender, DragStartedEventArgs e)
        {
            // Cancelling at drag start stops the resize before any width changes.
            if (!AllowColumnResize && (e.OriginalSource as Thumb)?.TemplatedParent is GridViewColumnHeader)
            {
                e.Handled = true;
                ((Thumb)e.OriginalSource).CancelDrag();
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Passing true delivers the events even after another handler has marked them handled.
            AssociatedObject.AddHandler(Thumb.DragDeltaEvent, _dragDeltaEventHandler, true);
            AssociatedObject.AddHandler(Thumb.DragStartedEvent, _dragStartEventHandler, true);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (AssociatedObject != null)
            {
                AssociatedObject.RemoveHandler(Thumb.DragDeltaEvent, _dragDeltaEventHandler);
                AssociatedObject.RemoveHandler(Thumb.DragStartedEvent, _dragStartEventHandler);
            }
        }
    }
}
