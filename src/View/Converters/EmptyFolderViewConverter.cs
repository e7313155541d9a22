/*
 * Chooses whether the empty-folder view applies. It returns false for the Folder and Applications
 * smart folders, so they use the menu list view, and true for every other smart folder.
 */
using System;
using System.Windows.Data;
using Workstation.ViewModel.Enums;

namespace Workstation.View.Converters
{
    public class EmptyFolderViewConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Attempt to use the Menu List View if is a Folder
            var smartFolder = (SmartFolder)value;
            if (smartFolder.Equals(SmartFolder.Folder) || smartFolder.Equals(SmartFolder.Applications))
            {
                return false;
            }
            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
