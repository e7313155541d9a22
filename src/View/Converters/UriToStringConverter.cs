/*
 * Shows a Uri as text, either its full local path or only its last segment, and parses text back
 * into an absolute Uri. The parameter "true", in any case, picks the last-segment form.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Workstation.View.Converters
{
    public class UriToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isRelativePath = false;
            bool.TryParse(parameter as string, out isRelativePath);

            var uri = value as Uri;

            if (uri == null)
            {
                return string.Empty;
            }

            if ((uri.Segments.Length > 0) && isRelativePath)
            {
                return uri.Segments.Last();
            }

            return uri.LocalPath;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isRelativePath = false;
            bool.TryParse(parameter as string, out isRelativePath);

            string stringValue = value as string;
            if (string.IsNullOrEmpty(stringValue))
            {
                return null;
            }

            if (isRelativePath)
            {
                return new Uri(string.Format("file://{0}", stringValue), UriKind.Absolute);
            }

            return new Uri(stringValue, UriKind.Absolute);
        }
    }
}
