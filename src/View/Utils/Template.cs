/*
 * Defines the entries a template selector reads: each one pairs a Type with a DataTemplate, and a
 * list of them is matched in order against items.
 */
using System;
using System.Windows;

namespace Workstation.View.Utils
{
    /// <summary>
    /// Deriving from DependencyObject lets both properties be set or bound in XAML.
    /// </summary>
    public class Template : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(Type), typeof(Template));
        public Type Value
        {
            get
            {
                return (Type)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        public static readonly DependencyProperty DataTemplateProperty = DependencyProperty.Register("DataTemplate", typeof(System.Windows.DataTemplate), typeof(Template));
        public DataTemplate DataTemplate
        {
            get
            {
                return (DataTemplate)GetValue(DataTemplateProperty);
            }
            set
            {
                SetValue(DataTemplateProperty, value);
            }
        }
    }

    /// <summary>
    /// A plain List, so changes made after assignment raise no notification.
    /// </summary>
    public class TemplateCollection : System.Collections.Generic.List<Template> { }

}
