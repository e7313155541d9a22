/*
 * Code-behind for a window derived from WorkStationWindowBase; its constructor only loads the XAML
 * component tree through InitializeComponent and adds no logic beyond the base class.
 */
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Workstation.View;
using Workstation.View.Widgets;
using Workstation.ViewModel;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Services;

namespace Workstation.View
{
    /// <summary>
    /// Interaction logic for ObjectSecurityAccessWindow.xaml
    /// </summary>
    public partial class ObjectSecurityAccessWindow : WorkStationWindowBase
    {

        #region Constructors

        public ObjectSecurityAccessWindow()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
