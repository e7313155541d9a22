/*
 * Code-behind for a user administration dialog that keeps a random placeholder password out of the
 * view model. When the bound view model reports an edit load, both password boxes are filled with
 * the placeholder. The change handlers forward a box's secure password to the view model only when
 * it differs from that placeholder, so a user who is only edited keeps their password.
 */
using System.Security;
using System.Windows;
using Workstation.Utils.Secure;
using Workstation.ViewModel;

namespace Workstation.View
{
    /// <summary>
    /// Interaction logic for AdministerUserDialogWindow.xaml
    /// </summary>
    public partial class AdministerUserDialogWindow : WorkStationWindowBase
    {
        /// <summary>
        /// Twelve characters of a new GUID string, made once per window instance, so each dialog
        /// has its own random placeholder.
        /// </summary>
        private readonly SecureString _defaultPassword = SecureStringExtensions.ToSecureString(System.Guid.NewGuid().ToString().Substring(0,12));

        public AdministerUserDialogWindow()
        {
            InitializeComponent();
        }
        public double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }

        // Using a DependencyProperty as the backing store for HorizontalOffset.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty HorizontalOffsetProperty =
            DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(AdministerUserDialogWindow), new PropertyMetadata(0.0));       

        
        /// <summary>
        /// When the window is loaded reset the password box to the default
        /// So that the user doesn't inadvertently change the users password
        /// </summary>
        protected override void WorkStationWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            base.WorkStationWindow_DataContextChanged(sender, e);

            var viewModel = ((AdministerUserDialogViewModel) DataContext);
            if (viewModel != null)
            {            
                // The callback is replaced on each data context change; on a non-edit load the
                // boxes are left untouched.
                viewModel.OnUserLoaded = (isEdit) =>
                {                    
                    if (isEdit)
                    {
                        PasswordBox.Password = _defaultPassword.SecureStringToString();
                        ConfirmPasswordBox.Password = _defaultPassword.SecureStringToString();
                    }
                };
            }
        }

        private void UpdatePopupLocationOnWindowMove(object sender, System.EventArgs e)
        {
            // Raising the offset and restoring it makes two property changes, so anything bound to
            // HorizontalOffset is notified even though the final value stays the same.
            var initialHorizontalOffset = HorizontalOffset;
            HorizontalOffset = initialHorizontalOffset + .01;
            HorizontalOffset = initialHorizontalOffset;
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var adminUserViewModel = ((AdministerUserDialogViewModel) DataContext);
            var password = ((System.Windows.Controls.PasswordBox)sender).SecurePassword;

            //Check if it's the default password, that's applied after load
            if (!password.IsEqualTo(_defaultPassword))
            {             
                adminUserViewModel.Password = password;
                // Once a real password is typed, a confirm box still holding the placeholder is
                // emptied, so the confirmation must be typed again.
                if (ConfirmPasswordBox.Password.Equals(_defaultPassword.SecureStringToString()))
                {
                    ConfirmPasswordBox.Password = string.Empty;
                }
            }        
        }
        
        private void PasswordBox_ConfirmPasswordChanged(object sender, RoutedEventArgs e)
        {            
            var adminUserViewModel = ((AdministerUserDialogViewModel)DataContext);
            var password = ((System.Windows.Controls.PasswordBox)sender).SecurePassword;
            
            if (!password.IsEqualTo(_defaultPassword))
            {                
                adminUserViewModel.ConfirmPassword = password;
            }
         }    
    }
}
