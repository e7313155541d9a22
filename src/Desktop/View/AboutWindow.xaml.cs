/*
 * Code-behind that only loads the about window's layout from markup.
 */
namespace Workstation.Desktop.View
{
	public partial class AboutWindow : Workstation.View.WorkStationWindowBase, Workstation.View.Interfaces.IAboutWindow
	{
		public AboutWindow()
		{
			InitializeComponent();
		}
	}
}
