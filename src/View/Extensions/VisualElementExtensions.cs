/*
 * Visual-tree search helpers. GetDescendant does a depth-first, pre-order search that can return
 * the element itself. GetAncestor walks upward from the parent, excluding the starting element.
 */
using System.Windows;
using System.Windows.Media;

namespace Workstation.View.Extensions
{
    public static class VisualElementExtensions
    {
        public static T GetDescendant<T>(this Visual element) where T : DependencyObject
        {
            if (element is T)
            {
                return element as T;
            }
 
            T descendant = default(T);
            // Applies the template first so template-generated children are present when the
            // children are counted.
            if (element is FrameworkElement)
            {
                (element as FrameworkElement).ApplyTemplate();
            }
 
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                descendant = (VisualTreeHelper.GetChild(element, i) as Visual).GetDescendant<T>();
                // Stops at the first match in child order, so the result is the first match
                // depth-first, not the shallowest one.
                if (descendant != null)
                {
                   break;
                }
            }
 
            return descendant;
        }

        public static T GetAncestor<T>(this Visual element) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(element);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            // Returns null when the root is reached without finding a T.
            return parent as T;
        }
    }
}
