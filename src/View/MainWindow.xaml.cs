using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using Workstation.View.Interfaces;

namespace Workstation.View
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public partial class MainWindow : WorkStationWindowBase, IMainWindow
	{
		public MainWindow()
		{
			this.InitializeComponent();
			SetDefaultWindowSize();
		}

		/// <summary>
		/// Runs the refresh command and then raises a Click event, so anything listening to the
		/// button's click also reacts to the keyboard shortcut.
		/// </summary>
		private void RefreshForKeyboardInput(object sender, ExecutedRoutedEventArgs e)
		{
			// The command is called without a null check, so a command must be bound to
			// RefreshButton.
			if (this.RefreshButton.Command.CanExecute(null))
			{
				RefreshButton.Command.Execute(null);
				RefreshButton.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
			}
		}

		/// <summary>
		/// A tree does not select on right-click, and the folder tree's menu acts on the selected node, so the
		/// node under the pointer is selected before its menu opens. Marked handled, so the parent nodes it
		/// bubbles to next are not selected instead.
		/// </summary>
		private void SelectTreeViewItemOnRightClick(object sender, MouseButtonEventArgs e)
		{
			((System.Windows.Controls.TreeViewItem)sender).IsSelected = true;
			e.Handled = true;
		}
	}
}
