/*
 * Resolves localized text from the application's resources through the base resource converter.
 * For enum values with no parameter, the enum's localization key format is used as the parameter.
 */
using Workstation.Utils;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Workstation.View.Converters
{
    public class LocalizedTextResourceConverter : ObjectToResourceConverter
    {
        public LocalizedTextResourceConverter()
        {
            // Application.Current is null outside a running WPF application, in which case the
            // dictionary stays null. The base converter then returns formatted strings or enum
            // descriptions instead of resources.
            TargetResourceDictionary = GetApplicationResource();
        }

        /// <summary>
        /// In the EVRELORWidgets, it is static. Dynamically change the Localized resource keys.
        /// </summary>
        protected ResourceDictionary GetApplicationResource()
        {
            return Application.Current?.Resources;
        }

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var keyToCheck = parameter as string;
            if (value != null && value is Enum && string.IsNullOrEmpty(keyToCheck))
            {
                // The key format becomes the base converter's format string, which receives
                // value.ToString() as {0}.
                keyToCheck = (value as Enum).GetLocalizationKeyFormat();
            }

            return base.Convert(value, targetType, keyToCheck, culture);
        }
    }
}
