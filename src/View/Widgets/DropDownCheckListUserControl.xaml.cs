/*
 * Keeps two selection properties of a drop-down in step. SelectedItem holds an entry of
 * ItemsSource, and SelectedDataItem holds that entry's DataItem member, which is read at runtime
 * through dynamic. Setting SelectedItem copies its DataItem into SelectedDataItem. Setting
 * SelectedDataItem searches ItemsSource for the entry whose DataItem matches and selects that
 * entry. The round trip ends because each callback checks whether the other side already holds the
 * matching value, and the other properties supply size, font and color defaults.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Media;

namespace Workstation.View.Widgets
{
	public partial class DropDownCheckListUserControl
	{
		public DropDownCheckListUserControl()
		{
			InitializeComponent();
		}

		#region Dependency Properties

		public static readonly DependencyProperty DisabledColorProperty = DependencyProperty.Register(
			"DisabledColor",
			typeof(Brush), typeof(DropDownCheckListUserControl),
			new PropertyMetadata(new SolidColorBrush(Colors.Gray))
			);
		public System.Windows.Media.Brush DisabledColor
		{
			get { return (Brush)GetValue(DisabledColorProperty); }

            set { SetValue(DisabledColorProperty, value); }
		}

		/// <summary>
		/// NaN is how WPF expresses an automatic length, so by default no fixed width is imposed.
		/// </summary>
		public static readonly DependencyProperty ComboboxWidthProperty = DependencyProperty.Register(
			"ComboboxWidth",
			typeof(double), typeof(DropDownCheckListUserControl),
			new PropertyMetadata(double.NaN)
			);

		public double ComboboxWidth
		{
			get { return (double)GetValue(ComboboxWidthProperty); }

			set { SetValue(ComboboxWidthProperty, value); }
		}

		public static readonly DependencyProperty ComboboxHeightProperty = DependencyProperty.Register(
			"ComboboxHeight",
			typeof(double), typeof(DropDownCheckListUserControl),
			new PropertyMetadata(25.0)
			);

		public double ComboboxHeight
		{
			get { return (double)GetValue(ComboboxHeightProperty); }

			set { SetValue(ComboboxHeightProperty, value); }
		}


		public static readonly DependencyProperty ComboboxFontSizeProperty = DependencyProperty.Register(
			"ComboboxFontSize",
			typeof(int), typeof(DropDownCheckListUserControl),
			new PropertyMetadata(12)
			);

		public int ComboboxFontSize
		{
			get { return (int)GetValue(ComboboxFontSizeProperty); }

			set { SetValue(ComboboxFontSizeProperty, value); }
		}

        public static readonly DependencyProperty ControlNameProperty = DependencyProperty.Register(
            "ControlName",
            typeof(string), typeof(DropDownCheckListUserControl), 
			new PropertyMetadata(null)
            );

		public string ControlName
		{
			get => (string)GetValue(ControlNameProperty);

			set => SetValue(ControlNameProperty, value);
		}
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
			"ItemsSource",
			typeof(IEnumerable), typeof(DropDownCheckListUserControl),
			new PropertyMetadata(null)
			);

		public IEnumerable ItemsSource
		{
			get => (IEnumerable)GetValue(ItemsSourceProperty);

			set => SetValue(ItemsSourceProperty, value);
		}

		public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
			"SelectedItem",
			typeof(object), typeof(DropDownCheckListUserControl),
			new FrameworkPropertyMetadata(null, new PropertyChangedCallback(SelectedItemChanged))
			);

		public object SelectedItem
		{
			get => GetValue(SelectedItemProperty);

			set => SetValue(SelectedItemProperty, value);
		}

		/// <summary>
		/// A null new value is ignored, so clearing SelectedItem leaves SelectedDataItem as it was.
		/// A non-null value must expose DataItem, or the runtime binder throws and the catch passes
		/// the exception on unchanged.
		/// </summary>
		private static void SelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var dropDownCheckList = (DropDownCheckListUserControl)d;

			if (e.NewValue != null)
			{
				dynamic newValue = e.NewValue;
				try
				{
					// This assignment fires SelectedDataItemChanged, which finds SelectedItem
					// already matching and skips its search.
					dropDownCheckList.SelectedDataItem = newValue.DataItem;
				}
				catch (Exception)
				{
					throw;
				}
			}
		}
		public static readonly DependencyProperty SelectedDataItemProperty = DependencyProperty.Register(
			"SelectedDataItem",
			typeof(object), typeof(DropDownCheckListUserControl),
			new FrameworkPropertyMetadata(null, new PropertyChangedCallback(SelectedDataItemChanged))
			);

		public object SelectedDataItem
		{
			get => GetValue(SelectedDataItemProperty);

			set => SetValue(SelectedDataItemProperty, value);
		}

		/// <summary>
		/// Maps a DataItem value, such as one pushed in by a binding, back to the ItemsSource entry
		/// that wraps it.
		/// </summary>
		private static void SelectedDataItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var oldValueIsPreset = false;


			// Despite its name, this is the current SelectedItem. If its DataItem already equals
			// the new value, the change came from SelectedItemChanged and no search is needed.
			dynamic oldValue = ((DropDownCheckListUserControl)d).SelectedItem;

			var enumExpectedType = e.NewValue is Enum;

			if (oldValue != null)
			{
				if (enumExpectedType)
				{
					var enumDataItem = (Enum)e.NewValue;
					// Enums are compared with Equals, which compares their values rather than the
					// references of boxed objects.
					oldValueIsPreset = enumDataItem.Equals((Enum)oldValue.DataItem);
				}
				else
				{
					// Non-enum values use dynamic ==, which is resolved on the runtime types of
					// both sides.
					oldValueIsPreset = oldValue.DataItem == e.NewValue;
				}

			}
			// If ItemsSource is null or no entry matches, SelectedItem stays as it was.
			if (!oldValueIsPreset && ((DropDownCheckListUserControl)d).ItemsSource != null)
			{
				//loop to get the value that's being selected, taking into account than Enums are sometimes passed
				//in as strings from XAML.
				foreach (dynamic value in ((DropDownCheckListUserControl)d).ItemsSource)
				{
					bool itemsSourceIsEnum = value.DataItem is Enum;

					bool valueIsSelected;

					if (enumExpectedType && itemsSourceIsEnum)
					{
						var enumDataItem = (Enum)e.NewValue;
						valueIsSelected = enumDataItem.Equals((Enum)value.DataItem);
					}
					else if (!enumExpectedType && !itemsSourceIsEnum)
					{
						valueIsSelected = value.DataItem == e.NewValue;
					}
					else
					{
						// The search stops here when one of the new value and an entry's DataItem
						// is an enum and the other is not, even if a later entry would match.
						throw new InvalidOperationException("The type of selected data item isn't the same as expected type in ItemsSource.");
					}
					if (valueIsSelected)
					{
						//need to only change the value if it's different.  Otherwise we might break our binding.
						if (((DropDownCheckListUserControl)d).SelectedItem != value)
						{
							((DropDownCheckListUserControl)d).SelectedItem = value;
						}
						// The first matching entry wins when DataItems repeat.
						break;
					}
				}
			}
		}

		#endregion
	}
}
