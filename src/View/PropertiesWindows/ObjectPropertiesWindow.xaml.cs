/*
 * Loads the window's markup and then runs SetWindowHeight; the window is exposed through
 * IObjectPropertiesWindow.
 */
using System.Windows;
using System.Windows.Controls;
using Workstation.View.Extensions;
using Workstation.View.Interfaces;
using Workstation.ViewModel.Interfaces;

namespace Workstation.View.PropertiesWindows
{
    public partial class ObjectPropertiesWindow : IObjectPropertiesWindow
    {
        public ObjectPropertiesWindow()
        {
            InitializeComponent();
            SetWindowHeight();
        }
    }
}
