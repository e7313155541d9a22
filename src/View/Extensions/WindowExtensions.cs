/*
 * Reports whether a WPF window is being shown as a dialog by reading Window's non-public
 * _showingAsDialog field through reflection.
 */
using System.Reflection;
using System.Windows;

namespace Workstation.View.Extensions
{
    // https://stackoverflow.com/questions/2385281/determine-if-a-wpf-window-is-modal
    public static class WindowExtensions
    {
        public static bool IsModal(this Window window)
        {
            var fieldInfo = typeof(Window).GetField("_showingAsDialog", BindingFlags.Instance | BindingFlags.NonPublic);
            // If the field does not exist on the running framework, the result is false instead of
            // an exception.
            return fieldInfo is object && (bool)fieldInfo.GetValue(window);
        }
    }
}
