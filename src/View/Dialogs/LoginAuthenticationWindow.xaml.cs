/*
 * Code-behind for the login authentication dialog. On every keystroke it pushes the PasswordBox's
 * SecurePassword into a LoginAuthenticationDialogViewModel data context. It clears the box
 * whenever the data context raises PropertyChanged for "Password". The subscription uses a plain
 * += handler, so the view model keeps a strong reference to this window while subscribed.
 */
using GalaSoft.MvvmLight;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Workstation.ViewModel;
using Workstation.ViewModel.Dialogs;

namespace Workstation.View.Dialogs
{
    /// <summary>
    /// Interaction logic for LoginAuthenticationWindow.xaml
    /// </summary>
    public partial class LoginAuthenticationWindow : WorkStationWindowBase
    {
        public LoginAuthenticationWindow()
        {
            InitializeComponent();
        }
        protected override void WorkStationWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            base.WorkStationWindow_DataContextChanged(sender, e);

            // This is a direct cast, so a data context that is not a WorkstationViewModelBase
            // throws InvalidCastException. A null data context passes the cast and is skipped by
            // the check below.
            var vm = (WorkstationViewModelBase)this.DataContext;

            if (vm != null)
            {
                vm.PropertyChanged += Vm_PropertyChanged;
            }
        }

        private void Vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only "Password" notifications clear the box; all other property names are ignored.
            if ("Password" == e.PropertyName)
            {
                this.PasswordBox.Clear();
            }
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // This handler requires the data context to be exactly a
            // LoginAuthenticationDialogViewModel, which is narrower than the base type used for
            // the subscription.
            var vm = (LoginAuthenticationDialogViewModel)this.DataContext;
            vm.Password = ((PasswordBox)sender).SecurePassword;
        }
    }
}
