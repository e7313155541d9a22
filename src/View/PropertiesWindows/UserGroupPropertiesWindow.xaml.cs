/*
 * Loads the user group properties window's markup, then runs SetWindowHeight.
 */
using System.Windows;
using System.Windows.Controls;

namespace Workstation.View.PropertiesWindows
{
    public partial class UserGroupPropertiesWindow
    {
        public UserGroupPropertiesWindow()
        {
            InitializeComponent();
            SetWindowHeight();
        }
    }
}
