/*
 * Code-behind that only loads its markup and exposes the environment properties window through
 * IEnvironmentPropertiesWindow.
 */
using System.Windows;
using Workstation.ViewModel;
using System.Windows.Controls;
using Workstation.View.Extensions;
using Workstation.View.Interfaces;

namespace Workstation.View.PropertiesWindows
{
    public partial class EnvironmentPropertiesWindow : IEnvironmentPropertiesWindow
    {
        public EnvironmentPropertiesWindow()
        {
            InitializeComponent();
        }
    }
}
