
/*
 * Code-behind for the object properties window; the constructor loads the layout from markup, then
 * calls SetWindowHeight on the built window.
 */
namespace Workstation.Desktop.View.PropertiesWindows
{
	/// <summary>
	/// Interaction logic for ObjectPropertiesWindow.xaml
	/// </summary>
	public partial class ObjectPropertiesWindow : Workstation.View.WorkStationWindowBase, Workstation.View.Interfaces.IObjectPropertiesWindow
	{
		public ObjectPropertiesWindow()
		{
			
			InitializeComponent();
			SetWindowHeight();
		}
	}
}
