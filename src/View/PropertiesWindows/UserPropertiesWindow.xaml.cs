/*
 * Loads the user properties window's markup, then runs SetWindowHeight.
 */
using System.Windows;
using System.Windows.Controls;

namespace Workstation.View.PropertiesWindows
{
    public partial class UserPropertiesWindow
    {
        public UserPropertiesWindow()
        {
            InitializeComponent();
            SetWindowHeight();
        }
    }
}
