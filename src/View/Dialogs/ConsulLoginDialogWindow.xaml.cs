/*
 * Code-behind for a login dialog whose password is kept out of data binding. Each keystroke copies
 * the PasswordBox's SecurePassword into a data context that implements IPasswordDataSource. Any
 * "Password" change raised by that data context empties the box. The change listener is attached
 * through PropertyChangedEventManager, a weak-event subscription, so the view model does not hold
 * a strong reference to this window through it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Workstation.ViewModel.Interfaces;

namespace Workstation.View.Dialogs
{
    /// <summary>
    /// Interaction logic for ConsulLoginDialogWindow.xaml
    /// </summary>
    public partial class ConsulLoginDialogWindow : WorkStationWindowBase
    {
        public ConsulLoginDialogWindow()
        {
            InitializeComponent();
        }

        protected override void WorkStationWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            base.WorkStationWindow_DataContextChanged(sender, e);

            // The "as" cast lets a data context without IPasswordDataSource, or a null one, skip
            // the subscription instead of throwing.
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
                // Pushes the box's current contents as a SecureString rather than plain text.
                vm.Password = (sender as PasswordBox).SecurePassword;
            }
        }
    }
}
