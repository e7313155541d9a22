/*
 * A window whose content and behaviour live in its XAML, with the constructor only loading that
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Workstation.View.Dialogs
{
    /// <summary>
    /// Interaction logic for EnvApplicationSelectionWindow.xaml
    /// </summary>
    public partial class EnvApplicationSelectionWindow : WorkStationWindowBase
    {
        public EnvApplicationSelectionWindow()
        {
            InitializeComponent();
        }
    }
}
