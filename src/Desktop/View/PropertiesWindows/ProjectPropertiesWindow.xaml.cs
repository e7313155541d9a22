
/*
 * Code-behind for the project properties window; the constructor loads the layout from markup,
 * then calls SetWindowHeight on the built window.
 */
namespace Workstation.Desktop.View.PropertiesWindows
{
	/// <summary>
	/// Interaction logic for ProjectPropertiesWindow.xaml
	/// </summary>
	public partial class ProjectPropertiesWindow : Workstation.View.WorkStationWindowBase, Workstation.View.Interfaces.IProjectPropertiesWindow
	{
		public ProjectPropertiesWindow()
		{
			
			InitializeComponent();
			SetWindowHeight();
		}
	}
}
