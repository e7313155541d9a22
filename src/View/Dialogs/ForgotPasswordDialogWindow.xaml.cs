/*
 * A window defined entirely by its XAML; the code-behind does nothing beyond InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Workstation.View.Dialogs
{
    /// <summary>
    /// Interaction logic for ForgotPasswordDialogWindow.xaml
    /// </summary>
    public partial class ForgotPasswordDialogWindow : WorkStationWindowBase
    {
        public ForgotPasswordDialogWindow()
        {
            InitializeComponent();
        }
    }
}
