/*
 * Opens the HyperCards plugin's editor window for a workstation object by sending a
 * window-creation message through the MVVM Light messenger. There are three entry points: one
 * checks the view permission first, one opens a given dataset directly, and one first shows a
 * dataset picker and awaits the user's choice. All three meet in OpenHyperCardEditorBase. It shows
 * a busy indicator on the target window and hides it again, either from the callback handed to the
 * plugin window or at once when the plugin is missing. The two services are resolved lazily from
 * ViewModelLocator and cached in static fields, and either can be assigned from outside.
 */
using Common.Logging;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Workstation.Model.Domain;
using Workstation.Model.DTO.Plugin;
using Workstation.Model.Enums;
using Workstation.Utils;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Enums;
using Workstation.View.Services;
using BrowsingDialogMessages = Workstation.View.Services.BrowsingDialogMessages;
using Workstation.ViewModel.Extensions;
using System.Windows;
using Workstation.Model.Extensions;
using Workstation.Model.Domain.RestServer;

namespace Workstation.ViewModel.Utils
{
    public static class HyperCardHelpers
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(DataEditorHelpers).FullName);
        private static ILocalizedConstantsService _localizedConstantsService;
        private static IPluginManager _pluginManager;

        /// <summary>
        /// Only this class can read the service, but any caller can assign it. The first read with
        /// nothing assigned pulls it from ViewModelLocator and caches it, so later reads skip the
        /// locator. The read throws if the locator also returns null.
        /// </summary>
        public static ILocalizedConstantsService LocalizedConstantsService 
        {
            private get 
            { 
                if (_localizedConstantsService == null)
                {
                    _localizedConstantsService = ViewModelLocator.LocalizedConstants;
                    if (_localizedConstantsService == null)
                    {
                        throw new Exception("Failed to get the localized constants service");
                    }
                }
                return _localizedConstantsService;
            } 
            set { _localizedConstantsService = value; }
        }

        /// <summary>
        /// Works like LocalizedConstantsService: it is resolved from the workstation service
        /// locator on the first read, cached afterwards, and the read throws when nothing is found.
        /// </summary>
        public static IPluginManager PluginManager
        {
            private get
            {
                if (_pluginManager == null)
                {
                    _pluginManager = ViewModelLocator.WorkstationServiceLocator.GetInstance<IPluginManager>();
                    if (_pluginManager == null)
                    {
                        throw new ArgumentNullException("Failed to get the plugin manager");
                    }
                }
                return _pluginManager;
            }
            set { _pluginManager = value; }
        }

        /// <summary>
        /// Extension entry point. When the object lacks ViewHyperCard permission, it shows an error
        /// popup with a detail text on windowId and opens nothing.
        /// </summary>
        public static void OpenHyperCardEditor(this IWorkstationObject hyperCardObject, string windowId, IMessenger messengerInstance)
        {
            if (!hyperCardObject.CanPerformAction(PermissibleActions.ViewHyperCard))
            {
                string msg = LocalizedConstantsService.CannotEditHyperCardInfo;
                string detail = LocalizedConstantsService.CannotEditHyperCardInfoDetail;
                MessageBoxHelpers.PopupErrorMessage(msg, windowId, messengerInstance, detail);
                return;
            }
            
            OpenHyperCardEditorBase(hyperCardObject, windowId, messengerInstance);
        }

        /// <summary>
        /// Skips the permission check done by OpenHyperCardEditor and passes the dataset straight
        /// to the shared opening path.
        /// </summary>
        public static void CreateHyperCardFromDataset(IWorkstationObject dataset, string windowId, IMessenger messengerInstance)
        {
            OpenHyperCardEditorBase(dataset, windowId, messengerInstance);
        }

        private static void OpenHyperCardEditorBase(IWorkstationObject hyperCardObject, string windowId, IMessenger messengerInstance)
        {
            // The busy message is targeted with windowId as its token. Every path below ends with
            // the matching HideBusy, either through the plugin window callback or the direct call
            // in the else branch.
            messengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.ShowBusy), windowId);

            // The edited object is ignored. The callback exists only to clear the busy indicator
            // on the same window.
            Action<IWorkstationObject> hasEditedObjectCallback = newObject =>
            {
                messengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.HideBusy), windowId);
            };

            string host = "/local/Plugins/HyperCards/index.html";
            string windowKey = "editorWindow";
            // The plugin is looked up by its folder name. When it is not installed, the else
            // branch calls the callback with null, so the window is not left busy.
            var hyperlinksEditorPlugin = PluginManager.FindPluginByFolderName("HyperCards");
            if (hyperlinksEditorPlugin != null)
            {
                var message = new CreatePluginBrowserWindowMessage(hyperlinksEditorPlugin.Id, hasEditedObjectCallback)
                {
                    SelectedObject = hyperCardObject,
                    AddressToOpen = new Uri(host, UriKind.Relative),
                    ParentWindowId = string.Empty
                };
                // Window behaviour comes from the plugin's contribution entry keyed
                // "editorWindow". If Contributions is null or has no such key, the message keeps
                // its default modality, menus and size.
                var windowConfig = hyperlinksEditorPlugin.Contributions?.Windows
                        .FirstOrDefault(w => w.Key == windowKey);
                if (windowConfig != null)
                {
                    message.IsShowModal = windowConfig.IsModal;
                    message.HideMenus = !windowConfig.ShowMenus;
                    message.WindowInfoKey = windowKey;
                    var size = windowConfig.Size;
                    if (size != null)
                    {
                        message.WindowMinHeight = size.MinimumHeight;
                        message.WindowMinWidth = size.MinimumWidth;
                        // The configured initial size is capped at the screen work area and then
                        // scaled. For example, a 1600-wide work area, InitialWidth 2000 and
                        // SizeRatio 0.8 give min(1600, 2000) × 0.8 = 1280. The minimum sizes are
                        // passed through unchanged.
                        message.InitialWidth = Math.Min(SystemParameters.WorkArea.Width, size.InitialWidth) * size.SizeRatio;
                        message.InitialHeight = Math.Min(SystemParameters.WorkArea.Height, size.InitialHeight) * size.SizeRatio;
                    }
                }

                // Three scripts are queued in this order: the shared JavaScript utilities, an
                // embedded HyperCard script referenced by resource name, and the plugin's own menu
                // helper, resolved to a local file path inside the plugin folder.
                message.ScriptsToLoad.Add(Constants.JAVASCRIPT_UTILITIES_PATH);
                message.ScriptsToLoad.Add("Workstation.Assets.Embedded.JavaScript.Dist.ws-hypercard-win.js");
                var commonMenuHelper = PluginManager.PluginLoader.GetLocalFilePath(hyperlinksEditorPlugin, "\\assets\\scripts\\windowmenuhelpers.js");
                message.ScriptsToLoad.Add(commonMenuHelper);

                // Unlike the busy messages, this one is sent with no token.
                messengerInstance.Send(message);
            }
            else
            {
                hasEditedObjectCallback(null);
            }
        }

        /// <summary>
        /// Only environments whose ApiStatus reports a supported cards version are offered; a null
        /// ApiStatus makes the comparison with true fail, so that environment is dropped. Any
        /// exception from the picker or the editor opening is shown as a CannotCreateHyperCardInfo
        /// popup with the exception text as detail.
        /// </summary>
        public static async Task CreateNewHyperCard(string parentWindowId, List<RestEnvironment> restEnvironments, IMessenger messengerInstance)
        {
            try
            {
                var environments = restEnvironments.Where(e => e.ApiStatus?.IsCardsVersionSupported() == true).Select(x => x.GetEnvironment()).ToList();
                var datasetInfo = await GetSelectedDatasetInfo(parentWindowId, environments, messengerInstance);
                // No dataset chosen, including a cancelled dialog, is only logged, with no popup
                // shown.
                if (datasetInfo == null)
                {
                    _logger.Error("selected dataset is null.");
                    return;
                }
                OpenHyperCardEditorBase(datasetInfo, parentWindowId, messengerInstance);
            }
            catch (Exception err)
            {
                MessageBoxHelpers.PopupErrorMessage(LocalizedConstantsService.CannotCreateHyperCardInfo, parentWindowId, messengerInstance, err.Message);
            }
        }

        private async static Task<IWorkstationObject> GetSelectedDatasetInfo(string parentWindowId, List<IWorkstationEnvironment> environments, IMessenger messengerInstance)
        {
            // Containers are displayed so the user can browse into them, along with datasets and
            // cubes other than DDA cubes. Insertion is allowed only for a non-null selection of
            // exactly one object that is valid for the Datasets smart folder.
            Predicate<IWorkstationObject> canBeDisplayedFilter = obj => obj is IWorkstationContainer || (obj.IsDatasetOrCube() && !obj.IsDDACube());
            Predicate<IEnumerable<IWorkstationObject>> selectableObjPredicate = objects => objects != null && objects.Count() == 1 && objects.All(obj => obj.IsValidType(SmartFolder.Datasets));
            var resultObjects = await ShowSelectFileDialog(parentWindowId, environments, messengerInstance, canBeDisplayedFilter, selectableObjPredicate, SmartFolder.Datasets);
            // The first selected object is returned only when it is a dataset or cube; otherwise
            // the result is null.
            var result = resultObjects?.FirstOrDefault();

            if (result.IsDatasetOrCube())
            {
                return result;
            }
            return null;
        }

        private static async Task<IEnumerable<IWorkstationObject>> ShowSelectFileDialog(
            string parentWindowId, 
            List<IWorkstationEnvironment> environments, 
            IMessenger messengerInstance, 
            Predicate<IWorkstationObject> canBeDisplayedFilter = null,
            Predicate<IEnumerable<IWorkstationObject>> selectableObjPredicate = null,
            SmartFolder defaultSmartFolder = SmartFolder.Folder
            )
        {
            // Bridges the callback-based dialog into an awaitable task. TrySetResult lets the
            // first callback, either selection or cancel, settle the task and makes later calls do
            // nothing.
            var callBackTask = new System.Threading.Tasks.TaskCompletionSource<IEnumerable<IWorkstationObject>>();
            Action<IEnumerable<IWorkstationObject>> selectableHandler = (selectedObjects) =>
            {
                callBackTask.TrySetResult(selectedObjects);
            };
            var msg = new BrowsingDialogMessages.CreateInsertObjectDialogMessage(parentWindowId, environments
            , null
            , selectableHandler)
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
            messengerInstance.Send(msg);
            // Resumes only after one of the two dialog callbacks has run. The dialog is non-modal,
            // so the await is what holds the caller until the user decides.
            var selectedObjects = await callBackTask.Task;
            return selectedObjects;
        }
    }
}
