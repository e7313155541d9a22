using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Workstation.Desktop.View
{
	public partial class MainWindow : Workstation.View.WorkStationWindowBase, Workstation.View.Interfaces.IMainWindow
	{
		public MainWindow()
		{
			InitializeComponent();
			SetDefaultWindowSize();
		}
		/// <summary>
		/// Bound to NavigationCommands.Refresh in the XAML. It runs only when the button's command
		/// can execute.
		/// </summary>
		private void RefreshForKeyboardInput(object sender, ExecutedRoutedEventArgs e)
		{
			if (RefreshButton.Command.CanExecute(null))
			{
				RefreshButton.Command.Execute(null);
				// Calling Execute directly does not fire the button's Click event, so it is raised
				// here as well.
				RefreshButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
			}
		}

		/// <summary>
		/// A tree does not select on right-click, and the folder tree's menu acts on the selected node, so the
		/// node under the pointer is selected before its menu opens. Marked handled, so the parent nodes it
		/// bubbles to next are not selected instead.
		/// </summary>
		private void SelectTreeViewItemOnRightClick(object sender, MouseButtonEventArgs e)
		{
			((TreeViewItem)sender).IsSelected = true;
			e.Handled = true;
		}
	}
}
