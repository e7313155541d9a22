
/*
 * Code-behind for the environment properties window; the constructor only loads the layout from
 * markup and does no sizing of its own.
 */
namespace Workstation.Desktop.View.PropertiesWindows
{
	/// <summary>
	/// Interaction logic for EnvironmentPropertiesWindow.xaml
	/// </summary>
	public partial class EnvironmentPropertiesWindow : Workstation.View.WorkStationWindowBase, Workstation.View.Interfaces.IEnvironmentPropertiesWindow
	{
		public EnvironmentPropertiesWindow()
		{
			
			InitializeComponent();			
		}
	}
}
