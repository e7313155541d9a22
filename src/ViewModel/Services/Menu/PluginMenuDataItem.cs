/*
 * Turns a plugin's menu description into a menu item whose click, visibility and enabled state are
 * driven by plugin commands sent through the messenger. The DTO-based constructor builds up to
 * three reusable command messages: one for the click, and optional ones for the visibility and
 * enabled checks, whose callbacks set Visibility and IsEnabled. Refresh copies the current
 * selected object and environment info into these messages and re-sends the two checks. When the
 * click command returns a response, the item either opens an application selector first or asks
 * directly for a plugin browser window at the returned address.
 */
using Common.Logging;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO.Plugin;
using Workstation.Utils;
using Workstation.Utils.Extensions;
using Workstation.View.Services;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Enums.Plugin;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Utils;
using Workstation.ViewModel.Widgets.Menus;

namespace Workstation.ViewModel.Services.Menu
{
    public class PluginMenuDataItem : MenuDataItem
    {
        #region Constructor

        /// <summary>
        /// Token in the label that Refresh replaces with the selected object's name.
        /// </summary>
        private const string NAME_PLACEHOLDER = "{objName}";
        /// <summary>
        /// Takes a ready-made command, so no plugin command messages are built here; for items made
        /// this way, Refresh only updates base state and the label.
        /// </summary>
        public PluginMenuDataItem(string pluginId, string windowId, MenuItems id, string text, PluginMenuItemDTO menuEntryDTO, IMessenger messenger, RelayCommand command, MenuIcon icon = MenuIcon.Plugin, Predicate<IMenuItemViewModel> predicate = null)
            : base(id, text, null, Visibility.Visible, "", true, false, false, null, null, icon, null) 
        {
            _logger = LogManager.GetLogger(GetType().FullName);

            pluginId.EnsureStringNotEmpty(nameof(pluginId));
            menuEntryDTO.EnsureObjectNotNull(nameof(menuEntryDTO));
            menuEntryDTO.Key.EnsureStringNotEmpty(nameof(menuEntryDTO.Key));

            PluginId = pluginId;
            _windowId = windowId;
            _menuEntryDTO = menuEntryDTO;
            _messenger = messenger;
            Command = command;

            VisibilityPredicate = predicate;

            // Text was set by the base constructor; keeping it as a template lets later refreshes
            // substitute the object name again.
            if (Text?.Contains(NAME_PLACEHOLDER) ?? false)
            {
                namePlaceholder = Text;
            }
        }

        /// <summary>
        /// The label comes from a static helper because the base constructor call runs before this
        /// body.
        /// </summary>
        public PluginMenuDataItem(string pluginId, string parentWindowId, MenuItems id, PluginMenuItemDTO menuEntryDTO, IMessenger messenger, PluginWindowConfigurationDTO windowInfo = null)
            : base(id, GetMenuText(menuEntryDTO), null, Visibility.Visible, menuEntryDTO.Key, true, false, false, null, null, MenuIcon.Plugin, null) 
        {
            _logger = LogManager.GetLogger(GetType().FullName);

            pluginId.EnsureStringNotEmpty(nameof(pluginId));
            menuEntryDTO.EnsureObjectNotNull(nameof(menuEntryDTO));
            menuEntryDTO.Key.EnsureStringNotEmpty(nameof(menuEntryDTO.Key));

            PluginId = pluginId;
            _windowId = parentWindowId;
            _menuEntryDTO = menuEntryDTO;
            _messenger = messenger;
            PluginChildrenItems = menuEntryDTO.Children;

            Action<Exception> errorHandler = ex => { MessageBoxHelpers.PopupErrorMessage(ex, Constants.PLUGIN_COMMAND_EXECUTE_ERROR); };

            // This must follow the field assignments above, because UniqueId and WindowUniqueId
            // read PluginId and _windowId when the message keys are built.
            UpdateMenuCommand(parentWindowId, windowInfo, errorHandler);

            UpdateMenuProperties(menuEntryDTO, errorHandler);
        }

        private void UpdateMenuCommand(string parentWindowId, PluginWindowConfigurationDTO windowInfo, Action<Exception> errorHandler)
        {
            // The click message is created even when no command is configured, so Refresh and
            // UpdateContext can still update it; it is only sent by the relay command below.
            _commandMessage = new PluginCommandExecutionMessage(PluginId, _windowId, _menuEntryDTO.Command, retVal =>
            {
                // A null response means there is nothing to open.
                if (retVal == null)
                {
                    return;
                }
                if (_menuEntryDTO.Selector != null)
                {
                    OpenSelectorDialogAndCreatePlugin(parentWindowId, windowInfo, retVal);
                }
                else
                {
                    CreatePluginWindowMessage(parentWindowId, windowInfo, retVal);
                }
            }, errorHandler)
            {
                // The prefix keeps this item's three messages apart; for example, plugin "p",
                // window "w1" and id X give "Commandp/w1/X".
                ItemKey = $"Command{UniqueId}"
            };

            if (!_menuEntryDTO.Command.IsNullOrWhiteSpace())
            {
                // Sending with WindowUniqueId as the token limits delivery to recipients
                // registered under that plugin/window token.
                _command = new RelayCommand(() => { _messenger.Send(_commandMessage, WindowUniqueId); });
            }
        }

        private void UpdateMenuProperties(PluginMenuItemDTO menuEntryDTO, Action<Exception> errorHandler)
        {
            CreateVisibilityCommand(_menuEntryDTO.IsVisible);

            if (!_menuEntryDTO.CanExecute.IsNullOrWhiteSpace())
            {
                // The item stays disabled until the plugin answers; the check is only sent from
                // Refresh.
                IsEnabled = false;
                // The response's ReturnValue becomes IsEnabled directly.
                _isEnabledCommandMessage = new PluginCommandExecutionMessage(PluginId, _windowId, _menuEntryDTO.CanExecute, canExecute => { IsEnabled = canExecute.ReturnValue; }, errorHandler)
                {
                    ItemKey = $"Enabled{UniqueId}"
                };
            }

            if (!String.IsNullOrWhiteSpace(menuEntryDTO.Icon))
            {
                IconPath = menuEntryDTO.Icon;
            }

            // Repeats the template capture for items built from a DTO, whose text came from
            // DisplayName.
            if (Text?.Contains(NAME_PLACEHOLDER) ?? false)
            {
                namePlaceholder = Text;
            }
        }

        private void OpenSelectorDialogAndCreatePlugin(string parentWindowId, PluginWindowConfigurationDTO windowInfo, PluginCommandExecutionResponse retVal)
        {
            PluginSelectorType selectorType;
            // An unknown selector type is logged and the click is dropped; no window is opened.
            if (!Enum.TryParse(_menuEntryDTO.Selector.Type, out selectorType))
            {
                _logger.Error($"could not match the selector type {_menuEntryDTO.Selector.Type}. Ignoring.");
                return;
            }

            // Only the Application selector type is acted on; any other parsed type does nothing.
            if (selectorType == PluginSelectorType.Application)
            {
                Action<RestProject> action = project =>
                {
                    // A null project, for example when the selection is dismissed, opens no
                    // window.
                    if (project != null)
                    {
                        CreatePluginWindowMessage(parentWindowId, windowInfo, retVal, project);
                    }
                };

                OpenApplicationSelectorDialog( action);
            }
        }

        private void OpenApplicationSelectorDialog(Action<RestProject> action)
        {
            // The selector's description, tooltip and can-execute settings all come from the menu
            // entry's selector configuration.
            var createEnvApplicationSelectionMessage = new CreateEnvApplicationSelectionMessage(_windowId, _menuEntryDTO.Selector.DescriptionKey, action)
            {
                DisabledApplicationToolTipText = _menuEntryDTO.Selector.TooltipKey,
                EnvironmentCanExecute = _menuEntryDTO.Selector.EnvironmentCanExecute,
                ObjectCanExecute = _menuEntryDTO.Selector.ObjectCanExecute,
                PluginId = PluginId,
            };
            _messenger.Send(createEnvApplicationSelectionMessage);
        }

        private void CreatePluginWindowMessage(string parentWindowId, PluginWindowConfigurationDTO windowInfo, PluginCommandExecutionResponse retVal, IWorkstationObject selectedObject = null)
        {
            // A project picked in the selector replaces the object returned by the plugin command.
            if (selectedObject == null)
            {
                selectedObject = retVal.SelectedObject;
            }

            // The window title is the current Text, so it includes the name substituted by the
            // last Refresh.
            var createPluginWindowEvent = new CreatePluginBrowserWindowMessage(PluginId, windowInfo)
            {
                SelectedObject = selectedObject,
                BrowserTitle = Text,
                ParentWindowId = parentWindowId,
                AddressToOpen = retVal.Uri,
            };

            _messenger.Send(createPluginWindowEvent);
        }

        private void CreateVisibilityCommand(string isVisibleCommand)
        {
            if (!isVisibleCommand.IsNullOrWhiteSpace())
            {
                // The item stays hidden until the plugin reports that it should be visible.
                Visibility = Visibility.Collapsed;

                _visibilityCommandMessage = new PluginCommandExecutionMessage(PluginId, _windowId, isVisibleCommand,
                    isVisible => { Visibility = isVisible.ReturnValue ? Visibility.Visible : Visibility.Collapsed; }, ex => { MessageBoxHelpers.PopupErrorMessage(ex, Constants.PLUGIN_COMMAND_EXECUTE_ERROR); })
                { ItemKey = $"Visibility{UniqueId}" };
            }
        }

        #endregion

        public List<string> PluginChildrenItems { get; private set; }

        #region IMenuItemViewModel implementation

        /// <summary>
        /// Pushes the view model's current context into each command message and re-sends the
        /// visibility and enabled checks, whose callbacks then update this item.
        /// </summary>
        public override void Refresh(IMenuItemViewModel viewModel)
        {
            base.Refresh(viewModel);

            var context = viewModel.SelectedObject;
            // Environment info is only available from application menu view models; for any other
            // view model it is null.
            var pluginEnvInfo = (viewModel as IApplicationMenuItemViewModel)?.PluginEnvironmentInformation;

            if (_commandMessage != null)
            {
                // The click message is only updated here; it is sent when the user runs the
                // command.
                _commandMessage.SelectedObject = context;
                _commandMessage.Environments = pluginEnvInfo;
            }

            if (_visibilityCommandMessage != null)
            {
                _visibilityCommandMessage.SelectedObject = context;
                _visibilityCommandMessage.Environments = pluginEnvInfo;
                _messenger.Send(_visibilityCommandMessage, WindowUniqueId);
            }

            if (_isEnabledCommandMessage != null)
            {
                _isEnabledCommandMessage.SelectedObject = context;
                _isEnabledCommandMessage.Environments = pluginEnvInfo;
                _messenger.Send(_isEnabledCommandMessage, WindowUniqueId);
            }

            // The label template is kept from construction, so each refresh rebuilds the text from
            // "{objName}" rather than from the previous object's name. With no selected object the
            // placeholder is replaced by nothing.
            if (!String.IsNullOrWhiteSpace(namePlaceholder))
            {
                Text = namePlaceholder.Replace(NAME_PLACEHOLDER, context?.Name);
            }
        }

        public string IconPath { get; private set; }

        public string UniqueId
        {
            get
            {
                // Built on first use and cached; PluginId and _windowId are only set in the
                // constructors, so the value stays valid.
                if (String.IsNullOrEmpty(_uniqueId))
                {
                    _uniqueId = $"{WindowUniqueId}/{Id}";
                }
                return _uniqueId;
            }
        }

        /// <summary>
        /// For example, plugin "p" with window "w1" gives "p/w1", and with no window just "p".
        /// </summary>
        public string WindowUniqueId => GetMenuWindowUniqueId(_windowId, PluginId);

        #endregion

        private static string GetMenuText(PluginMenuItemDTO menuEntryDTO)
        {
            menuEntryDTO.EnsureObjectNotNull(nameof(menuEntryDTO));
            return menuEntryDTO.DisplayName;
        }

        public static string GetMenuWindowUniqueId(string windowId, string pluginId)
        {
            // A null, empty or whitespace window id leaves the plugin id alone.
            return String.IsNullOrWhiteSpace(windowId) ? $"{pluginId}" : $"{pluginId}/{windowId}";
        }

        public string PluginId { get; private set; }

        /// <summary>
        /// Updates only the click message's object; environments and the visibility and enabled
        /// checks are left as the last Refresh set them.
        /// </summary>
        public void UpdateContext(IWorkstationObject selectedObject)
        {
            if (_commandMessage != null)
            {
                _commandMessage.SelectedObject = selectedObject;
            }
        }

        #region attributes

        /// <summary>
        /// Empty means the label has no placeholder and Refresh leaves Text alone.
        /// </summary>
        private string namePlaceholder = string.Empty;
        private readonly string _windowId;
        private string _uniqueId = string.Empty;
        /// <summary>
        /// Read by the click callback and the selector helpers after construction.
        /// </summary>
        private PluginMenuItemDTO _menuEntryDTO;
        private IMessenger _messenger;
        private PluginCommandExecutionMessage _commandMessage;
        private PluginCommandExecutionMessage _visibilityCommandMessage;
        private PluginCommandExecutionMessage _isEnabledCommandMessage;
        private readonly ILog _logger;
        #endregion

    }
}
