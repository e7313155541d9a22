/*
 * Code-behind for a password-change dialog that feeds two PasswordBoxes into a
 * PasswordChangeDialogViewModel data context on every edit. The first box goes to Password and the
 * retype box goes to RetypedPassword. Values only flow from the view to the view model here.
 */
using Workstation.ViewModel;
using System.Security;
using System.Windows;
using System.Windows.Controls;

namespace Workstation.View.Dialogs
{
    /// <summary>
    /// Interaction logic for PasswordChangeDialogWindow.xaml
    /// </summary>
    public partial class PasswordChangeDialogWindow : WorkStationWindowBase
    {
        public PasswordChangeDialogWindow()
        {
            InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordChangeDialogViewModel vm = (PasswordChangeDialogViewModel)DataContext;
            SecureString b = ((PasswordBox)sender).SecurePassword;
            vm.Password = b;
        }

        private void RetypePasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Direct cast, so any other data context type throws InvalidCastException.
            PasswordChangeDialogViewModel vm = (PasswordChangeDialogViewModel)DataContext;
            SecureString b = ((PasswordBox)sender).SecurePassword;
            vm.RetypedPassword = b;
        }
    }
}
