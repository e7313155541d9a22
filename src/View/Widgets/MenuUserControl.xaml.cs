using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Workstation.View.Widgets
{
    /// <summary>
    /// Interaction logic for MenuUserControl.xaml
    /// </summary>
    public partial class MenuUserControl : UserControl
    {
        public MenuUserControl()
        {
            this.InitializeComponent();
        }


        // These handle the workaround to a problem where the user is required to
        // click twice to access any submenu, becuase something is active that needs
        // to be deactivated before the underlying click action is registered.
        // Executing the item commands for in the event that a submenu is opening
        // is the workaround for that problem.
        private void SubmenuOpenedHandler(object sender, RoutedEventArgs e)
        {
            // Marking the event handled stops the routed event from reaching parent MenuItems, so
            // a nested submenu runs only its own command.
            e.Handled = true;

            // The style registers this handler only for MenuItem, so the sender is a MenuItem.
            MenuItem menuItem = sender as MenuItem;

            ICommand command = menuItem.Command;
            // The item's DataContext is passed as the command parameter, not its CommandParameter.
            object parameter = menuItem.DataContext;

            // A missing command or one that cannot run lets the submenu open without any action.
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
