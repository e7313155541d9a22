/*
 * Code-behind for the action sheet window; its constructor only loads the XAML.
 */
using System.Windows;
using Workstation.ViewModel;
using Workstation.ViewModel.Interfaces;

namespace Workstation.View
{
    public partial class WSActionSheetWindow
    {
        public WSActionSheetWindow()
        {
            InitializeComponent();
        }
    }
}
