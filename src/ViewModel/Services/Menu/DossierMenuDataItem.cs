/*
 * Wraps a desktop menu object as a bindable menu item. Assigning DossierMenu copies its separator
 * state, enabled and checked flags, visibility, text and colour bands onto the item, and installs
 * a command that forwards clicks to it. Items start collapsed and checkable until a menu with text
 * is assigned.
 */
using System;
using GalaSoft.MvvmLight.Command;
using Workstation.ViewModel.Enums;
using Workstation_Integration;
using Workstation.Utils;
using Workstation.ViewModel.Services.Menu.Interfaces;

namespace Workstation.ViewModel.Services.Menu
{
	public class DossierMenuDataItem : MenuDataItem, IDossierMenuDataItem
	{
		private IDesktopMenu _dossierMenu;
		public bool CommandCanExecute { get; set; } = true;

		public DossierMenuDataItem(MenuItems id, string subKey = "")
			: base(id, string.Empty, null, System.Windows.Visibility.Visible, subKey)
		{
			_visibility = System.Windows.Visibility.Collapsed;
			// Set directly on the field because the IsChecked setter ignores values unless the
			// item is checkable.
			_isCheckable = true;
		}

		public IDesktopMenu DossierMenu
		{
			get { return _dossierMenu; }
			set
			{
				_dossierMenu = value;
				ApplyDesktopMenuProperties();
			}
		}

		private void ApplyDesktopMenuProperties()
		{
			if (!string.IsNullOrEmpty(_dossierMenu?.Text))
			{
				// IsSeparator is set before anything else, so RefreshMenuStatus skips its work and
				// the Text setter, which throws for separators, is never reached.
				if(_dossierMenu.Text.Equals(Constants.MENU_SEPARATOR))
				{
					IsSeparator = true;
					Visibility = System.Windows.Visibility.Visible;
				}
				else
				{
					RefreshMenuStatus();

					// The can-execute check reads the menu's Enabled flag and CommandCanExecute at
					// query time, so both can change after the command is created.
					Command = new RelayCommand(() => {
							_dossierMenu.PerformClick();
						}, () => {
							return _dossierMenu.Enabled && CommandCanExecute;
						});
				}
			}
			else
			{
				Visibility = System.Windows.Visibility.Collapsed;
			}
		}

		private void RefreshMenuStatus()
		{
			if (_dossierMenu != null && !IsSeparator)
			{
				IsEnabled = _dossierMenu.Enabled;
				IsChecked = _dossierMenu.Checked;
				Visibility = _dossierMenu.Visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

				if (!ShouldOverwriteMenuText)
				{
					Text = _dossierMenu.Text;
				}

				var colorBands = _dossierMenu.ColorRGB;
				if (colorBands?.Contains("#") == true)
				{
					AssignColorHexCode(colorBands);
				}
			}
		}

		private void AssignColorHexCode(string colorBands)
		{
			// The values are comma-separated integers, and at most eight are used; a non-numeric
			// entry makes int.Parse throw. Example: 255 gives a Color with B=0xFF, G=0, R=0, which
			// is written blue first as "#FFFF0000", so the low byte ends up as red.
			colorBands = colorBands.Replace("#C_", string.Empty);
			string[] colorSet = colorBands.Split(',');

			for (int i = 0; i < 8 && i < colorSet.Length; i++)
			{
				var testColor = System.Drawing.Color.FromArgb(int.Parse(colorSet[i].Trim()));
				colorSet[i] = $@"#FF{testColor.B.ToString("X2")}{testColor.G.ToString("X2")}{testColor.R.ToString("X2")}";
				ColorBandData.Add(colorSet[i]);
			}
		}

		public bool ShouldOverwriteMenuText { get; set; }
	}
}
