/*
 * Presents a plugin-provided smart folder from its DTO and links it to a plus-button menu item.
 * That item is looked up in the menu view model under the key PackageId/ButtonMenu. When both the
 * link and the view model exist, the constructor copies the menu's enabled and visible state into
 * two bindable flags and refreshes the menu. It then subscribes weakly to the menu's IsEnabled and
 * Visibility changes and to the view model's PluginEnvironmentInformation changes. Visibility
 * decides whether the enabled state is tracked, environment changes refresh the menu, and the
 * create command forwards to the linked menu's command.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using Workstation.Model.Common;
using Workstation.Model.DTO.Plugin;
using Workstation.Utils.Extensions;
using Workstation.ViewModel;
using Workstation.ViewModel.Services.Menu;
using Workstation.ViewModel.Widgets.Menus;

namespace Workstation.Model.Domain.Plugin
{
    public class PluginSmartFolder : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Read by FindPlusButtonMenu, so it must be assigned before that method is called in the
        /// constructor.
        /// </summary>
        private readonly IApplicationMenuItemViewModel _menuItemViewModel;

        private readonly PluginMenuDataItem _linkedPlusButtonMenu;

        private PluginSmartFolderDTO _smartFolderDTO;

        // Color mapping cache
        private SolidColorBrush _color;

        #region For Command binding and plus button visibility binding

        // binded by the Left Panel UI for visiibility.
        private bool _canShowPluginFolderCreateButton; 

        // binded by the Left Panel UI for command trigger availability.
        private bool _canTriggerPluginFolderCreateButton;

        // Command (binded by the Left Panel UI)
        private RelayCommand _pluginFolderCreateCommand;

        #endregion


        public PluginSmartFolder(PluginSmartFolderDTO dto, ISmartFolderCtrlViewModel smartFolderCtrlVm)
        {
            // Both arguments are checked first because the lookup below reads the DTO and the view
            // model.
            dto.EnsureObjectNotNull("dto");
            smartFolderCtrlVm.EnsureObjectNotNull("smartFolderCtrlVm");

            this._smartFolderDTO = dto;
            this._menuItemViewModel = smartFolderCtrlVm.MenuItemViewModel;
            // The menu link is resolved only here, so later changes to the menu set or to
            // SmartFolderDTO do not relink it.
            this._linkedPlusButtonMenu = this.FindPlusButtonMenu();

            if (this._linkedPlusButtonMenu != null && this._menuItemViewModel != null)
            {
                // The flags are copied before the handlers are attached, so their starting values
                // match the menu even without an event.
                this.CanTriggerPluginFolderCreateButton = this._linkedPlusButtonMenu.IsEnabled;
                this.CanShowPluginFolderCreateButton = this._linkedPlusButtonMenu.IsVisible;
                this._linkedPlusButtonMenu.Refresh(this._menuItemViewModel);

                PropertyChangedEventManager.AddHandler(this._menuItemViewModel as WorkstationViewModelBase,
                    HandlePropertyEnvironmentsChanged, "PluginEnvironmentInformation");
                PropertyChangedEventManager.AddHandler(this._linkedPlusButtonMenu, HandlePropertyMenuIsEnabledChanged, "IsEnabled");
                PropertyChangedEventManager.AddHandler(this._linkedPlusButtonMenu, HandlePropertyMenuVisibilityChanged, "Visibility");
            }
        }

        public PluginSmartFolderDTO SmartFolderDTO
        {
            get
            {
                return this._smartFolderDTO;
            }

            protected set
            {
                // Null is ignored. A replaced DTO does not clear the cached brush or redo the menu
                // lookup.
                if (value != null)
                {
                    this._smartFolderDTO = value;
                    RaisePropertyChanged("SmartFolderDTO");
                }
            }
        }

        public String PackageId
        {
            get
            {
                return this._smartFolderDTO.PackageId;
            }
        }

        public String UniqueId
        {
            get
            {
                // For example, PackageId "pkg" and Key "docs" give "pkg/docs". This uses the same
                // slash form as the menu key, but with Key instead of ButtonMenu.
                return this._smartFolderDTO.PackageId + "/" + this._smartFolderDTO.Key;
            }
        }

        public String Text
        {
            get
            {
                return this._smartFolderDTO.DisplayName;
            }
        }

        public SolidColorBrush Color
        {
            get
            {
                // The brush is built from RibbonColor on the first read and reused afterwards.
                return this._color ?? (this._color = new SolidColorBrush(this._smartFolderDTO.RibbonColor));
            }
        }

        public String IconPath
        {
            get
            {
                return this._smartFolderDTO.Icon;
            }
        }

        public String SelectedIconPath
        {
            get
            {
                // A blank selected icon falls back to the normal icon path.
                if (!String.IsNullOrWhiteSpace(this._smartFolderDTO.SelectedIcon))
                {
                    return this._smartFolderDTO.SelectedIcon;
                }
                else
                {
                    return this.IconPath;
                }
            }
        }

        public bool CanShowPluginFolderCreateButton
        {
            get
            {
                return _canShowPluginFolderCreateButton;
            }

            set
            {
                // Notification is raised only when the value actually changes.
                if (_canShowPluginFolderCreateButton != value)
                {
                    _canShowPluginFolderCreateButton = value;
                    RaisePropertyChanged("CanShowPluginFolderCreateButton");
                }
            }
        }

        public bool CanTriggerPluginFolderCreateButton
        {
            get
            {
                return _canTriggerPluginFolderCreateButton;
            }

            set
            {
                if (_canTriggerPluginFolderCreateButton != value)
                {
                    _canTriggerPluginFolderCreateButton = value;
                    RaisePropertyChanged("CanTriggerPluginFolderCreateButton");
                }
            }
        }

        /// <summary>
        /// Gets the command to create a new plugin folder object.
        /// The command retrieves UI information from menu hierarchy.
        /// </summary>
        public RelayCommand PluginFolderCreateCommand
        {
            get
            {
                // The command is created once on first access. It has no can-execute condition of
                // its own, and availability is exposed separately through
                // CanTriggerPluginFolderCreateButton.
                return _pluginFolderCreateCommand ?? (_pluginFolderCreateCommand = new RelayCommand(() =>
                {
                    // With no linked menu, executing the command does nothing.
                    _linkedPlusButtonMenu?.Command.Execute(null);
                }, false));
            }
        }

        private PluginMenuDataItem FindPlusButtonMenu()
        {
            // Both PackageId and ButtonMenu must be non-blank for a link to exist.
            if (String.IsNullOrWhiteSpace(this.SmartFolderDTO.PackageId) ||
                String.IsNullOrWhiteSpace(this.SmartFolderDTO.ButtonMenu))
            {
                return null;
            }

            if (this._menuItemViewModel?.SmartFolderMenus == null)
            {
                return null;
            }

            // For example, PackageId "pkg" and ButtonMenu "new" match the key "pkg/new". When
            // nothing matches, the default pair is returned and its Value becomes the result.
            return
                this._menuItemViewModel.SmartFolderMenus.FirstOrDefault(
                    x => x.Key == this.SmartFolderDTO.PackageId + "/" + this.SmartFolderDTO.ButtonMenu).Value;
        }

        private void HandlePropertyMenuIsEnabledChanged(object sender, PropertyChangedEventArgs e)
        {
            // The enabled state is tracked only while the button is shown. When it becomes visible
            // again, the enabled value is read again.
            if (this.CanShowPluginFolderCreateButton && this._linkedPlusButtonMenu != null)
            {
                this.CanTriggerPluginFolderCreateButton = this._linkedPlusButtonMenu.IsEnabled;
            }
        }

        private void HandlePropertyMenuVisibilityChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this._linkedPlusButtonMenu != null)
            {
                // Enabled state is re-read only when the button is visible, so a hidden button
                // keeps its last enabled value.
                this.CanShowPluginFolderCreateButton = this._linkedPlusButtonMenu.IsVisible;
                if (this.CanShowPluginFolderCreateButton)
                {
                    this.CanTriggerPluginFolderCreateButton = this._linkedPlusButtonMenu.IsEnabled;
                }
            }
        }

        private void HandlePropertyEnvironmentsChanged(object sender, PropertyChangedEventArgs e)
        {
            // The refresh reuses the view model captured in the constructor.
            this._linkedPlusButtonMenu?.Refresh(this._menuItemViewModel);
        }
    }
}
