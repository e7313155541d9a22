/*
 * Smart-folder panel with three brush dependency properties: selected background, selected
 * foreground and disabled color. The hosting markup can restyle it through them, and they default
 * to white, black and dark gray. SetContextMenuTarget is a routed-event handler that anchors a
 * button's context menu to that same button and places it below the button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Workstation.Desktop.View.Widgets
{
	/// <summary>
	/// Interaction logic for SmartFoldersUserControl.xaml
	/// </summary>
	public partial class SmartFoldersUserControl : UserControl
	{
		/// <summary>
		/// This default brush is a single instance shared by every control that doesn't set its own
		/// value.
		/// </summary>
		public static readonly DependencyProperty SelectedBackgroundProperty =
		DependencyProperty.Register("SelectedBackground",
					typeof(Brush), typeof(SmartFoldersUserControl),
					new PropertyMetadata(new SolidColorBrush(Colors.White)));
		public Brush SelectedBackground
		{
			get { return (Brush)GetValue(SelectedBackgroundProperty); }
			set { SetValue(SelectedBackgroundProperty, value); }
		}

		public static readonly DependencyProperty SelectedForegroundProperty =
		DependencyProperty.Register("SelectedForeground",
					typeof(Brush), typeof(SmartFoldersUserControl),
					new PropertyMetadata(new SolidColorBrush(Colors.Black)));
		public Brush SelectedForeground
		{
			get { return (Brush)GetValue(SelectedForegroundProperty); }
			set { SetValue(SelectedForegroundProperty, value); }
		}

		public static readonly DependencyProperty DisabledColorProperty =
		  DependencyProperty.Register("DisabledColor", typeof(Brush), typeof(SmartFoldersUserControl),
		  new PropertyMetadata(new SolidColorBrush(Colors.DarkGray)));
		public Brush DisabledColor
		{
			get { return (Brush)GetValue(DisabledColorProperty); }
			set { SetValue(DisabledColorProperty, value); }
		}
		public SmartFoldersUserControl()
		{
			InitializeComponent();
		}
		/// <summary>
		/// The null-conditional check ignores senders that are not buttons and buttons that have no
		/// menu.
		/// </summary>
		private void SetContextMenuTarget(object sender, RoutedEventArgs e)
		{
			var button = sender as Button;
			if (button?.ContextMenu != null)
			{
				button.ContextMenu.PlacementTarget = button as UIElement;
				// With Bottom placement, the menu's top edge lines up with the bottom edge of the
				// target, which here is the button.
				button.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
			}
		}
	}
}
