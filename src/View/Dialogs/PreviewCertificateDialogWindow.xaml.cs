/*
 * A window for previewing a certificate whose layout and bindings live wholly in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Workstation.View.Dialogs
{
    /// <summary>
    /// Interaction logic for PreviewCertificateDialogWindow.xaml
    /// </summary>
    public partial class PreviewCertificateDialogWindow : WorkStationWindowBase
    {
        public PreviewCertificateDialogWindow()
        {
            InitializeComponent();
        }
    }
}
