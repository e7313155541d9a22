/*
 * Maps a value to an image from ImagesDictionary by using its text as the resource key. It can
 * also turn an image path into an image, which is then cached in the same dictionary.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Workstation.View.Utils;

namespace Workstation.View.Converters
{
    public class EnumToIconConverter : IValueConverter
    {
        public ResourceDictionary ImagesDictionary { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return DependencyProperty.UnsetValue;
            }

            string workstationObjectType = value.ToString();
            if (parameter is string)
            {
                // A string parameter is a format for the key: value Folder with "{0}Small" looks
                // up "FolderSmall".
                workstationObjectType = string.Format(parameter as string, value.ToString());
            }

            if (ImagesDictionary == null)
            {
                throw new ArgumentNullException("ImagesDictionary",
                    "The Images Dictionary on the image converter cannot be null");
            }

            if (ImagesDictionary.Contains(workstationObjectType))
            {
                return ImagesDictionary[workstationObjectType];
            }

            // String values missing from the dictionary are taken as image paths; the raw value is
            // used, not the formatted key.
            if (value is string)
            {
                // the value should be the image path
                string imagePath = value as string;

                if (!ImagesDictionary.Contains(imagePath))
                {
                    // The created image is added to the shared dictionary, so later conversions of
                    // the same path reuse it.
                    ImagesDictionary.Add(imagePath, imagePath.CreateCanvasImageFromPath());
                }

                return ImagesDictionary[imagePath];
            }

            // UnsetValue makes the binding fall back to its FallbackValue or the property default.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
