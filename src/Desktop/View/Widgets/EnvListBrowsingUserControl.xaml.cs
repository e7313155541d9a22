/*
 * Code-behind that only loads the environment list browser's layout from markup.
 */
using System.Windows.Controls;

namespace Workstation.Desktop.View.Widgets
{
	public partial class EnvListBrowsingUserControl : UserControl
	{
		public EnvListBrowsingUserControl()
		{
			InitializeComponent();
		}
	}
}
