/*
 * Code-behind for a login dialog that bridges its PasswordBox to an IPasswordDataSource view
 * model. Typing sends the box's SecurePassword to the view model's Password. A "Password" change
 * notification from the view model empties the box. The notification is subscribed weakly through
 * PropertyChangedEventManager, so this window can be collected while the view model lives on.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Workstation.ViewModel.Interfaces;

namespace Workstation.View.Dialogs
{
    /// <summary>
    /// Interaction logic for GenericLoginDialogWindow.xaml
    /// </summary>
    public partial class GenericLoginDialogWindow : WorkStationWindowBase
    {
        public GenericLoginDialogWindow()
        {
            InitializeComponent();
        }
        protected override void WorkStationWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            base.WorkStationWindow_DataContextChanged(sender, e);

            // A data context that is null or lacks IPasswordDataSource gets no subscription rather
            // than an exception.
            var vm = this.DataContext as IPasswordDataSource;

            if (vm != null)
            {
                PropertyChangedEventManager.AddHandler(vm, PasswordChanged, "Password");
            }
        }

        private void PasswordChanged(object sender, PropertyChangedEventArgs e)
        {
            this.PasswordBox.Clear();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as IPasswordDataSource;

            if (vm != null)
            {
                // The handler runs on every edit, so the view model always holds the box's latest
                // contents.
                vm.Password = (sender as PasswordBox).SecurePassword;
            }
        }
    }
}
