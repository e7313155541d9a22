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
	}
}
