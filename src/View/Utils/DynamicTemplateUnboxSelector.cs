/*
 * Chooses a DataTemplate from the inherited UnboxTemplates list by the type of the item's DataItem
 * property rather than the item itself, so wrapper objects can be templated by what they wrap.
 * Anything else falls back to the base selector.
 */
using Common.Logging;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Workstation.View.Utils
{
    public class DynamicTemplateUnboxSelector : DataTemplateSelector
    {
        private static ILog _logger = LogManager.GetLogger(typeof(DynamicTemplateUnboxSelector));

        /// <summary>
        /// Registered under its own name so it can sit beside the Templates attached property on
        /// the same elements.
        /// </summary>
        public static readonly DependencyProperty UnboxTemplatesProperty = DependencyProperty.RegisterAttached("UnboxTemplates", typeof(TemplateCollection), typeof(DataTemplateSelector), new FrameworkPropertyMetadata(new TemplateCollection(), FrameworkPropertyMetadataOptions.Inherits));

        public static TemplateCollection GetUnboxTemplates(UIElement element)
        {
            return (TemplateCollection)element.GetValue(UnboxTemplatesProperty);
        }

        public static void SetUnboxTemplates(UIElement element, TemplateCollection collection)
        {
            element.SetValue(UnboxTemplatesProperty, collection);
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (!(container is UIElement))
                return base.SelectTemplate(item, container);

            var heyTemplates = GetUnboxTemplates(container as UIElement);

            if (heyTemplates == null || heyTemplates.Count == 0)
                return base.SelectTemplate(item, container);

            try
            {
                // Dynamic binding resolves DataItem at runtime, so an item without that member, or
                // a null item, throws a RuntimeBinderException here.
                dynamic value = item;
                dynamic dataItem = value.DataItem;

                foreach (var heyTemplate in heyTemplates)
                {
                    // The first matching entry wins, and a null Value or a null DataItem never
                    // matches.
                    if (heyTemplate.Value?.IsInstanceOfType(dataItem) == true)
                        return heyTemplate.DataTemplate;
                }

                // Since it's a RuntimeBinder exception.
                // If the passed in object doesn't have
                // the DataItem property then throw
                // the following error
                // Note: lower version of .NET framework don't support Dynamic keyword.
            }
            catch (Exception ex)
            {
                // The failure is logged and the method continues to the base fallback instead of
                // throwing.
                _logger.Fatal("The data type isn't supported because DataItem property is required", ex);
            }

            return base.SelectTemplate(item, container);
        }

    }
}
