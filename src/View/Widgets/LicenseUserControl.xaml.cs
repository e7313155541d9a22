/*
 * Backs a XAML-defined user control. Its only code is the constructor's InitializeComponent call,
 * and the class holds no state or event handlers.
 */
using System.Windows.Controls;
using Workstation.ViewModel;

namespace Workstation.View.Widgets
{
    /// <summary>
    /// Interaction logic for LicenseUserControl.xaml
    /// </summary>
    public partial class LicenseUserControl : UserControl
    {
        public LicenseUserControl()
        {
            InitializeComponent();
        }
    }
}
