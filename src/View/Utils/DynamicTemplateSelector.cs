/*
 * Picks a DataTemplate by the item's type from a list that is attached to the container or
 * inherited from an ancestor. It takes the first Template whose Value type the item is an instance
 * of, and otherwise falls back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;

namespace Workstation.View.Utils
{
    public class DynamicTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Inherits lets one collection set high in the tree reach every container below it, and
        /// elements that never set it share the single default instance.
        /// </summary>
        public static readonly DependencyProperty TemplatesProperty = DependencyProperty.RegisterAttached("Templates", typeof(TemplateCollection), typeof(DataTemplateSelector), new FrameworkPropertyMetadata(new TemplateCollection(), FrameworkPropertyMetadataOptions.Inherits));

        public static TemplateCollection GetTemplates(UIElement element)
        {
            return (TemplateCollection)element.GetValue(TemplatesProperty);
        }

        public static void SetTemplates(UIElement element, TemplateCollection collection)
        {
            element.SetValue(TemplatesProperty, collection);
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (!(container is UIElement))
                return base.SelectTemplate(item, container);

            var templates = GetTemplates(container as UIElement);

            if (templates == null || templates.Count == 0)
                return base.SelectTemplate(item, container);

            // Order matters: a base type listed first also matches derived items and shadows later
            // entries.
            foreach (var template in templates)
            {
                if (template.Value?.IsInstanceOfType(item) == true)
                    return template.DataTemplate;
            }
            return base.SelectTemplate(item, container);
        }

    }
}
