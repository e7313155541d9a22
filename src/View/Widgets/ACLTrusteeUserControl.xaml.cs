/*
 * Code-behind for a trustee list control. It registers bindable settings for its markup: flags for
 * scrolling, trustee removal, filter editing, headers and read-only mode, and two commands for
 * modifying and removing filters. It also exposes the ScrollViewer that GetDescendant finds inside
 * TrusteeListView. The properties carry no change callbacks, so any behaviour tied to them lives
 * in the markup bindings.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Workstation.View.Extensions;

namespace Workstation.View.Widgets
{
	/// <summary>
	/// Interaction logic for ACLTrusteeUserControl.xaml
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public partial class ACLTrusteeUserControl : UserControl
	{
		public static readonly DependencyProperty VerticalScrollableProperty = DependencyProperty.Register(nameof(VerticalScrollable),
																											typeof(bool),
																											typeof(ACLTrusteeUserControl),
																											new PropertyMetadata(false));

		public static readonly DependencyProperty CanRemoveTrusteeProperty = DependencyProperty.Register(nameof(CanRemoveTrustee),
																										typeof(bool),
																										typeof(ACLTrusteeUserControl),
																										new PropertyMetadata(false));

		public static readonly DependencyProperty CanModifyFilterProperty = DependencyProperty.Register(nameof(CanModifyFilter),
																										typeof(bool),
																										typeof(ACLTrusteeUserControl),
																										new PropertyMetadata(false));

		/// <summary>
		/// The argument is typed as a callback, which selects the callback overload of
		/// PropertyMetadata with a null callback; the default value stays null, so the command is
		/// unset until bound.
		/// </summary>
		public static readonly DependencyProperty ModifyFilterCommandProperty = DependencyProperty.Register(nameof(ModifyFilterCommand),
																											typeof(ICommand),
																											typeof(ACLTrusteeUserControl),
																											new PropertyMetadata(default(PropertyChangedCallback)));

		public static readonly DependencyProperty RemoveFilterCommandProperty = DependencyProperty.Register(nameof(RemoveFilterCommand),
																											typeof(ICommand),
																											typeof(ACLTrusteeUserControl),
																											new PropertyMetadata(default(PropertyChangedCallback)));

		/// <summary>
		/// Unlike the other flags, this one defaults to true, so headers show unless a caller turns
		/// them off.
		/// </summary>
		public static readonly DependencyProperty ShowHeadersProperty = DependencyProperty.Register(nameof(ShowHeaders),
																									typeof(bool),
																									typeof(ACLTrusteeUserControl),
																									new PropertyMetadata(true));

		public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(nameof(IsReadOnly),
																									 typeof(bool),
																									 typeof(ACLTrusteeUserControl),
																									 new PropertyMetadata(false));

		private ScrollViewer _scrollviewer;
		/// <summary>
		/// Cached only once the lookup returns a viewer; while it returns null, every read searches
		/// TrusteeListView again.
		/// </summary>
		public ScrollViewer ScrollViewer => _scrollviewer ??
				(_scrollviewer = this.TrusteeListView.GetDescendant<ScrollViewer>());

		public bool VerticalScrollable
		{
			get { return (bool)GetValue(VerticalScrollableProperty); }
			set { SetValue(VerticalScrollableProperty, value); }
		}

		public bool CanRemoveTrustee
		{
			get { return (bool)GetValue(CanRemoveTrusteeProperty); }
			set { SetValue(CanRemoveTrusteeProperty, value); }
		}

		public bool CanModifyFilter
		{
			get { return (bool)GetValue(CanModifyFilterProperty); }
			set { SetValue(CanModifyFilterProperty, value); }
		}

		public ICommand ModifyFilterCommand
		{
			get { return (ICommand)GetValue(ModifyFilterCommandProperty); }
			set { SetValue(ModifyFilterCommandProperty, value); }
		}

		public ICommand RemoveFilterCommand
		{
			get { return (ICommand)GetValue(RemoveFilterCommandProperty); }
			set { SetValue(RemoveFilterCommandProperty, value); }
		}

		public bool ShowHeaders
		{
			get { return (bool)GetValue(ShowHeadersProperty); }
			set { SetValue(ShowHeadersProperty, value); }
		}

		public bool IsReadOnly
		{
			get { return (bool)GetValue(IsReadOnlyProperty); }
			set { SetValue(IsReadOnlyProperty, value); }
		}

		public ACLTrusteeUserControl()
		{
			this.InitializeComponent();
		}
	}
}
