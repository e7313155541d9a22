/*
 * Helpers that open data editors, dataset refresh and schedule windows, dossier editors, an
 * object-selection dialog and plugin-backed editors by sending request messages through an
 * MvvmLight messenger rather than creating windows themselves. Most editor openers first send a
 * ShowBusy message with the parent window id as token, then send a window-creation message whose
 * callback sends the matching HideBusy once the new object is reported. The dialog and plugin
 * helpers wrap the messenger's callbacks in a TaskCompletionSource so callers can await a result.
 * Localized text comes from a lazily resolved service that can also be assigned from outside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Common.Logging;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO.Plugin;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.View.Services;
using Workstation.View.Services.BrowsingDialogMessages;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Services;
using Workstation_Integration;
using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel.Utils
{
    public static class DataEditorHelpers
    {
        #region Members

        /// <summary>
        /// Shared logger for every helper here; it records a null dossier, plugin callback errors
        /// and a missing editor URL.
        /// </summary>
        private static ILog _logger = LogManager.GetLogger(typeof(DataEditorHelpers).FullName);

        /// <summary>
        /// Backing field; stays null until the getter first runs or a value is assigned through the
        /// setter.
        /// </summary>
        private static ILocalizedConstantsService _localizedConstantsService;
        public static ILocalizedConstantsService LocalizedConstantsService
        {
            // Resolves the service from ViewModelLocator on first read and caches it, so later
            // reads reuse that instance; if the locator returns null an exception is thrown
            // instead of handing null to the caller, and because the field stays null the next
            // read tries the locator again.
            private get
            {
                if (_localizedConstantsService == null)
                {
                    _localizedConstantsService = ViewModelLocator.LocalizedConstants;

                    if (_localizedConstantsService == null)
                        throw new Exception("Failed to get the localized constants service");
                }

                return _localizedConstantsService;
            }
            // Assigning a value replaces the cached service; assigning null makes the next read
            // fall back to ViewModelLocator again.
            set
            {
                _localizedConstantsService = value;
            }
        }

        #endregion

        #region Create Datasets/Dossiers

        /// <summary>
        /// Method to raise an event to create a new dataset editor
        /// </summary>
        public static void CreateNewDataset(string parentWindowId, RestProject restProject, IMessenger messageInstance)
        {
            // Passes the project, a null second argument and an empty callback; unlike the other
            // openers no ShowBusy is sent here, so there is no HideBusy to pair with.
            var createDatasetWindowMessage = new CreateDatasetEditorWindowMessage(restProject, null, newObject => { })
            {
                ParentWindowId = parentWindowId
            };

            // Sent without a token, so only recipients registered for this message type without a
            // token receive it; the parent window id travels inside the message instead.
            messageInstance.Send(createDatasetWindowMessage);
        }



        /// <summary>
        /// Method to raise an event to create a new dataset editor using the passed in clientObject
        /// </summary>
        public static void CreateDossierByClientObject(List<Model.Domain.RestServer.RestObject> restObject, string parentWindowId, IMessenger messageInstance)
        {
            // The busy request goes out before the create message so the parent window shows
            // activity while the editor is built; the token limits delivery to recipients
            // registered for this window id.
            messageInstance.Send(new GenericMessage<WindowActions>(WindowActions.ShowBusy), parentWindowId);

            // Local function captured by the message; it is the only place that clears the busy
            // state, and it ignores the created object.
            void afterObjectCreatedReceiver(IWorkstationObject newObject)
            {
                messageInstance.Send(new GenericMessage<WindowActions>(WindowActions.HideBusy), parentWindowId);
            }

            // Uses the callback-first constructor so the list of REST objects travels with the
            // message to the dossier editor window.
            var createDossierWindowMessage = new CreateDataObjectEditorWindowMessage(afterObjectCreatedReceiver,
                restObject)
            {
                ParentWindowId = parentWindowId
            };

            messageInstance.Send(createDossierWindowMessage);
        }

        /// <summary>
        /// Method to open an existing dataset editor using the object information passed in
        /// </summary>
        public static void OpenDatasetEditor(RestDataset restDataset, string parentWindowId, IMessenger messageInstance)
        {
            // Same ShowBusy, create message, HideBusy-in-callback sequence as
            // CreateDossierByClientObject, but for an existing dataset.
            messageInstance.Send(new GenericMessage<WindowActions>(WindowActions.ShowBusy), parentWindowId);

            void afterObjectCreatedReceiver(IWorkstationObject newObject)
            {
                messageInstance.Send(new GenericMessage<WindowActions>(WindowActions.HideBusy), parentWindowId);
            }

            var createDatasetWindowMessage = new CreateDatasetEditorWindowMessage(restDataset,
                afterObjectCreatedReceiver)
            {
                ParentWindowId = parentWindowId
            };

            messageInstance.Send(createDatasetWindowMessage);
        }

        /// <summary>
        /// Method to open an existing dataset editor opened only in refresh mode using the object information passed in
        /// </summary>
        public static void OpenDatasetFreshWindow(RestDataset restDataset, string parentWindowId, IMessenger messageInstance)
        {
            messageInstance.Send(new GenericMessage<WindowActions>(WindowActions.ShowBusy), parentWindowId);

            void afterObjectCreatedReceiver(IWorkstationObject newObject)
            {
                messageInstance.Send(new GenericMessage<WindowActions>(WindowActions.HideBusy), parentWindowId);
            }

            // A refresh-window message instead of an editor message, so the dataset opens in its
            // refresh-only window with the same busy handling.
            var createDatasetFreshWindowMessage = new CreateDatasetRefreshWindowMessage(restDataset,
                afterObjectCreatedReceiver)
            {
                ParentWindowId = parentWindowId
            };

            messageInstance.Send(createDatasetFreshWindowMessage);
        }

        /// <summary>
        ///     Method to open an existing dataset editor opened only in schedule mode using the object information passed in
        /// </summary>
        public static void OpenDatasetScheduleWindow(RestDataset restDataset, string parentWindowId, IMessenger messageInstance)
        {
            messageInstance.Send(new GenericMessage<WindowActions>(WindowActions.ShowBusy), parentWindowId);

            void afterObjectCreatedReceiver(IWorkstationObject newObject)
            {
                messageInstance.Send(new GenericMessage<WindowActions>(WindowActions.HideBusy), parentWindowId);
            }

            // A schedule-window message, so the dataset opens in its schedule-only window with the
            // same busy handling.
            var createDatasetScheduleWindowMessage = new CreateDatasetScheduleWindowMessage(restDataset,
                afterObjectCreatedReceiver)
            {
                ParentWindowId = parentWindowId
            };

            messageInstance.Send(createDatasetScheduleWindowMessage);
        }



        /// <summary>
        /// Method to open an existing dossier editor using the object information passed in
        /// </summary>
        public static void OpenDossier(this IDossierObject dossier, string parentWindowId, IMessenger messageInstance, List<IWorkstationEnvironment> environments = null, string requestBody = null)
        {
            // Editors start in Default status unless the dossier lacks the EditDossier permission,
            // in which case they start ReadOnly; a dossier the user may only view therefore opens
            // read-only.
            var initialStatus = DossierEditorStatus.Default;
            if (!dossier.CanPerformAction(PermissibleActions.EditDossier))
                initialStatus = DossierEditorStatus.ReadOnly;

            OpenDossier(dossier, parentWindowId, messageInstance, environments, initialStatus, requestBody);
        }

        private static void OpenDossier(IDossierObject dossierObject, string parentWindowId, IMessenger messengerInstance, List<IWorkstationEnvironment> environments, DossierEditorStatus initialStatus, string requestBody = null)
        {
            // A null dossier is logged as fatal and ignored before any busy message is sent, so
            // this path never leaves the parent window busy.
            if (dossierObject == null)
            {
                string errorMessage = "Escape to open dossier while the dossier object is null.";
                _logger.Fatal(errorMessage);
                return;
            }

            messengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.ShowBusy), parentWindowId);

            void afterObjectCreatedReceiver(IWorkstationObject newObject)
            {
                messengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.HideBusy), parentWindowId);
            }

            // Environments, initial status and request body are copied onto the message so the
            // editor starts with them; environments and request body may be null when the caller
            // left them out.
            var createDossierWindowMessage = new CreateDataObjectEditorWindowMessage(dossierObject,
                afterObjectCreatedReceiver)
            {
                ParentWindowId = parentWindowId,
                AvailableEnvironments = environments,
                EditorInitialStatus = initialStatus,
                RequestBody = requestBody
            };

            messengerInstance.Send(createDossierWindowMessage);
        }

        /// <summary>
        /// Method to open an existing dossier editor using the object information passed in in pause mode
        /// </summary>
        public static void OpenDossierInPauseMode(this IDossierObject dossier, string parentWindowId, IMessenger messageInstance, List<IWorkstationEnvironment> environments = null)
        {
            // Skips the permission check and opens the dossier directly in Paused status, with no
            // request body.
            OpenDossier(dossier, parentWindowId, messageInstance, environments, DossierEditorStatus.Paused);
        }

        /// <summary>
        /// Opens the selection dialog restricted to datasets and returns the chosen dataset or
        /// cube, or null when the dialog is cancelled.
        /// </summary>
        private async static Task<IWorkstationObject> GetSelectedDatasetInfo(string parentWindowId, List<IWorkstationEnvironment> environments, IMessenger messengerInstance)
        {
            // Containers stay visible so the user can browse into folders; datasets and cubes are
            // listed unless IsDDACube is true for them.
            Predicate<IWorkstationObject> IsTypeContainerDatasetAndNotDDACube = (obj) =>
                  obj is IWorkstationContainer || obj.IsDatasetOrCube() && !obj.IsDDACube();

            // OK is allowed only for exactly one selected object whose type fits the Datasets
            // smart folder; an empty, multiple or null selection is rejected.
            Predicate<IEnumerable<IWorkstationObject>> SelectableObjPredicate = (objects) =>
                objects != null && objects.Count() == 1 && objects.All(obj => obj.IsValidType(SmartFolder.Datasets));

            var objects = await ShowSelectFileDialog(parentWindowId, environments, messengerInstance, IsTypeContainerDatasetAndNotDDACube, SelectableObjPredicate, SmartFolder.Datasets);

            // Cancel yields a null sequence, and the null-conditional keeps selectedObject null in
            // that case.
            var selectedObject = objects?.FirstOrDefault();
            return selectedObject.IsDatasetOrCube() ? selectedObject : null;
        }
        #region External REST DB (DDA)       

        /// <summary>
        /// Show the folder dialog to select a dataset or datacube object
        /// </summary>
        private static async Task<IEnumerable<IWorkstationObject>> ShowSelectFileDialog(
                string parentWindowId, List<IWorkstationEnvironment> environments, IMessenger messengerInstance,
                Predicate<IWorkstationObject> canBeDisplayedFilter = null,
                Predicate<IEnumerable<IWorkstationObject>> selectableObjPredicate = null,
                SmartFolder defaultSmartFolder = SmartFolder.Folder)
        {
            // Bridges the dialog's callbacks into an awaitable task: the OK callback completes it
            // with the chosen objects and CancelCallback completes it with null.
            var callBackTask = new TaskCompletionSource<IEnumerable<IWorkstationObject>>();

            void openObjCallbackAction(IEnumerable<IWorkstationObject> selectedObjects)
            {
                // TrySetResult rather than SetResult, so a second callback after the task has
                // completed is ignored instead of throwing.
                callBackTask.TrySetResult(selectedObjects);
            }

            // The dialog is non-modal and keeps the environment list as passed in; the two
            // predicates decide which objects are listed and when OK may accept the selection, and
            // the starting view defaults to the plain Folder smart folder.
            var message = new CreateInsertObjectDialogMessage(parentWindowId, environments, null, openObjCallbackAction)
            {
                CancelCallback = () => { callBackTask.TrySetResult(null); },
                CanBeDisplayedPredicate = canBeDisplayedFilter,
                CanBeInsertedPredicate = selectableObjPredicate,
                DefaultSmartFolder = defaultSmartFolder,
                FileDialogType = FileDialogType.SelectDataset,
                OKButtonCaption = LocalizedConstantsService.SelectText,
                BottomPanelText = LocalizedConstantsService.SelectDatasetForHyperCardText,
                ShouldUpdateEnvironments = false,
                IsModal = false
            };

            messengerInstance.Send(message);

            // The await completes only when one of the two callbacks runs.
            return await callBackTask.Task;
        }

        #endregion External REST DB

        #endregion

        #region Database Replication

        /// <summary>
        /// Asks the plugin whether a double-click may run its command; a menu with a null, empty or
        /// whitespace CanExecute is treated as executable and true is returned without sending a
        /// message.
        /// </summary>
        public static async Task<bool> CanDoubleClickExecute(this IWorkstationObject workstationObject, PluginMenuItemDTO menu, IMessenger messageInstance, string windowId)
        {
            var pluginId = menu.PackageId;

            string uniqueKey = GetUniqueKey(pluginId, windowId);

            if (!string.IsNullOrWhiteSpace(menu?.CanExecute))
            {
                var callBackTask = new TaskCompletionSource<bool>();

                // The message carries the object and the window/plugin key so the plugin can
                // evaluate CanExecute for this object in this window.
                var canExecuteCommandMessage = new PluginCommandExecutionMessage(pluginId, windowId, menu.CanExecute, 
                    (retVal) =>
                    {
                        // The plugin's answer counts as true only when a result arrived and its
                        // ReturnValue is true; a null result counts as false.
                        callBackTask.TrySetResult(retVal != null && retVal.ReturnValue);
                    },
                    (ex) =>
                    {
                        _logger.Error("Error getting canExecute from object editor callback for plugin ", ex);
                        // A plugin error is logged and resolves the task to false, so the awaiting
                        // caller still gets an answer and treats the command as not executable.
                        callBackTask.TrySetResult(false);
                        return;
                    })
                { SelectedObject = workstationObject, ItemKey =  uniqueKey };

                // Sent with the plugin id as token so only receivers registered under that plugin
                // id handle it.
                messageInstance.Send(canExecuteCommandMessage, pluginId);

                return await callBackTask.Task;
            }


            return true;
        }

        /// <summary>
        /// Runs the plugin's command for the object; when the plugin replies with a URI it opens a
        /// plugin browser window at that address titled with the object's name, and a reply without
        /// a URI shows a localized error popup in the calling window. Nothing is returned, so
        /// callers learn the outcome only through the windows that appear.
        /// </summary>
        public static void OpenIWorkstationObjectWithPlugin(this IWorkstationObject workstationObject, PluginMenuItemDTO menu, IMessenger messageInstance, string windowId, PluginWindowConfigurationDTO windowInfo)
        {
            var pluginId = menu.PackageId;

            string uniqueKey = GetUniqueKey(pluginId, windowId);

            var commandExecutionMessage = new PluginCommandExecutionMessage(pluginId, windowId, menu.Command,
                (retVal) =>
                {
                    if (retVal != null && retVal.Uri != null)
                    {
                        var openEditorMessage = new CreatePluginBrowserWindowMessage(pluginId, windowInfo)
                        {
                            SelectedObject = workstationObject,
                            BrowserTitle = workstationObject.Name,
                            ParentWindowId = windowId,
                            AddressToOpen = retVal.Uri
                        };

                        messageInstance.Send(openEditorMessage);
                    }
                    else
                    {
                        _logger.Error("Error getting url from callback to load the editor");
                        var localizedMessage = LocalizedConstantsService.OpenObjectEditorFailed;
                        MessageBoxHelpers.PopupErrorMessage(new Exception(LocalizedConstantsService.OpenObjectEditorFailed), localizedMessage, windowId, messageInstance);
                    }
                },
                (ex) =>
                {
                    // Plugin exceptions are only logged; unlike the missing-URI case, no popup is
                    // shown on this path.
                    _logger.Error("Error getting object editor callback from plugin", ex);
                    return;
                }) { SelectedObject = workstationObject, ItemKey = uniqueKey };
            
            messageInstance.Send(commandExecutionMessage, pluginId);
        }

        /// <summary>
        /// Builds the item key as window id, slash, plugin id; for example window "main" and plugin
        /// "replicator" give "main/replicator", so the same plugin gets a separate key in each
        /// window.
        /// </summary>
        private static string GetUniqueKey(string pluginId, string windowId)
        {
            return $"{windowId}/{pluginId}";
        }

        #endregion Database Replication
    }

}
