// Stand-in for GongSolutions.Wpf.DragDrop (WPF drag and drop helpers), written from the program's
// callers: the drag source / drop target contracts and the attached properties that drive them.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDragSource
    {
        bool CanStartDrag(IDragInfo dragInfo);
        void StartDrag(IDragInfo dragInfo);
        void Dropped(IDropInfo dropInfo);
        void DragCancelled();
        bool TryCatchOccurredException(Exception exception);
    }

    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);
        void Drop(IDropInfo dropInfo);
    }

    /// <summary>
    /// GongSolutions' IDragInfo also gives SourceItems and SourceCollection for a multi-item drag;
    /// this stub tracks a single SourceItem.
    /// </summary>
    public interface IDragInfo
    {
        /// <summary>
        /// The element the drag started on; DragStartPosition is relative to it.
        /// </summary>
        UIElement VisualSource { get; }
        Point DragStartPosition { get; }
        /// <summary>
        /// The data context of the item container under the mouse when the drag started.
        /// </summary>
        object SourceItem { get; }
        object Data { get; set; }
        object DataObject { get; set; }
        DragDropEffects Effects { get; set; }
    }

    /// <summary>
    /// The library's IDropInfo also reports InsertIndex, InsertPosition, TargetCollection and the
    /// visual target; this stub has only these four members, so a handler cannot learn where in the
    /// list the drop falls.
    /// </summary>
    public interface IDropInfo
    {
        object Data { get; }
        object TargetItem { get; }
        Type DropTargetAdorner { get; set; }
        DragDropEffects Effects { get; set; }
    }

    internal class DragInfo : IDragInfo
    {
        public DragInfo(UIElement visualSource, Point dragStartPosition, object sourceItem)
        {
            VisualSource = visualSource;
            DragStartPosition = dragStartPosition;
            SourceItem = sourceItem;
        }

        public UIElement VisualSource { get; }
        public Point DragStartPosition { get; }
        public object SourceItem { get; }
        public object Data { get; set; }
        public object DataObject { get; set; }
        public DragDropEffects Effects { get; set; }
    }

    public class DropInfo : IDropInfo
    {
        internal DropInfo(object data, FrameworkElement visualTargetItem)
        {
            Data = data;
            VisualTargetItem = visualTargetItem;
            TargetItem = visualTargetItem?.DataContext;
        }

        public object Data { get; }
        public object TargetItem { get; }
        /// <summary>
        /// The item container under the mouse, or null over empty space.
        /// </summary>
        public UIElement VisualTargetItem { get; }
        public Type DropTargetAdorner { get; set; }
        public DragDropEffects Effects { get; set; }
    }

    /// <summary>
    /// Base of the adorners a drop target asks for through IDropInfo.DropTargetAdorner; the type
    /// is created with (UIElement adornedElement, DropInfo dropInfo).
    /// </summary>
    public abstract class DropTargetAdorner : Adorner
    {
        protected DropTargetAdorner(UIElement adornedElement, DropInfo dropInfo) : base(adornedElement)
        {
            DropInfo = dropInfo;
            IsHitTestVisible = false;
        }

        public DropInfo DropInfo { get; }
    }

    /// <summary>
    /// Attached properties: an element with IsDragSource starts a drag of its item under the mouse
    /// once the mouse moves beyond the system drag distance, asking its DragHandler; an element
    /// with IsDropTarget asks its DropHandler on drag over and drop.
    /// </summary>
    public static class DragDrop
    {
        private static DragInfo _dragInfo;
        private static IDragSource _dragSourceHandler;
        private static DropTargetAdorner _adorner;

        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDropTargetChanged));

        public static readonly DependencyProperty DragHandlerProperty =
            DependencyProperty.RegisterAttached("DragHandler", typeof(IDragSource), typeof(DragDrop));

        public static readonly DependencyProperty DropHandlerProperty =
            DependencyProperty.RegisterAttached("DropHandler", typeof(IDropTarget), typeof(DragDrop));

        public static bool GetIsDragSource(UIElement target) => (bool)target.GetValue(IsDragSourceProperty);
        public static void SetIsDragSource(UIElement target, bool value) => target.SetValue(IsDragSourceProperty, value);
        public static bool GetIsDropTarget(UIElement target) => (bool)target.GetValue(IsDropTargetProperty);
        public static void SetIsDropTarget(UIElement target, bool value) => target.SetValue(IsDropTargetProperty, value);
        public static IDragSource GetDragHandler(UIElement target) => (IDragSource)target.GetValue(DragHandlerProperty);
        public static void SetDragHandler(UIElement target, IDragSource value) => target.SetValue(DragHandlerProperty, value);
        public static IDropTarget GetDropHandler(UIElement target) => (IDropTarget)target.GetValue(DropHandlerProperty);
        public static void SetDropHandler(UIElement target, IDropTarget value) => target.SetValue(DropHandlerProperty, value);

        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.PreviewMouseLeftButtonDown -= SourceMouseLeftButtonDown;
            element.PreviewMouseMove -= SourceMouseMove;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += SourceMouseLeftButtonDown;
                element.PreviewMouseMove += SourceMouseMove;
            }
        }

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.AllowDrop = (bool)e.NewValue;
            element.DragOver -= TargetDragOver;
            element.DragLeave -= TargetDragLeave;
            element.Drop -= TargetDrop;
            if ((bool)e.NewValue)
            {
                element.DragOver += TargetDragOver;
                element.DragLeave += TargetDragLeave;
                element.Drop += TargetDrop;
            }
        }

        /// <summary>
        /// The closest item container (ListBoxItem, TreeViewItem, ...) around the element, if it
        /// lies within the owner.
        /// </summary>
        private static FrameworkElement ItemContainerAt(UIElement owner, object originalSource)
        {
            var container = originalSource is DependencyObject element ? ItemsControl.ContainerFromElement(null, element) as FrameworkElement : null;
            return container != null && owner.IsAncestorOf(container) ? container : null;
        }

        /// <summary>
        /// A drag can only start from an item.
        /// </summary>
        private static void SourceMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var element = (UIElement)sender;
            var container = ItemContainerAt(element, e.OriginalSource);
            _dragInfo = container == null ? null : new DragInfo(element, e.GetPosition(element), container.DataContext);
        }

        private static void SourceMouseMove(object sender, MouseEventArgs e)
        {
            var dragInfo = _dragInfo;
            var element = (UIElement)sender;
            if (dragInfo == null || dragInfo.VisualSource != element || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            var moved = e.GetPosition(element) - dragInfo.DragStartPosition;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            _dragInfo = null;
            var handler = GetDragHandler(element);
            // Without a DragHandler no drag starts here, unlike GongSolutions, which then uses its
            // default drag handler to drag the selected items.
            if (handler == null || !handler.CanStartDrag(dragInfo))
            {
                return;
            }
            try
            {
                handler.StartDrag(dragInfo);
                var data = dragInfo.DataObject ?? dragInfo.Data;
                if (data != null && dragInfo.Effects != DragDropEffects.None)
                {
                    _dragInfo = dragInfo;
                    _dragSourceHandler = handler;
                    if (System.Windows.DragDrop.DoDragDrop(element, data, dragInfo.Effects) == DragDropEffects.None)
                    {
                        handler.DragCancelled();
                    }
                }
            }
            catch (Exception ex) when (handler.TryCatchOccurredException(ex))
            {
                // The handler has dealt with it.
            }
            finally
            {
                _dragInfo = null;
                _dragSourceHandler = null;
            }
        }

        /// <summary>
        /// A drag started here carries the source's data; a drag from elsewhere carries its own.
        /// </summary>
        private static DropInfo CreateDropInfo(UIElement target, DragEventArgs e)
        {
            return new DropInfo(_dragInfo?.Data ?? e.Data, ItemContainerAt(target, e.OriginalSource));
        }

        private static void TargetDragOver(object sender, DragEventArgs e)
        {
            var element = (UIElement)sender;
            var dropInfo = CreateDropInfo(element, e);
            // Without a DropHandler the effects stay None here, unlike GongSolutions, whose
            // default drop handler accepts moves and copies into a compatible target collection.
            GetDropHandler(element)?.DragOver(dropInfo);
            e.Effects = dropInfo.Effects;
            e.Handled = true;

            RemoveAdorner();
            var layer = AdornerLayer.GetAdornerLayer(element);
            if (dropInfo.DropTargetAdorner != null && layer != null)
            {
                _adorner = (DropTargetAdorner)Activator.CreateInstance(dropInfo.DropTargetAdorner, element, dropInfo);
                layer.Add(_adorner);
            }
        }

        private static void TargetDragLeave(object sender, DragEventArgs e)
        {
            RemoveAdorner();
        }

        private static void TargetDrop(object sender, DragEventArgs e)
        {
            RemoveAdorner();
            var element = (UIElement)sender;
            var dropInfo = CreateDropInfo(element, e);
            var handler = GetDropHandler(element);
            // Without a DropHandler the drop is ignored and left unhandled here, whereas
            // GongSolutions hands it to its default drop handler, which inserts the items into the
            // target collection.
            if (handler == null)
            {
                return;
            }
            handler.DragOver(dropInfo);
            handler.Drop(dropInfo);
            _dragSourceHandler?.Dropped(dropInfo);
            e.Effects = dropInfo.Effects;
            e.Handled = true;
        }

        private static void RemoveAdorner()
        {
            if (_adorner != null)
            {
                AdornerLayer.GetAdornerLayer(_adorner.AdornedElement)?.Remove(_adorner);
                _adorner = null;
            }
        }
    }
}
