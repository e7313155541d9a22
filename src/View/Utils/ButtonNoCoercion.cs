/*
 * Lets a button keep exactly the IsEnabled value assigned to it. The static constructor overrides
 * the property's metadata for this type with a default of true and a pass-through coercion, which
 * replaces WPF's coercion that folds in the parent's enabled state and IsEnabledCore.
 */
using Common.Logging;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Workstation.View.Utils
{
    public class ButtonNoCoercion : Button
    {
        private static ILog _logger = LogManager.GetLogger(typeof(ButtonNoCoercion).FullName);

        static ButtonNoCoercion()
        {
            try
            {
                IsEnabledProperty.OverrideMetadata(typeof(ButtonNoCoercion),
                            new FrameworkPropertyMetadata(true,
                                                          IsEnabledPropertyChanged,
                                                          CoerceIsEnabled));
            }
            catch (Exception ex)
            {
                // A failure is only logged, which leaves the inherited metadata in place.
                _logger.Error(ex);
            }
        }

        private static void IsEnabledPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
        }

        /// <summary>
        /// Returning the input unchanged means a disabled parent or command no longer forces this
        /// button to false.
        /// </summary>
        private static object CoerceIsEnabled(DependencyObject source, object value)
        {
            return value;
        }
    }
}
