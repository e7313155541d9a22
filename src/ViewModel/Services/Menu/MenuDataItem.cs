/*
 * Holds the bindable state of one menu entry and raises a change notification from each property
 * setter. That state covers text, tooltip, icon, command, visibility, check state, tag, colour
 * bands and child entries. Whether an entry is a separator is fixed by the id given to the
 * constructor: for separators the Text and IsCheckable setters throw, and IsEnabled is forced to
 * false. IsChecked only changes when the item is checkable. Refresh recomputes visibility from
 * VisibilityPredicate against a view model, runs ActionOnRefresh and re-derives IsEnabled from the
 * command, so the entry can be updated each time a menu is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Workstation.Model.Common;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Services.Menu.Interfaces;
using Workstation.ViewModel.Widgets.Menus;

namespace Workstation.ViewModel.Services.Menu
{
	public class MenuDataItem : NotifyPropertyChangedBase, IMenuDataItem
	{
		protected string _name;
		private string _toolTip;
		private MenuIcon _icon;

		protected bool _isCheckable;
		protected bool _isChecked;

		protected Visibility _visibility;
		protected Predicate<IMenuItemViewModel> _visibilityPredicate;
		protected Action<IMenuItemViewModel, MenuDataItem> _actionOnRefresh;
		public string SubKey { get; set; } = string.Empty;
		private string _text = string.Empty;
		protected bool _isEnabled = true;

		protected ICommand _command;

		protected List<MenuDataItem> _children;

		private List<string> _colorBandData = new List<string>();

		private object _tag;
		public string WindowId { get; set; } = string.Empty;
		public MenuList MenuList { get; } = new MenuList();

		/// <summary>
		/// Fields are assigned directly, so no notifications are raised and separators can still
		/// receive text and check state here.
		/// </summary>
		public MenuDataItem(
			MenuItems id,
			string text,
			ICommand command = null,
			Visibility visibility = Visibility.Visible,
			string subKey = "",
			bool isEnabled = true,
			bool isCheckable = false,
			bool isChecked = false,
			Action<IMenuItemViewModel, MenuDataItem> actionOnRefresh = null,
			Predicate<IMenuItemViewModel> visibilityPredicate = null,
			MenuIcon icon = MenuIcon.Unset,
			object tag = null,
			string tooltip = null,
			Predicate<IMenuItemViewModel> predicate = null,
			Action<IMenuItemViewModel, MenuDataItem> update = null)
		{
			Id = id;
			_text = text;
			_toolTip = tooltip;
			_command = command;
			_visibility = visibility;
			SubKey = subKey;
			IsSeparator = id == MenuItems.Separator;
			_isCheckable = isCheckable;
			_isChecked = isChecked;
			_isEnabled = isEnabled;

			// predicate and update are the short names of visibilityPredicate and actionOnRefresh.
			_actionOnRefresh = update ?? actionOnRefresh;
			// As on the line above, the short form wins when both forms are passed.
			_visibilityPredicate = predicate ?? visibilityPredicate;
			_icon = icon;
			_tag = tag;
		}

		public MenuItems Id { get; private set; }

		public string Text
		{
			get { return _text; }
			set
			{
				CheckValidBeforeSet(@"Text");
				_text = value;
				RaisePropertyChanged(@"Text");
			}
		}

		public string ToolTip
		{
			get { return _toolTip; }
			set
			{
				_toolTip = value;

				RaisePropertyChanged(@"ToolTip");
			}
		}

		public MenuIcon Icon
		{
			get { return _icon; }
			set
			{
				_icon = value;

				RaisePropertyChanged(@"Icon");
			}
		}

		private void CheckValidBeforeSet(string controlName)
		{
			if (IsSeparator)
			{
				throw new ArgumentException("Invalid to set the property's value", controlName);
			}
		}

		public bool IsSeparator { get; protected set; }
		public bool IsVisible { get { return Visibility == Visibility.Visible; } }

		public bool IsEnabled
		{
			get { return _isEnabled; }
			set
			{
				// Separators always read as disabled, whatever value is assigned.
				_isEnabled = IsSeparator ? false : value;

				RaisePropertyChanged(@"IsEnabled");
			}
		}

		public bool IsCheckable
		{
			get { return _isCheckable; }
			set
			{
				CheckValidBeforeSet(@"IsCheckable");
				_isCheckable = value;
				RaisePropertyChanged(@"IsCheckable");
			}
		}

		public bool IsChecked
		{
			get { return _isChecked; }
			set
			{
				// Values set on a non-checkable item are dropped silently with no notification. A
				// separator constructed with isCheckable true passes this test and then throws
				// below.
				if (IsCheckable)
				{
					CheckValidBeforeSet(@"IsChecked");
					_isChecked = value;
					RaisePropertyChanged(@"IsChecked");
				}
			}
		}

		public Visibility Visibility
		{
			get { return _visibility; }
			set
			{
				_visibility = value;

				RaisePropertyChanged(@"Visibility");
			}
		}

		public Predicate<IMenuItemViewModel> VisibilityPredicate
		{
			get
			{
				// The default predicate just reports the current Visibility, so with it Refresh
				// never changes an item's visibility. A visible item stays visible and is
				// refreshed, while a collapsed one stays collapsed.
				return _visibilityPredicate ??
				       (_visibilityPredicate = vm => Visibility == Visibility.Visible);
			}
			set
			{
				_visibilityPredicate = value;
				RaisePropertyChanged(@"VisibilityPredicate");
			}
		}

		public Action<IMenuItemViewModel, MenuDataItem> ActionOnRefresh
		{
			// A no-op is stored lazily, so callers can invoke it without a null check.
			get { return _actionOnRefresh ?? (_actionOnRefresh = (a, b) => { }); }
			set
			{
				_actionOnRefresh = value;

				RaisePropertyChanged(@"ActionOnRefresh");
			}
		}

		public virtual void Refresh(IMenuItemViewModel viewModel)
		{
			// Order matters here: ActionOnRefresh receives this item and may rebuild its children
			// or change its command before the enabled state is computed from that command.
			if (VisibilityPredicate(viewModel))
			{
				Visibility = Visibility.Visible;

				ActionOnRefresh?.Invoke(viewModel, this);

				if (Command != null)
				{
					if (Command is RelayCommand)
					{
						((RelayCommand) Command).RaiseCanExecuteChanged();
					}
					else if (Command is RelayCommand<MenuDataItem>)
					{
						((RelayCommand<MenuDataItem>) Command).RaiseCanExecuteChanged();
					}

					// Raising CanExecuteChanged first lets bound controls requery; the item's own
					// IsEnabled is then copied from CanExecute(null).
					IsEnabled = Command.CanExecute(null);
				}

				// This is raised even when the list was not replaced, so views rebind to any
				// children ActionOnRefresh edited in place.
				RaisePropertyChanged("Children");
			}
			else
			{
				Visibility = Visibility.Collapsed;
			}
		}

		public ICommand Command
		{
			get { return _command; }
			set
			{
				_command = value;

				RaisePropertyChanged(@"Command");
			}
		}

		public List<MenuDataItem> Children
		{
			// The list is created lazily, so reading Children never returns null. Adding to it
			// directly raises no notification, unlike Add.
			get { return _children ?? (_children = new List<MenuDataItem>()); }
			set
			{
				_children = value;

				RaisePropertyChanged(@"Children");
			}
		}

		public bool IsEmpty
		{
			// Reads the field instead of Children so that checking emptiness does not allocate a
			// list.
			get { return string.IsNullOrEmpty(Text) && !IsSeparator && (_children == null || _children.Count == 0); }
		}

		public object Tag
		{
			get { return _tag; }
			set
			{
				_tag = value;

				RaisePropertyChanged(@"Tag");
			}
		}

		public List<string> ColorBandData
		{
			get { return _colorBandData; }
			set
			{
				_colorBandData = value;
				RaisePropertyChanged(@"ColorBandData");
			}
		}

		public void Add(MenuDataItem childMenuItem)
		{
			Children.Add(childMenuItem);
			RaisePropertyChanged(@"Children");
		}

		public void ExtractChildren()
		{
			// Appends what MenuList returns to any existing children rather than replacing them.
			Children.AddRange(MenuList.PopulateChildrenMenus());

			RaisePropertyChanged(@"Children");
		}
	}
}
