/*
 * Manages one plugin browser view model per plugin smart folder and switches which one is active.
 * Initialize creates browsers for the plugin folders it has not seen before, keyed by folder
 * unique id, and listens for main window status messages on this view model's WindowId. When a
 * smart folder change arrives, the current selection is cleared and, for plugin content, the
 * matching browser is selected. The plugin's address is resolved only on first selection, by
 * sending a command message whose callbacks set either the returned URI or an error page.
 */
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Domain.Plugin;
using Workstation.Model.Services;
using Workstation.View.Services;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Messages;
using Workstation.ViewModel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Workstation.Utils;

namespace Workstation.ViewModel
{
    public class PluginSmartFoldersViewModel : WorkstationViewModelBase, IPluginSmartFoldersViewModel
    {
        private IWorkstationServiceLocator _workstationServiceLocator;
        /// <summary>
        /// Keyed by the smart folder UniqueId; entries are only added, never removed, so browsers
        /// survive later Initialize calls.
        /// </summary>
        private Dictionary<string, PluginBrowserViewModel> _smartFolderPlugins = new Dictionary<string, PluginBrowserViewModel>();
        private ILocalizedConstantsService _localizedConstantsService;

        public PluginSmartFoldersViewModel(
            IWorkstationServiceLocator workstationServiceLocator,
            ILocalizedConstantsService localizedConstantsService,
            IMessenger messenger
            )
        {
            _workstationServiceLocator = workstationServiceLocator;
            _localizedConstantsService = localizedConstantsService;
            MessengerInstance = messenger;
        }



        public IEnumerable<PluginBrowserViewModel> PluginSmartFolders => _smartFolderPlugins.Values;

        private PluginBrowserViewModel _selectedPluginSmartFolder;

        /// <summary>
        /// Deactivates the previous browser and activates and initializes the new one, so at most
        /// one browser reacts to status messages; Initialize on a browser only registers the first
        /// time.
        /// </summary>
        public PluginBrowserViewModel SelectedPluginSmartFolder
        {
            get
            {
                return _selectedPluginSmartFolder;
            }
            set
            {
                if (_selectedPluginSmartFolder != value)
                {

                    if (_selectedPluginSmartFolder != null) { _selectedPluginSmartFolder.IsActive = false; }

                    _selectedPluginSmartFolder = value;
                    if (_selectedPluginSmartFolder != null)
                    {
                        _selectedPluginSmartFolder.IsActive = true;
                        _selectedPluginSmartFolder.Initialize();
                    }

                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Initializes a plugin browser per PluginSmartFolder in the list of  availableSmartFolders
        /// </summary>
        /// <param name="availableSmartFolders">The available smart folders.</param>
        public void Initialize(IEnumerable<WidgetCollectionDataItem<SmartFolder>> availableSmartFolders)
        {
            // Unregisters first so calling Initialize again leaves one subscription, re-registered
            // at the end of the method.
            MessengerInstance.Unregister<MainViewModelStatusChangedMsg>(this);
            // Get all smart folders with data item as plugin
            foreach (PluginSmartFolderWidgetCollectionDataItem item in availableSmartFolders.Where(w => w.DataItem == SmartFolder.PluginContent))
            {
                // Skip if this Plugin already has a smart folder view instance
                if (!_smartFolderPlugins.ContainsKey(item.SmartFolderInfo.UniqueId))
                {
                    // Create a new Plugin Browser smart folder for the found plugin 
                    var pluginBrowser = new PluginBrowserViewModel(MessengerInstance, _workstationServiceLocator)
                    {
                        PluginId = item.SmartFolderInfo.PackageId,
                        // Address will be determined once smart folder has been requested
                        Address = null,
                        // Set a title for this smart folder, this will be used for the SmartFolder tab headers.
                        Title = item.SmartFolderInfo.Text,
                        ParentWindowId = WindowId,
                        WindowId = Guid.NewGuid().ToString(),
                    };
                    // Add smart folder to dictionary for UI-binding and updates
                    _smartFolderPlugins[item.SmartFolderInfo.UniqueId] = pluginBrowser;
                }
            }
            // Listen for main menu changes.
            MessengerInstance.Register<MainViewModelStatusChangedMsg>(this, WindowId, (msg) => { HandleUIChangedMsg(msg); });
        }

        /// <summary>
        /// Errors while handling a change are logged and shown to the user rather than rethrown;
        /// only SmartFolder changes are handled.
        /// </summary>
        private void HandleUIChangedMsg(MainViewModelStatusChangedMsg msg)
        {
            if (msg == null || msg.Sender == this) { return; }

            try
            {
                var element = msg.ChangedUIElement;
                switch (element)
                {
                    case ChangedStatusElement.SmartFolder:
                        var newSmartFolder = (SmartFolder)msg.NewValue;
                        UpdateSmartFolder(msg, newSmartFolder);
                        break;
                }

            }
            catch (Exception ex)
            {
                _logger.Error($"Error while updating the plugin Smart Folder interface:{msg.ChangedUIElement} to :{msg.NewValue} from: {msg.OldValue}\n", ex);
                ShowErrorMessage(ex);
            }
        }


        /// <summary>
        /// Clearing the selection first means a switch to a non-plugin folder leaves no plugin
        /// browser active.
        /// </summary>
        private void UpdateSmartFolder(MainViewModelStatusChangedMsg msg, SmartFolder newSmartFolder)
        {
            // deselect previous plugin
            SelectedPluginSmartFolder = null;
            // For plugin content the target folder is read from the message parameters.
            if (newSmartFolder == SmartFolder.PluginContent)
            {
                var pluginSmartFolderInfo = msg.Parameters.GetParameter<PluginSmartFolder>();
                UpdateSelection(pluginSmartFolderInfo);
            }
        }

        /// <summary>
        /// A null folder or an id not created by Initialize leaves nothing selected.
        /// </summary>
        private void UpdateSelection(PluginSmartFolder smartFolderInfo)
        {

            if (smartFolderInfo != null && _smartFolderPlugins.ContainsKey(smartFolderInfo.UniqueId))
            {
                SelectedPluginSmartFolder = _smartFolderPlugins[smartFolderInfo.UniqueId];

                // A null address means the URL has not been resolved yet, so resolution happens
                // once per browser, on its first selection.
                if (SelectedPluginSmartFolder.Address == null)
                {
                    ResolvePluginUrl(smartFolderInfo);
                }
            }
        }

        private void ResolvePluginUrl(PluginSmartFolder smartFolderInfo)
        {
            if (smartFolderInfo == null) { return; }

            var smartFolderUniqueId = smartFolderInfo.UniqueId;
            var requestedCommand = smartFolderInfo.SmartFolderDTO.Command;
            var packageId = smartFolderInfo.PackageId;
            // The callbacks look the browser up again by unique id, so the result reaches the
            // entry stored under that id at the time the callback runs.
            MessengerInstance.Send<PluginCommandExecutionMessage>(
                new PluginCommandExecutionMessage(packageId, WindowId,
                    requestedCommand,
                        retVal =>
                        {
                            if (retVal != null && _smartFolderPlugins.TryGetValue(smartFolderUniqueId, out PluginBrowserViewModel pluginBrowserVm))
                            {
                                pluginBrowserVm.Address = retVal.Uri;
                            }
                        },
                        ex =>
                        {
                            // A failed command sends the browser to the configured web error page
                            // instead of leaving its address empty.
                            var errorPageUri = new Uri(Constants.WEB_ERROR_PAGE_URL);
                            if (_smartFolderPlugins.TryGetValue(smartFolderUniqueId, out PluginBrowserViewModel pluginBrowserVm))
                            {
                                pluginBrowserVm.Address = errorPageUri;
                            }
                        }
                    )
                , packageId);
        }

        /// <summary>
        /// Cancellations are not shown; other errors pop up a message box for this window.
        /// </summary>
        private void ShowErrorMessage(Exception exception, string message = null)
        {
            // Don't show an error if cancelled
            if (exception is TaskCanceledException) { return; }

            var errorDetail = string.Empty;
            // Without a message the exception's own message is shown with its inner exception's
            // detail; a supplied message is shown with the detail of the exception itself.
            if (string.IsNullOrEmpty(message))
            {
                message = exception.Message;
                if (exception.InnerException != null)
                {
                    errorDetail = exception.InnerException.GenerateErrorDetailString();
                }
            }
            else
            {
                errorDetail = exception.GenerateErrorDetailString();
            }
            MessageBoxHelpers.PopupErrorMessage(message, WindowId, MessengerInstance, errorDetail, _localizedConstantsService);
        }
    }

}
