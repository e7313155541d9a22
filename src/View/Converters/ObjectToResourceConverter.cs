using System;
using System.Windows;
using System.Windows.Data;
using Workstation.Model.Domain.Local;
using Workstation.Utils;
using Workstation.View.Utils;

namespace Workstation.View.Converters
{
    /// <summary>
    /// Contains the Image Resources.
    /// </summary>
    public class ObjectToResourceConverter : IValueConverter
    {
        /// <summary>
        /// The Product's View ResourceDictionary.
        /// </summary>
        public ResourceDictionary TargetResourceDictionary { get; set; }

        /// <summary>
        /// Optional: If an Enum doesn't produce a key match, should it utilize its Description.
        /// </summary>
        public bool ShouldFallbackToDescriptionForEnums { get; set; }

        /// <summary>
        /// Find the matching object string value representation in the TargetResourceDictionary.
        /// If TargetResourceDictionary is null, then just use the value's default ToString handling.
        /// </summary>
        /// <param name="value">The Object value</param>
        /// <param name="parameter">An optional addition for the passed in Object value, can be null.</param>
        public virtual object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // With a string parameter the key is that format applied to the value, for example
            // "{0}Icon" with value Save gives "SaveIcon".
            var stringKeyValue = value.ToString();
            var stringParam = parameter as string;
            if (stringParam != null)
            {
                stringKeyValue = String.Format(stringParam, value.ToString());
            }

            if (TargetResourceDictionary == null)
            {
                // Without a dictionary an enum with no parameter shows its description; everything
                // else shows the key text.
                if (string.IsNullOrEmpty(stringParam) && value.GetType().IsEnum)
                {
                    return (value as Enum).GetDescription();
                }
                else
                {
                    return stringKeyValue;
                }
            }

            if (TargetResourceDictionary.Contains(stringKeyValue))
            {
                return TargetResourceDictionary[stringKeyValue];
            }
            else if (ShouldFallbackToDescriptionForEnums && value.GetType().IsEnum)
            {
                return (value as Enum).GetDescription();
            }
            else if (!string.IsNullOrEmpty(value as string))
            {
                // The cache uses the raw value, not the formatted key, so with a parameter the
                // path itself is looked up and stored.
                var keyValue = value as string;

                if (!TargetResourceDictionary.Contains(keyValue))
                {
                    TargetResourceDictionary.Add(keyValue, BitmapImageHelpers.CreateBitmapImageFromPath(keyValue));
                }

                return TargetResourceDictionary[keyValue];
            }

            return DependencyProperty.UnsetValue;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
