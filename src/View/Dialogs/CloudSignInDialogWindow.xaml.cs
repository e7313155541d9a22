using System.Windows;
using System.Windows.Controls;
using Workstation.Utils.Secure;
using Workstation.ViewModel;

namespace Workstation.View.Dialogs
{
    public partial class CloudSignInDialogWindow : WorkStationWindowBase
    {
        public CloudSignInDialogWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sends each password edit from the PasswordBox to the view model as an encrypted string,
        /// since a PasswordBox password cannot be data-bound.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            SecurityCloudSignInViewModel viewModel = (SecurityCloudSignInViewModel)DataContext;
            var securePassword = ((PasswordBox)sender).SecurePassword;
            // An empty password is stored as an empty string instead of being encrypted.
            if (securePassword.Length == 0)
            {
                viewModel.EncryptedPassword = string.Empty;
                return;
            }

            viewModel.EncryptedPassword = securePassword.Encrypt();
        }
    }
}
