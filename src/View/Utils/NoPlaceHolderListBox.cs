using System.Windows.Controls;

namespace Workstation.View.Utils
{
    /// <summary>
    /// A list box whose keyboard navigation never lands on a placeholder item: the style for this type in
    /// View/EventHandlers/ListBoxEventHandlers.xaml hooks its key and size events.
    /// </summary>
    public class NoPlaceHolderListBox : ListBox
    {
    }
}
