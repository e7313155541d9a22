using System.Windows.Controls;

namespace Workstation.Desktop.View.Widgets
{
	/// <summary>
	/// Interaction logic for EnvIconBrowsingUserControl.xaml
	/// </summary>
	public partial class EnvIconBrowsingUserControl : UserControl
	{
		/// <summary>
		/// Has no code-behind logic; its content is the XAML ListBox.
		/// </summary>
		public EnvIconBrowsingUserControl()
		{
			InitializeComponent();
		}
	}
}
