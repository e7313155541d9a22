/*
 * Code-behind for a permission list control: it registers two boolean dependency properties, both
 * false by default, for its markup to bind, and exposes the ScrollViewer that GetDescendant
 * returns from PermissionListView.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Workstation.View.Extensions;

namespace Workstation.View.Widgets
{
	/// <summary>
	/// Interaction logic for ACLManagementUserControl.xaml
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public partial class ACLManagementUserControl : UserControl
	{
		public static readonly DependencyProperty IsSingleVisibleProperty = DependencyProperty.Register(nameof(IsSingleVisible),
																										 typeof(bool),
																										 typeof(ACLManagementUserControl),
																										 new PropertyMetadata(false));

		public static readonly DependencyProperty VerticalScrollableProperty = DependencyProperty.Register(nameof(VerticalScrollable),
																										   typeof(bool),
																										   typeof(ACLManagementUserControl),
																										   new PropertyMetadata(false));

		private ScrollViewer _scrollviewer;
		/// <summary>
		/// Lazily looked up on first read and kept afterwards; a null result leaves the field null,
		/// so every later read repeats the lookup until a viewer is returned.
		/// </summary>
		public ScrollViewer ScrollViewer => _scrollviewer ??
				(_scrollviewer = this.PermissionListView.GetDescendant<ScrollViewer>());

		public bool IsSingleVisible
		{
			get { return (bool)GetValue(IsSingleVisibleProperty); }
			set { SetValue(IsSingleVisibleProperty, value); }
		}

		public bool VerticalScrollable
		{
			get { return (bool)GetValue(VerticalScrollableProperty); }
			set { SetValue(VerticalScrollableProperty, value); }
		}

		public ACLManagementUserControl()
		{
			this.InitializeComponent();
		}
	}
}
