/*
 * Control for browsing objects whose ViewStyle dependency property lets markup bind or style its
 * display mode. When nothing sets it, it reads AsIcons.
 */
using System.Windows;
using System.Windows.Controls;
using Workstation.ViewModel.Enums;

namespace Workstation.Desktop.View.Widgets
{
	/// <summary>
	/// Interaction logic for ObjectsBrowsingUserControl.xaml
	/// </summary>
	public partial class ObjectsBrowsingUserControl : UserControl
	{
		public static readonly DependencyProperty ViewStyleProperty =
		DependencyProperty.Register(
			"ViewStyle",
			typeof(ViewStyle),
			typeof(ObjectsBrowsingUserControl),
			new PropertyMetadata(ViewStyle.AsIcons)
		);
		/// <summary>
		/// Keep this wrapper to plain GetValue and SetValue, because WPF bindings and styles bypass
		/// it.
		/// </summary>
		public ViewStyle ViewStyle
		{
			get { return (ViewStyle)GetValue(ViewStyleProperty); }
			set { SetValue(ViewStyleProperty, value); }
		}
		public ObjectsBrowsingUserControl()
		{
			InitializeComponent();
		}
	}
}
