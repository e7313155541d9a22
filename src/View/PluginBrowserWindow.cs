/*
 * Code-behind for a WorkStationWindowBase window whose constructor loads its XAML and then calls
 * the base class's SetDefaultWindowSize on the loaded window.
 */
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Workstation.ViewModel;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Services;

namespace Workstation.View
{
    /// <summary>
    /// Interaction logic for PluginBrowserWindow.xaml
    /// </summary>
    public partial class PluginBrowserWindow : WorkStationWindowBase
    {
        #region Constructors

        public PluginBrowserWindow()
        {
            this.InitializeComponent();
            // Called after InitializeComponent, so it acts on the window once its XAML has been
            // applied.
            this.SetDefaultWindowSize();
        }
        #endregion
    }
}
