/*
 * Lets a column width be set as an attached value on a GridViewColumnHeader and copies each new
 * value onto the header's GridViewColumn.
 */
using System.Windows;
using System.Windows.Controls;

namespace Workstation.View.AttachedProperties
{
    public class GridViewColumnWidthAttached
    {
        /// <summary>
        /// The default of 0.0 triggers no callback, so columns keep their own width until a value
        /// is set.
        /// </summary>
        public static DependencyProperty ColumnWidthProperty = DependencyProperty.RegisterAttached("ColumnWidth", typeof(double), typeof(GridViewColumnWidthAttached), new UIPropertyMetadata(0.0, OnColumnWidthChanged));

        public static double GetColumnWidth(DependencyObject dependencyObject)
        {
            return (double)dependencyObject.GetValue(ColumnWidthProperty);
        }

        public static void SetColumnWidth(DependencyObject dependencyObject, double value)
        {
            dependencyObject.SetValue(ColumnWidthProperty, value);
        }

        static void OnColumnWidthChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            GridViewColumnHeader gridViewColumnHeader = dependencyObject as GridViewColumnHeader;
            var newColumnWidth = (double)dependencyPropertyChangedEventArgs.NewValue;
            var oldColumnWidth = (double)dependencyPropertyChangedEventArgs.OldValue;

            // Headers without a column, and elements that aren't headers, are skipped.
            if (gridViewColumnHeader != null && gridViewColumnHeader.Column != null)
            {
                if (newColumnWidth != oldColumnWidth)
                {
                    // The copy is one-way: a user resizing the column does not update ColumnWidth.
                    // Setting 0 gives the column zero width.
                    gridViewColumnHeader.Column.Width = newColumnWidth;
                }
            }
        }
    }
}
