/*
 * Runs one dossier editor window. It picks a work mode from the object being opened: live server
 * dossier, empty live dossier built from source objects, solid-state binary, local file, or
 * unsaved new dossier. It then creates the matching editor window and holds back the first data
 * load until the editor reports it has finished loading. Insert, save and save-as requests branch
 * on WorkMode. They go either to server-side live-dossier calls that carry the current
 * DossierInstance id, or to binary save and insert paths driven by the editor API. A successful
 * save-as calls RefreshWorkMode, which switches mode from the new editing object and recomputes
 * CurrentEnvironments. Prompts and browsing dialogs are sent through the messenger keyed by
 * WindowId, and their callbacks complete TaskCompletionSource objects that the async methods
 * await.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using Workstation_Integration;
using Workstation.ViewModel.Enums;
using Workstation.Model.Services;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Domain.Local;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.ViewModel.Services;
using Workstation.Model.DTO.Rest.LiveDossier;
using Workstation.Model.DTO.Rest;
using Workstation.Model.Services.RestServer;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Utils;
using Workstation.View.Services;
using BrowsingDialogMessages = Workstation.View.Services.BrowsingDialogMessages;
using Workstation.ViewModel.Services.Messages;
using Workstation.ViewModel.Widgets.Menus;
using Workstation.ViewModel.Utils;
using Workstation.ViewModel.Extensions;
using Workstation.Utils.Extensions;
using Workstation.Model.DTO;
using Workstation.Model.Exceptions;
using Workstation.Utils;
using static Workstation.Utils.Constants;
using Workstation.ViewModel.Widgets;

namespace Workstation.ViewModel
{
    /// <summary>
    /// Serves both as the host-facing dossier API (loading state, busy indicator, save, insert) and
    /// as the REST API the editor calls for manipulations, exports and project lookups. All of
    /// these read the shared EditingDataObject, DossierInstance and EditorAPI state held here.
    /// </summary>
    public class DossierEditorViewModel : WorkstationViewModelBase, IWorkstationDossierApi, IDossierRestApi, IDisposable
    {
        private readonly IAPIDataServiceActions _apiServiceActions;
        private readonly IEditingDossierService _editingDossierService;
        private readonly IPublishDossierService _dossierPublishService;
        private readonly ICertifyRestObjectService _certifyService;
        /// <summary>
        /// Not readonly because OnViewModelUnregistered sets it to null once the window is torn
        /// down.
        /// </summary>
        private IOnetierSingleInstance _onetierSingleInstance;
        private readonly ILiveDossierAdaptService _liveDossierAdaptService;
        private readonly ILiveDataImportAdaptService _liveDataImportAdaptService;
        private readonly ILocalizedConstantsService _localizedConstantsService;
        private readonly IEnvironmentService _environmentService;
        private readonly IWorkstationServiceLocator _serviceLocator;
        private readonly IInfrastructureService _infrastructureService;
        /// <summary>
        /// Used in this class only to add a newly saved local file to the recent list after
        /// SaveNonLiveDossierToLocal succeeds.
        /// </summary>
        private readonly IMSTRFileService _evrelorFileService;

        /// <summary>
        /// Set to true by UpdateEnvironments(true) for the non-live modes and reset to false by
        /// SwitchWorkMode. It is copied into every browsing dialog message, and it decides whether
        /// a ChangeEnvironmentMessage triggers a refresh of _availableEnvironments.
        /// </summary>
        private bool _shouldUpdateEnvironments;
        /// <summary>
        /// Written by CloseWindow before the close message is sent. While true, AnyChangesNotSaved
        /// reports false whatever the editor's change state is.
        /// </summary>
        private bool _shouldForceClose;
        private DossierEditorWorkMode _workMode;
        
        /// <summary>
        /// Cancelled when the view model is unregistered and disposed in Dispose. Binary inserts
        /// stop fetching once it is cancelled, and live inserts that fail after cancellation are
        /// logged instead of shown to the user.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// SendAsync compares incoming task ids against this value to route a request to the
        /// data-import service rather than to dossier manipulation.
        /// </summary>
        private static readonly string DATA_IMPORT_TASK = "DataImportRequest";

        /// <summary>
        /// Server-side execution instance of the live dossier. Its Id is passed with every
        /// manipulation, save, save-as and export call, so live operations need it set first by
        /// ExecuteLiveDossier or CreateLiveDossier.
        /// </summary>
        private DossierInstanceDTO _dossierInstance;
        /// <summary>
        /// Maps the runtime type of a save target container to a factory for the new object placed
        /// under it. LocalProject yields a LocalFileInfo, and the three REST container types yield
        /// a new dossier. The lookup uses the exact runtime type, so SaveDossierBinary and
        /// SaveAsAnotherLiveDossier refuse any container type that is not a key here, subclasses
        /// included.
        /// </summary>
        private Dictionary<Type, Func<IWorkstationContainer, string, IWorkstationObject>> _generateNewObjectDictionary = new Dictionary<Type, Func<IWorkstationContainer, string, IWorkstationObject>>
        {
            {
                typeof(LocalProject),
                (parentNode, fileName) => new LocalFileInfo(parentNode as LocalProject, fileName)
            },
            {
                typeof(RestProject),
                (parentNode, fileName) => EVRELORDataObjectHelper.CreateDossier(parentNode, fileName)
            },
            {
                typeof(RestFolder),
                (parentNode, fileName) => EVRELORDataObjectHelper.CreateDossier(parentNode, fileName)
            },
            {
                typeof(RestMyPersonalObjectFolder),
                (parentNode, fileName) => EVRELORDataObjectHelper.CreateDossier(parentNode, fileName)
            }
        };

        /// <summary>
        /// Deferred first render built by the Initialize paths. IsLoadingDesktopEditor starts it
        /// once when the editor reports loading is done, then clears it so a later report does not
        /// render again.
        /// </summary>
        private Func<Task> _renderInitialDataAction;
        /// <summary>
        /// True while ReloadDesktopEditor awaits or pushes the initial data; IsLoadingDesktopEditor
        /// ORs it into its result.
        /// </summary>
        private bool _isLoadingDossierData;
        /// <summary>
        /// Null until the editor first reports its loading state. The getter treats null as still
        /// loading.
        /// </summary>
        private bool? _isLoadingDesktopEditor;
        #region MVVM Properties

        /// <summary>
        /// Counts ShowBusy(true) calls not yet matched. ShowBusy(false) sends a hide message only
        /// while the count is positive, so true, true, false, false, false sends two shows and two
        /// hides.
        /// </summary>
        private int busyCount = 0;
        /// <summary>
        /// When true, ShowSaveFileDialog returns right after sending the dialog message. Its result
        /// is then only whether EditingDataObject is non-null, not the outcome of the dialog.
        /// </summary>
        protected bool IsPopupDialogAsync { get; set; }

        /// <summary>
        /// The setter copies the mode into the menu view model only if that menu already exists. A
        /// mode set before OnWindowIdSet creates the menu is not pushed by this setter.
        /// </summary>
        public DossierEditorWorkMode WorkMode
        {
            get { return _workMode; }
            set
            {
                _workMode = value;
                if (MenuItemViewModel != null) { MenuItemViewModel.WorkMode = value; }
            }
        }

        /// <summary>
        /// Assigning the same reference does nothing. When both instances are non-null and the
        /// current Id is non-empty, a new value with the same Id or an empty Id is merged into the
        /// existing object instead of replacing it. For example, current Id "A" with incoming Id ""
        /// merges, while incoming Id "B" replaces. ReloadLiveDossier writes the field directly to
        /// skip this merge.
        /// </summary>
        private DossierInstanceDTO DossierInstance
        {
            get { return _dossierInstance; }
            set
            {
                if (_dossierInstance == value)
                { return; }

                if (_dossierInstance != null && value != null 
                    && !_dossierInstance.Id.IsNullOrEmpty()
                    && (_dossierInstance.Id.Equals(value.Id) || value.Id.IsNullOrEmpty()))
                {
                    // Only update the properties of the same objects - because after executing  'tomysubscriptionshopnew'
                    // it will differentiate objectId and theirs
                    _dossierInstance.MergeData(value);

                    return;
                }

                _dossierInstance = value;
            }
        }

        #endregion

        #region constructor and perform UI actions

        /// <summary>
        /// Localized strings, the messenger and the service locator are taken from the
        /// infrastructure service. Because MessengerInstance is set here, every message this view
        /// model sends or registers for goes through that messenger.
        /// </summary>
        public DossierEditorViewModel(IAPIDataServiceActions apiServiceActions, IEditingDossierService editingDossierService, IOnetierSingleInstance onetierInstance, 
            IPublishDossierService dossierPublishService, ICertifyRestObjectService certifyService, ILiveDossierAdaptService liveDossierAdaptService, ILiveDataImportAdaptService liveDataImportAdaptService,
            IInfrastructureService infrastructureService, IEnvironmentService environmentService, IMSTRFileService evrelorFileService
            )
        {
            _apiServiceActions = apiServiceActions;
            _editingDossierService = editingDossierService;
            _dossierPublishService = dossierPublishService;
            _certifyService = certifyService;
            _onetierSingleInstance = onetierInstance;
            _liveDossierAdaptService = liveDossierAdaptService;
            _liveDataImportAdaptService = liveDataImportAdaptService;
            _localizedConstantsService = infrastructureService.LocalizedConstantsService;
            _environmentService = environmentService;
            MessengerInstance = infrastructureService.Messenger;
            _serviceLocator = infrastructureService.ServiceLocator;
            _infrastructureService = infrastructureService;
            _evrelorFileService = evrelorFileService;
        }

        /// <summary>
        /// Stores the environment dictionary's values as _availableEnvironments, which
        /// CurrentEnvironments falls back to when no explicit list is set. Callers start this
        /// without awaiting, so a dialog opened right away may still see the previous list.
        /// </summary>
        private async Task UpdateAvailableEnvironment()
        {
            var allEnvs = await _environmentService.GetEnvironments(ConnectionStatus.Disconnected);
            _availableEnvironments = allEnvs.Values.ToList();
        }

        /// <summary>
        /// Handles the import-source message sent for this window. Only the WorkstationObject
        /// source opens a browsing dialog here; the other known sources are handed to the editor
        /// API, and unknown values are only logged at debug level.
        /// </summary>
        private void BeginInsert(DossierImportSourceType importSourceType)
        {
            switch (importSourceType)
            {
                case DossierImportSourceType.WorkstationObject:
                    {
                        BeginInsertCallaViaObject();
                        break;
                    }
                case DossierImportSourceType.NewDataset:
                    EditorAPI.ShowImportDataWindow();
                    break;
                case DossierImportSourceType.ExistingDataset:
                    EditorAPI.AddDatasetMenuItemAction();
                    break;
                case DossierImportSourceType.ExistingDataSource:
                    EditorAPI.ShowReportEditor();
                    break;
                default:
                    _logger.Debug(string.Format("Escape an unsupported new dossier import type {0}!", importSourceType));
                    break;
            }
        }

        /// <summary>
        /// Builds the insert-object dialog, and the selection rules depend on WorkMode. Live modes
        /// accept only objects that can go into a live dossier. Solid-state and unsaved modes
        /// accept either live or local insertable objects, and LocalFile accepts only local ones.
        /// Containers always pass the display predicate so the user can browse into folders. The
        /// selected objects flow to InsertToDossier.
        /// </summary>
        private void BeginInsertCallaViaObject()
        {
            var createInsertObjectDialogMsg = new BrowsingDialogMessages.CreateInsertObjectDialogMessage(WindowId,
                CurrentEnvironments, EditingDataObject, async selectedobjects => await InsertToDossier(selectedobjects.ToList()));
            switch (WorkMode)
            {
                case DossierEditorWorkMode.LiveDossier:
                case DossierEditorWorkMode.EmptyLiveDossier:
                    createInsertObjectDialogMsg.CanBeInsertedPredicate = iwsObjects => !iwsObjects.IsEmpty() && iwsObjects.All(obj => obj.CanBeInsertedToLiveDossier());
                    createInsertObjectDialogMsg.CanBeDisplayedPredicate = iwsObject => iwsObject is IWorkstationContainer || iwsObject.CanBeInsertedToLiveDossier();
                    break;
                case DossierEditorWorkMode.SolidStateDossier:
                case DossierEditorWorkMode.UnsavedNewDossier:
                    // Non-live modes turn off environment validation in the dialog, since their
                    // inserts do not need to target the editing object's environment.
                    createInsertObjectDialogMsg.ShouldValidateEnvironments = false;
                    createInsertObjectDialogMsg.CanBeInsertedPredicate = iwsObjects => !iwsObjects.IsEmpty() 
                        && iwsObjects.All(obj => obj.CanBeInsertedToLiveDossier() || obj.CanBeInsertedToLocalDossier());
                    createInsertObjectDialogMsg.CanBeDisplayedPredicate = iwsObject => iwsObject is IWorkstationContainer
                        || iwsObject.CanBeInsertedToLiveDossier() || iwsObject.CanBeInsertedToLocalDossier();
                    break;
                case DossierEditorWorkMode.LocalFile:
                    createInsertObjectDialogMsg.ShouldValidateEnvironments = false;
                    createInsertObjectDialogMsg.DefaultSmartFolder = SmartFolder.Dossiers;
                    createInsertObjectDialogMsg.CanBeInsertedPredicate = iwsObjects => !iwsObjects.IsEmpty() 
                        && iwsObjects.All(obj => obj.CanBeInsertedToLocalDossier());
                    createInsertObjectDialogMsg.CanBeDisplayedPredicate = iwsObject => iwsObject is IWorkstationContainer
                        || iwsObject.CanBeInsertedToLocalDossier();
                    break;
            }

            // Applies to every mode; the callback and environments were fixed in the constructor
            // call above.
            createInsertObjectDialogMsg.FileDialogType = FileDialogType.InsertObject;
            createInsertObjectDialogMsg.ShouldUpdateEnvironments = _shouldUpdateEnvironments;

            MessengerInstance.Send(createInsertObjectDialogMsg);
        }
        
        /// <summary>
        /// Entry point for both dialog and drag-and-drop inserts. Live modes send a server-side
        /// insert directly. Non-live modes insert a local file's binary in place; anything else
        /// first requires saving the dossier to the server, which turns this editor live, and then
        /// does a live insert.
        /// </summary>
        private async Task InsertToDossier(IEnumerable<IWorkstationObject> selectedObjects)
        {
            // A selection of two or more objects must share one environment, or the insert is
            // refused with an error popup. A null selection compares as not greater than 1 and
            // passes this check.
            if (selectedObjects?.Count() > 1 && !selectedObjects.AreWithinSameEnvironment())
            {
                var header = _localizedConstantsService.FAILED_INSERT_MULTIPLE_OBJECTS;
                var errorMsg = _localizedConstantsService.FAILED_INSERT_MULTIPLE_OBJECTS_DIFF_ENV;
                MessageBoxHelpers.PopupErrorMessage(header, WindowId, MessengerInstance, errorMsg, _localizedConstantsService);
                return;
            }

            switch (WorkMode)
            {
                case DossierEditorWorkMode.LiveDossier:
                case DossierEditorWorkMode.EmptyLiveDossier:
                    DoInsertToLiveDossier(selectedObjects);
                    return;
                case DossierEditorWorkMode.SolidStateDossier:
                case DossierEditorWorkMode.LocalFile:
                case DossierEditorWorkMode.UnsavedNewDossier:
                    // For binary dossier - we can't insert live objects to the dossier
                    if (selectedObjects.FirstOrDefault()?.WorkstationObjectType == ClientObjectType.LocalFile)
                    {
                        // Only the first selected object's type is checked, so the whole selection
                        // follows the binary path when it starts with a local file. The binary
                        // insert runs on a pool thread, and its failures are reported inside
                        // DoInsertBinaryToDossier.
                        await Task.Run(async () => await DoInsertBinaryToDossier(selectedObjects)).RunModal(EditorAPI, WindowId);
                        return;
                    }
                    
                    // For live dossier - we need to interact with server to save the dossier first. 
                    // Since live dossier data is actually stored in server
                    // So we need user to confirm they have the permission to save the dossier.
                    var dialogResultTask = new TaskCompletionSource<bool>();
                    // The confirmation box reports through callbacks, so a TaskCompletionSource
                    // turns them into the awaited result below. The save action is an async lambda
                    // typed as Action, and it completes the source only after SaveAs returns.
                    // Cancel completes it with false, and TrySetResult ignores any later second
                    // completion.
                    Action saveDossierAndInsert = async () =>
                    {
                        // The save dialog is limited to the first object's environment and local
                        // saving is disabled. The dossier therefore lands on the server the
                        // inserted objects belong to. On success DoSaveAsOperation has already run
                        // RefreshWorkMode, so the editor is in LiveDossier mode with a new
                        // instance.
                        var isSaveSuccess = await SaveAs(string.Empty, false, new List<IWorkstationEnvironment> { selectedObjects.First().GetEnvironment() });
                        dialogResultTask.TrySetResult(isSaveSuccess);
                    };
                    Action cancelOperation = () => dialogResultTask.TrySetResult(false);

                    MessageBoxHelpers.PopupConfirmation(_localizedConstantsService.SaveToServerInfo, WindowId, saveDossierAndInsert, null, MessengerInstance, cancelOperation);

                    var shouldContinueToInsert = await dialogResultTask.Task;
                    if (shouldContinueToInsert)
                    {
                        DoInsertToLiveDossier(selectedObjects);
                    }
                    return;
            }
        }

        /// <summary>
        /// For live dossier manipulation process 1) insert dossier manipulation & 2) post manipulation will be maintained by designer. 
        /// What we need to do for dossier or dataset (new objects) drop is do insert manipulation and reload editor with new manipulation body.(PostBody should be null)
        /// </summary>
        /// <param name="selectedObjects"></param>
        private void DoInsertToLiveDossier(IEnumerable<IWorkstationObject> selectedObjects)
        {
            // Builds an id-to-editor-type map for the server insert, with the enum value cast to
            // int. Two selected objects with the same Id make ToDictionary throw before any
            // request is sent.
            var insertObjectList = selectedObjects.ToDictionary(s => s.Id, s => (int)s.GetObjectEditorType());
            // Started without awaiting; the handler runs only on failure. A failure after
            // cancellation on a not-yet-disposed view model is only logged as informational, and
            // any other failure, including one after disposal, shows the generic insert error.
            Task.Run(() => EditorAPI.InsertDossier(insertObjectList), _cancellationTokenSource.Token).RunModal(EditorAPI, WindowId).RunAsyncNoAwait(ex =>
            {
                if (!_disposedValue && _cancellationTokenSource.IsCancellationRequested)
                {
                    _logger.Info("Failed to insert objects to dossier since task is canceled.", ex);
                    return;
                }
                MessageBoxHelpers.PopupErrorMessage(ex, _localizedConstantsService.FAILED_INSERT_OBJECT_GENERIC, WindowId, MessengerInstance);
            });
        }

        /// <summary>
        /// Display insert dossier error
        /// </summary>
        /// <param name="errors"> dataObject name - error message</param>
        private void DisplayInsertToDossierError(List<Tuple<string, string>> errors)
        {
            // Produces one line per failed object, made of the localized "failed to insert" text
            // for its name, a space, the error text and a newline. Two failures give a two-line
            // message that is logged once at error level and shown in one popup.
            var message = "";
            var header = _localizedConstantsService.FAILED_INSERT_MULTIPLE_OBJECTS;

            foreach (var item in errors)
            {
                message = message + string.Format(_localizedConstantsService.FAILED_INSERT_OBJECT, item.Item1) + " " + item.Item2 + "\n";
            }
            _logger.Error(string.Format("{0} {1}", header, message));
            MessageBoxHelpers.PopupErrorMessage(header, WindowId, MessengerInstance, message, _localizedConstantsService);
        }

        /// <summary>
        /// Inserts objects one by one, and a failure does not stop the loop. A null binary or an
        /// exception is recorded against the object's name, and once cancellation is requested the
        /// remaining objects are skipped with an info log each. Collected errors are shown together
        /// at the end. The method returns true when at least one insert succeeded, so two failures
        /// and one success still return true.
        /// </summary>
        private async Task<bool> DoInsertBinaryToDossier(IEnumerable<IWorkstationObject> selectedObjects)
        {
            var errors = new List<Tuple<string, string>>();
            bool anyInsertSuccess = false;
            foreach (var selectedObj in selectedObjects)
            {
                if (!_cancellationTokenSource.IsCancellationRequested)
                {
                    try
                    {
                        // Get binary string for dataset or local report and render DossierEditor with binary
                        var binary = await _editingDossierService.GetBinary(selectedObj, _cancellationTokenSource.Token);
                        if (binary == null)
                        {
                            errors.Add(Tuple.Create(selectedObj.Name, _localizedConstantsService.CANNOT_GETBINARY_FOR_INSERT));
                            continue;
                        }
                        // Insert bindary to dossier
                        EditorAPI.InsertDossier(2, binary);
                        anyInsertSuccess = true;
                    }
                    catch (Exception e)
                    {
                        errors.Add(Tuple.Create(selectedObj.Name, e.Message));
                    }
                }
                else
                {
                    _logger.Info("Failed to insert objects to dossier since task is canceled.");
                }
            }

            if (errors.Count() > 0)
            {
                DisplayInsertToDossierError(errors);
            }
            return anyInsertSuccess;
        }

        #endregion

        #region Properties exposed to V side

        /// <summary>
        /// The order of steps matters. The editor status is stored first, then InitiateWorkMode
        /// decides WorkMode, and only after that can SetCurrentEnvironments and the switch below
        /// branch on it. BasedOnObjects is always replaced with a new list, empty when none are
        /// given. The returned editor window comes from the mode-specific initializer.
        /// </summary>
        public IDossierEditor Initialize(IWorkstationObject editingObject, 
            string parentWindowId, IReadOnlyList<IWorkstationEnvironment> environments,
            bool isLiveModeByDefault = true,
            IEnumerable<RestObject> basedOnObjects = null, DossierEditorStatus dossierEditorStatus = DossierEditorStatus.Normal, 
            string requestBody = null)
        {
            ParentWindowId = parentWindowId;
            EditingDataObject = editingObject;
            BasedOnObjects = new List<RestObject>();
            if (basedOnObjects != null) { BasedOnObjects.AddRange(basedOnObjects); }
            // A null environment list counts as no connection. The flag is later kept current by
            // OnlineStatusChangeMsg and read by AnyEnvironmentConnected.
            _anyEnvironmentConnected = environments != null ? environments.Any(e => e.Status == ConnectionStatus.Connected) : false; 
            SetDossierEditorStatus(dossierEditorStatus);

            InitiateWorkMode(editingObject, isLiveModeByDefault, basedOnObjects);
            SetCurrentEnvironments(environments, basedOnObjects);

            switch (WorkMode)
            {
                case DossierEditorWorkMode.LiveDossier:
                    return InitializeLiveDossier(editingObject as RestDossier, dossierEditorStatus, requestBody);
                case DossierEditorWorkMode.EmptyLiveDossier:
                    // An empty live dossier first gets a placeholder editing dossier in the
                    // project of its source objects. That placeholder is what CreateLiveDossier
                    // reads the project from and writes the new server object id into.
                    SetEmptyEditingDossier(basedOnObjects);
                    return InitializeLiveDossier(basedOnObjects);
                case DossierEditorWorkMode.SolidStateDossier:
                case DossierEditorWorkMode.UnsavedNewDossier:
                    // Non-live modes force an environment refresh because SetCurrentEnvironments
                    // cleared the explicit list, and CurrentEnvironments must fall back to the
                    // fetched full list.
                    UpdateEnvironments(true);
                    return InitializeSolidStateDossier(editingObject as RestDossier, dossierEditorStatus);
                case DossierEditorWorkMode.LocalFile:
                    UpdateEnvironments(true);
                    return Initialize(editingObject as ILocalFileInfo, dossierEditorStatus);
            }
            return null;
        }

        /// <summary>
        /// Non-live modes clear the explicit list so the getter returns every available
        /// environment. Live modes narrow it to the environments that suit the editing object and
        /// its source objects.
        /// </summary>
        private void SetCurrentEnvironments(IReadOnlyList<IWorkstationEnvironment> environments, IEnumerable<RestObject> basedOnObjects = null)
        {

            switch (WorkMode)
            {
                case DossierEditorWorkMode.SolidStateDossier:
                case DossierEditorWorkMode.LocalFile:
                case DossierEditorWorkMode.UnsavedNewDossier:
                    /** In this very case, EditingDataObject is always null
                     * CurrentEnviroments should be the whole environment and can NEVER be null 
                     * otherwise, cannot insert object(local file) in the LocalSources when saving as local
                     **/
                    CurrentEnvironments = null;
                    // Reached for SolidStateDossier, LocalFile and UnsavedNewDossier; the default
                    // branch covers both live modes.
                    break;
                default:
                    SetCurrentEnvironments(EditingDataObject as RestObject, environments, basedOnObjects);
                    break;
            }
        }

        private void SetCurrentEnvironments(RestObject editingObject, IReadOnlyList<IWorkstationEnvironment> environments, IEnumerable<RestObject> basedOnObjects)
        {
            // Materialized into a list so the property holds a fixed snapshot rather than a lazy
            // query.
            var curEnvironments = RestObjectEditorHelpers.GetAvailableEnvironments(editingObject, environments, basedOnObjects);
            CurrentEnvironments = curEnvironments.ToList();
        }

        /// <summary>
        /// A forced call makes the flag stay set. An unforced call, from a
        /// ChangeEnvironmentMessage, refreshes only if the flag is already set, which in practice
        /// means non-live modes, since SwitchWorkMode resets it. The refresh is started without
        /// awaiting.
        /// </summary>
        private void UpdateEnvironments(bool forceToUpdate = false)
        {
            if (forceToUpdate)
            { _shouldUpdateEnvironments = true; }

            if (_shouldUpdateEnvironments)
            {
                UpdateAvailableEnvironment().RunAsyncNoAwait();
            }
        }

        /// <summary>
        /// Only the Refresh status is acted on. The selected object from the message becomes the
        /// editing object before RefreshWorkMode picks a mode from it.
        /// </summary>
        async Task DoWorkModeOperation(WorkModeStatusChangedMsg statusMsg)
        {
            var status = statusMsg.WorkModeStatus;
            switch (status)
            {
                case WorkModeStatus.Refresh:
                    EditingDataObject = statusMsg.SelectedObject;
                    await RefreshWorkMode();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns false once a forced close has been requested or when no editor is attached yet.
        /// </summary>
        public bool AnyChangesNotSaved()
        {
            if (_shouldForceClose)
            { return false; }

            return EditorAPI?.IsDossierChanged() ?? false;
        }

        /// <summary>
        /// Chooses one of three close prompts. Without Save permission but with SaveAs, it offers
        /// Save As, Discard or Cancel. With neither permission, it offers only Discard or Cancel.
        /// Otherwise, including an unsaved dossier with no editing object, it uses the regular Yes,
        /// No or Cancel prompt.
        /// </summary>
        public void PromptUserToSaveBeforeClose()
        {
            if (EditingDataObject != null && !EditingDataObject.CanPerformAction(PermissibleActions.Save))
            {
                if (EditingDataObject.CanPerformAction(PermissibleActions.SaveAs))
                {
                    DoPromptUserToSaveAsBeforeClose();
                    return;
                }

                TellUserChangeDiscarded();
                return;
            }

            DoPromptUserToSaveBeforeClose();
        }

        private void TellUserChangeDiscarded()
        {
            // Uses the save-as callback even though Save As is not among the buttons here. Only
            // its Discard branch can be hit, and it force-closes the window.
            var promptMessage = _localizedConstantsService.ConfirmDiscardChangesBeforeCloseEVRELOR;
            var promptTitle = _localizedConstantsService.PromptUserSaveDossierMessageTitle;
            var promptMsg = new CreateMessageBoxMessage(GetSaveAsPromptCallback(), WindowId,
                        promptMessage, promptTitle, WorkstationMessageBoxButton.DiscardCancel,
                        MessageBoxImage.Exclamation, WorkstationMessageBoxResult.Cancel,
                        WorkstationMessageBoxResult.Discard);

            MessengerInstance.Send(promptMsg);
        }

        private void DoPromptUserToSaveAsBeforeClose()
        {
            var promptMessage = _localizedConstantsService.PromptUserSaveAsBeforeCloseEVRELOR;
            var promptTitle = _localizedConstantsService.PromptUserSaveDossierMessageTitle;
            var promptMsg = new CreateMessageBoxMessage(GetSaveAsPromptCallback(), WindowId,
                        promptMessage, promptTitle, WorkstationMessageBoxButton.SaveAsDiscardCancel,
                        MessageBoxImage.Exclamation, WorkstationMessageBoxResult.Cancel,
                        WorkstationMessageBoxResult.SaveAs);

            MessengerInstance.Send(promptMsg);
        }

        /// <summary>
        /// Save As asks the editor to run its save logic with both flags true. Discard force-closes
        /// the window, and Cancel or any other result leaves the window open.
        /// </summary>
        private Action<WorkstationMessageBoxResult> GetSaveAsPromptCallback()
        {
            return result =>
            {
                switch (result)
                {
                    case WorkstationMessageBoxResult.SaveAs:
                        EditorAPI.DoSaveLogic(true, true);
                        break;
                    case WorkstationMessageBoxResult.Discard:
                        CloseWindow(true);
                        break;
                }
            };
        }

        private void DoPromptUserToSaveBeforeClose()
        {
            // Yes asks the editor to save with the first flag false, in contrast to the true used
            // by the Save As callback. No and CloseWithoutSaving both force-close, and Cancel does
            // nothing.
            Action<WorkstationMessageBoxResult> promptCallback = result =>
            {
                switch (result)
                {
                    case WorkstationMessageBoxResult.Yes:
                        EditorAPI.DoSaveLogic(false, true);
                        break;
                    case WorkstationMessageBoxResult.No:
                    case WorkstationMessageBoxResult.CloseWithoutSaving:
                        CloseWindow(true);
                        break;
                }
            };

            string promptMessage;
            WorkstationMessageBoxButton button;
            WorkstationMessageBoxResult defaultOption;

            // A paused dossier outside LiveDossier mode is not offered saving at all, only closing
            // without saving or cancelling. A paused live dossier still gets the normal Yes, No or
            // Cancel prompt.
            if (DossierEditorStatus == DossierEditorStatus.Pause && WorkMode != DossierEditorWorkMode.LiveDossier)
            {
                promptMessage = _localizedConstantsService.PromptUserChangesInPauseMode;
                button = WorkstationMessageBoxButton.CloseWithoutSavingCancel;
                defaultOption = WorkstationMessageBoxResult.CloseWithoutSaving;
            }
            else
            {
                promptMessage = _localizedConstantsService.PROMPT_USER_SAVECHANGES_BEFORE_CLOSEDOSSIER;
                button = WorkstationMessageBoxButton.YesNoCancel;
                defaultOption = WorkstationMessageBoxResult.Yes;
            }

            var promptMsg = new CreateMessageBoxMessage(promptCallback, WindowId,
                        promptMessage, _localizedConstantsService.INFO_CAPTION, button,
                        MessageBoxImage.Exclamation, WorkstationMessageBoxResult.Cancel,
                        defaultOption);

            MessengerInstance.Send(promptMsg);
        }

        /// <summary>
        /// The flag is recorded before the close message is sent, so unsaved-change checks made
        /// while closing already see it. Passing false lets those checks consult the editor again.
        /// </summary>
        public void CloseWindow(bool shouldForceClose = true)
        {
            _shouldForceClose = shouldForceClose;
            MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Close), WindowId);
        }
        #endregion

        #region Manage Work Models
        /// <summary>
        /// Decides the mode from the inputs. No object and no source objects gives
        /// UnsavedNewDossier, and no object with source objects gives EmptyLiveDossier. A local
        /// file gives LocalFile. A RestDossier whose project environment is connected, with live
        /// mode requested, gives LiveDossier. Anything else, such as a disconnected environment or
        /// isLiveModeByDefault false, falls back to SolidStateDossier.
        /// </summary>
        private void InitiateWorkMode(IWorkstationObject editingObject, bool isLiveModeByDefault, IEnumerable<RestObject> basedOnObjects)
        {
            if (editingObject == null)
            {
                if (basedOnObjects.IsEmpty())
                {
                    WorkMode = DossierEditorWorkMode.UnsavedNewDossier;
                }
                else
                {
                    WorkMode = DossierEditorWorkMode.EmptyLiveDossier;
                }
            }
            else if (editingObject is ILocalFileInfo)
            {
                WorkMode = DossierEditorWorkMode.LocalFile;
            }
            else
            {
                var restDossier = editingObject as RestDossier;
                if (isLiveModeByDefault && restDossier != null && restDossier.Project?.Environment?.Status == ConnectionStatus.Connected)
                {
                    // If environment is not connected, it's no way to open the dossier in the LiveDossierMode (Dossier from delegation user, INFRASTRUCTURE, IWS-13814)
                    //   or create new empty one (Last try failed - BasedOnObject is set)
                    WorkMode = DossierEditorWorkMode.LiveDossier;
                }
                else 
                {
                    WorkMode = DossierEditorWorkMode.SolidStateDossier;
                }
            }
        }

        /// <summary>
        /// Called after a successful save-as and on a Refresh message. A local file editing object
        /// selects LocalFile. Any other object selects LiveDossier and re-executes it on the server
        /// so the editor shows the saved dossier live.
        /// </summary>
        private async Task RefreshWorkMode()
        {
            if (EditingDataObject is ILocalFileInfo)
            {
                SwitchWorkMode(DossierEditorWorkMode.LocalFile);
            }
            else
            {
                SwitchWorkMode(DossierEditorWorkMode.LiveDossier);
                await ReloadLiveDossier().RunModal(WindowId, EditorAPI, MessengerInstance);
            }
            // Recomputes the environments from the cached _availableEnvironments, not from the
            // list originally passed to Initialize.
            SetCurrentEnvironments(_availableEnvironments);
        }

        /// <summary>
        /// The flag is cleared first so that live modes stop refreshing environments on change
        /// messages. The non-live modes turn it back on and drop the live instance, since they no
        /// longer talk to a server execution.
        /// </summary>
        private void SwitchWorkMode(DossierEditorWorkMode newMode)
        {
            _shouldUpdateEnvironments = false;
            WorkMode = newMode;
            switch (WorkMode)
            {
                case DossierEditorWorkMode.SolidStateDossier:
                case DossierEditorWorkMode.LocalFile:
                case DossierEditorWorkMode.UnsavedNewDossier:
                    UpdateEnvironments(true);
                    // Goes through the DossierInstance setter; with a null value the merge branch
                    // is skipped and the field becomes null.
                    DossierInstance = null;
                    break;
            }
        }
        #endregion

        #region Switch between normal Dossier or LiveDossier
        #region Solid-state

        private Func<Task> RenderInitialDataAction
        {
            get { return _renderInitialDataAction; }
            set { _renderInitialDataAction = value; }
        }

        private IDossierEditor Initialize(ILocalFileInfo editingObject, DossierEditorStatus editorStatus)
        {
            // The local file's location is handed to the one-tier window so the editor opens that
            // file itself. No render action is set, because nothing needs to be fetched first.
            return _onetierSingleInstance.CreateDashboardWindow(this, this, false, editorStatus, editingObject.Location);
        }

        /// <summary>
        /// Awaits a fetch task that was started during initialization, so the fetch overlaps editor
        /// start-up. Null data is turned into an exception. The data is pushed to the editor on a
        /// pool thread. Any failure shows an error whose callback closes the window whatever button
        /// is pressed, and the loading flag is then not cleared by this method.
        /// </summary>
        private async Task ReloadDesktopEditor(Task<string> task, bool isJsonData)
        {
            try
            {
                SetIsLoadingDossierData(true);
                var data = await task;
                if (data == null)
                { 
                    throw new ArgumentNullException("data", _localizedConstantsService.INVALID_VALUE_PROVIDED);  
                }
                // EditorAPI is set by SetDesktopEditor. If it is still missing when data arrives,
                // a fixed English error is shown instead of rendering.
                if (EditorAPI != null)
                {
                    await Task.Run(() => EditorAPI.ReloadWindow(data, isJsonData));
                }
                else
                {
                    MessageBoxHelpers.PopupErrorMessage(
                        "Failed to initialize the data. There is multiple thread race condition. Please reopen it, or contact the administrator for help.",
                        WindowId, MessengerInstance, null, _localizedConstantsService);
                }
                
                SetIsLoadingDossierData(false);
            }
            catch (Exception e)
            {
                Action<WorkstationMessageBoxResult> promptCallback = r => CloseWindow();
                var errorMessage = string.Format(_localizedConstantsService.TRY_OPEN_DOSSIER_FAILED, _editingDataObjectName);
                MessageBoxHelpers.PopupErrorMessage(promptCallback, e, errorMessage
                    , WindowId, MessengerInstance);
            }
        }

        /// <summary>
        /// For an existing dossier the binary download starts at once and rendering waits for the
        /// editor. An unsaved new dossier, where restDossier is null, sets no render action and the
        /// editor starts empty.
        /// </summary>
        private IDossierEditor InitializeSolidStateDossier(RestDossier restDossier, DossierEditorStatus editorStatus)
        {
            if (restDossier != null)
            {
                var loadBinaryTask = Task.Run(async () => await _editingDossierService.GetBinary(restDossier));
                RenderInitialDataAction = ()=> ReloadDesktopEditor(loadBinaryTask, false);
            }
           
            return _onetierSingleInstance.CreateDashboardWindow(this, this, true, editorStatus);
        }

        /// <summary>
        /// Raises the change for IsLoadingDesktopEditor rather than a separate property, because
        /// that getter includes this flag.
        /// </summary>
        private void SetIsLoadingDossierData(bool isLoading)
        {
            _isLoadingDossierData = isLoading;
            RaisePropertyChanged("IsLoadingDesktopEditor");
        }
        #endregion

        #region Live
        /// <summary>
        /// Executes the dossier on the server in the background, using the link path when a request
        /// body is given, and returns the live window immediately. A null dossier makes the task
        /// fault with InvalidOperationException, which surfaces as the open-failed popup when
        /// ReloadDesktopEditor awaits it.
        /// </summary>
        private IDossierEditor InitializeLiveDossier(RestDossier liveDossier, DossierEditorStatus editorStatus, string requestBody=null)
        {
            var loadDataTask = Task.Run(async () =>
            {
                JsonDataDTO<DossierInstanceDTO> dossierInstance = null;
                if (liveDossier != null)
                {
                    dossierInstance = await ExecuteLiveDossier(liveDossier, editorStatus, requestBody);
                }
                else
                { 
                    // Current we don't support create live dossier without project information
                    throw new InvalidOperationException("Current we don't support create live dossier without project information");
                }
                
                return dossierInstance?.Data;
            });

            RenderInitialDataAction = ()=> ReloadDesktopEditor(loadDataTask, true);

            return _onetierSingleInstance.CreateLiveDossierWindow(this, this, string.Empty, editorStatus);
        }

        /// <summary>
        /// Same deferred pattern as the live initializer above, but creates a new server dossier
        /// from the source objects. An empty source list faults the task in the same way.
        /// </summary>
        private IDossierEditor InitializeLiveDossier(IEnumerable<RestObject> basedOnObjects)
        {
            var loadDataTask = Task.Run(async () =>
            {
                JsonDataDTO<DossierInstanceDTO> dossierInstance = null;
                if (basedOnObjects.IsEmpty() == false)
                {
                    dossierInstance = await CreateLiveDossier(basedOnObjects);
                }
                else
                { 
                    // Current we don't support create live dossier without project information
                    throw new InvalidOperationException("Current we don't support create live dossier without project information");
                }

                return dossierInstance?.Data;
            });

            RenderInitialDataAction = () => ReloadDesktopEditor(loadDataTask, true);

            return _onetierSingleInstance.CreateLiveDossierWindow(this, this, string.Empty);
        }

        /// <summary>
        /// Source objects are grouped by Project reference, and more than one distinct project is
        /// rejected with ArgumentException. The first object's project then hosts the placeholder
        /// dossier. Callers reach this only in EmptyLiveDossier mode, where the source list is
        /// non-empty.
        /// </summary>
        private void SetEmptyEditingDossier(IEnumerable<RestObject> basedOnObjects)
        {
            if (basedOnObjects.Select(r => r.Project).Distinct().Count() > 1)
            {
                throw new ArgumentException("We can't set empty dossier based on objects from different project");
            }

            var editingObject = basedOnObjects.First().Project;
            EditingDataObject = EVRELORDataObjectHelper.CreateDossier(editingObject);
        }

        /// <summary>
        /// Creates a server instance, stores it as DossierInstance, and copies its ObjectId into
        /// the placeholder dossier's DTO so later saves and manipulations address the created
        /// object. It then fetches the dossier data by project, object id and instance id. It
        /// depends on SetEmptyEditingDossier having set EditingDossier.
        /// </summary>
        private async Task<JsonDataDTO<DossierInstanceDTO>> CreateLiveDossier(IEnumerable<RestObject> basedOnObjects)
        {
            var project = EditingDossier.Project;
            var dossierInstance = await _liveDossierAdaptService.CreateLiveDossier(project, basedOnObjects);
            DossierInstance = dossierInstance;
            EditingDossier.EVRELORObjectDTO.Id = DossierInstance.ObjectId;
            var dossier = await _liveDossierAdaptService.GetDossierData(project, DossierInstance.ObjectId, DossierInstance.Id);
            return dossier;
        }

        /// <summary>
        /// A request body means the dossier is opened from a link and is executed with that body.
        /// Otherwise it is executed with the editor status. The data fetch then passes whether the
        /// status is Pause.
        /// </summary>
        private async Task<JsonDataDTO<DossierInstanceDTO>> ExecuteLiveDossier(RestDossier liveDossier, DossierEditorStatus editorStatus, string requestBody=null)
        {
            if (requestBody == null)
            {
                DossierInstance = await _liveDossierAdaptService.ExecuteDossier(liveDossier, editorStatus);
            }
            else
            {
                DossierInstance = await _liveDossierAdaptService.ExecuteLinkDossier(liveDossier, requestBody);
            }
            var dossier = await _liveDossierAdaptService.GetDossierData(liveDossier, DossierInstance.Id, editorStatus == DossierEditorStatus.Pause);
            return dossier;
        }
        #endregion
        #endregion

        #region Implement IWindowViewModelBase interface

        /// <summary>
        /// Unregisters the menu, drops the one-tier reference and cancels pending work. The token
        /// source is only cancelled here; Dispose releases it.
        /// </summary>
        protected override void OnViewModelUnregistered(string windowId)
        {
            MenuItemViewModel.Unregister<DossierMenuItemViewModel>(null);
            MenuItemViewModel = null;
            _onetierSingleInstance = null;
            _cancellationTokenSource.Cancel();
        }

        /// <summary>
        /// The menu view model is resolved per WindowId and given the current editor. Most
        /// registrations use WindowId as the token so they receive only this window's messages. The
        /// environment-change and online-status registrations carry no token and receive the
        /// tokenless broadcasts.
        /// </summary>
        protected override void OnWindowIdSet()
        {
            base.OnWindowIdSet();
            MenuItemViewModel = _serviceLocator.GetInstance<DossierMenuItemViewModel>(WindowId);
            MenuItemViewModel.WindowId = WindowId;
            MenuItemViewModel.DossierEditor = EditorAPI;
            RaisePropertyChanged("MenuItemViewModel");

            // Register message
            MessengerInstance.Register<CreateGetShareLinkDialogMessage>(this, WindowId, async msg => await DoPublishOperation(msg));
            // Async lambdas here run as fire-and-forget handlers; exceptions inside them are not
            // returned to the sender.
            MessengerInstance.Register<WorkModeStatusChangedMsg>(this, WindowId, async msg => await DoWorkModeOperation(msg));
            MessengerInstance.Register<GenericMessage<DossierImportSourceType>>(this, WindowId, (msg) => BeginInsert(msg.Content));
            MessengerInstance.Register<ChangeEnvironmentMessage>(this, (msg) => UpdateEnvironments());
            MessengerInstance.Register<OnlineStatusChangeMsg>(this, (msg) => _anyEnvironmentConnected = msg.IsOnline);
            MessengerInstance.Register<CreateDossierSaveConfirmMessage>(this, WindowId, BeginDossierAction);
        }

        /// <summary>
        /// When the editor reports no changes, the requested action runs at once; otherwise the
        /// user is asked whether to save first.
        /// </summary>
        private void BeginDossierAction(CreateDossierSaveConfirmMessage msg)
        {
            if (EditorAPI.IsDossierChanged())
            { PromptUserToSaveBeforeAction(msg); }
            else
            { msg.Execute(); }
        }

        private void PromptUserToSaveBeforeAction(CreateDossierSaveConfirmMessage msg)
        {
            // Yes and SaveAndSend save first and run the action only if the save succeeded. Save
            // falls back to the Save As dialog for a dossier with no server or file location. No
            // runs the action without saving, and Cancel does nothing.
            Action<WorkstationMessageBoxResult> promptCallback = async result =>
            {
                switch (result)
                {
                    case WorkstationMessageBoxResult.Yes:
                    case WorkstationMessageBoxResult.SaveAndSend:
                        var isSaveSuccess = await Save();
                        if (isSaveSuccess)
                        { msg.Execute(); }
                        break;
                    case WorkstationMessageBoxResult.No:
                        msg.Execute();
                        break;
                }
            };
            ShowPromptMessage(msg, promptCallback);
        }

        /// <summary>
        /// A download prompt offers Yes, No or Cancel. Every other action type gets Save and Send
        /// or Cancel, so the No branch of the callback is reachable only for downloads.
        /// </summary>
        private void ShowPromptMessage(CreateDossierSaveConfirmMessage msg, Action<WorkstationMessageBoxResult> promptCallback)
        {
            string promptMessage;
            WorkstationMessageBoxButton button;
            WorkstationMessageBoxResult defaultOption;

            switch (msg.ActionType)
            {
                case DossierActionType.DownloadEvrelorFile:
                    promptMessage = _localizedConstantsService.PromptUserSaveChangesBeforeDownloadEVRELOR;
                    button = WorkstationMessageBoxButton.YesNoCancel;
                    defaultOption = WorkstationMessageBoxResult.Yes;
                    break;
                default:
                    promptMessage = _localizedConstantsService.PromptUserSaveChangesBeforeSendToLibrary;
                    button = WorkstationMessageBoxButton.SaveAndSendCancel;
                    defaultOption = WorkstationMessageBoxResult.SaveAndSend;
                    break;
            }

            var promptMsg = new CreateMessageBoxMessage(promptCallback, WindowId,
                        promptMessage, _localizedConstantsService.INFO_CAPTION, button,
                        MessageBoxImage.Exclamation, WorkstationMessageBoxResult.Cancel,
                        defaultOption);

            MessengerInstance.Send(promptMsg);
        }

        /// <summary>
        /// Unpublish works on the editing object as a RestObject. For publishing, an unsaved
        /// dossier is exported as a binary named after the title and published to
        /// CurrentEnvironments, and on success the saved object becomes the editing object. A
        /// server object opens the share-link dialog with a copy action that does nothing. A local
        /// file is published together with the editor. Other object types do nothing.
        /// </summary>
        private async Task DoPublishOperation(CreateGetShareLinkDialogMessage msg)
        {
            if (msg.IsUnpublish)
            {
                await _dossierPublishService.Unpublish(EditingDataObject as RestObject, WindowId);
            }
            else
            {
                Action<RestObject> onPublishSuccessAction = (savedObject) => EditingDataObject = savedObject;
                if (EditingDataObject == null)
                {
                    var binary = EditorAPI.GetDossierBinary(_editingDataObjectName, true);
                    _dossierPublishService.Publish(binary, CurrentEnvironments, WindowId, onPublishSuccessAction, _editingDataObjectName);
                }
                else if (EditingDataObject is RestObject)
                {
                    Action<string> copyUrlExternalAction = (p) => { };
                    var createGetShareLinkDialogMsg = new CreateGetShareLinkDialogMessage(WindowId, EditingDataObject as RestObject, copyUrlExternalAction);
                    MessengerInstance.Send(createGetShareLinkDialogMsg);
                }
                else if (EditingDataObject is LocalFileInfo)
                {
                    await _dossierPublishService.Publish(EditingDataObject as LocalFileInfo, CurrentEnvironments, WindowId, onPublishSuccessAction, EditorAPI);
                }
            }
        }

        public IWorkstationDatasetApi GetDatasetApi()
        {
            // Needs the editing object's project to be a RestProject; local and unsaved dossiers
            // get null and an error log.
            if (!(EditingDataObject?.Project is RestProject restProject))
            {
                _logger.Error("We should only get dataset api in live mode! Please contact with Engine team to fix it!");
                return null;
            }

            return new Services.OneTierAPIs.WorkstationDatasetApi(_apiServiceActions, _infrastructureService, WindowId, restProject);
        }
        #endregion

        #region IWorkstationDossierApi

        public bool IsLoadingDesktopEditor
        {
            // Reports loading while the editor has not reported yet (null), has reported true, or
            // initial data is still being fetched and pushed.
            get { return _isLoadingDesktopEditor == null ||_isLoadingDesktopEditor == true || _isLoadingDossierData; }
            set
            {
                // Avoid multi-rendering while loading editor
                if (value && _isLoadingDesktopEditor.HasValue)
                { return; }

                // Once any value has been stored, later true values are ignored so the deferred
                // render cannot be armed twice. Only the first report, or a false, gets past the
                // check above.
                _isLoadingDesktopEditor = value;
                RaisePropertyChanged("IsLoadingDesktopEditor");

                // The first false starts the deferred render through BeginInvoke without waiting
                // and then clears it. A first true followed by a false renders once, and any
                // further false finds nothing to run.
                if (value == false)
                {
                    RenderInitialDataAction?.BeginInvoke(null, null);
                    RenderInitialDataAction = null;
                }
            }
        }

        /// <summary>
        /// Goes through the IsLoadingDesktopEditor setter, so the first false from the browser
        /// triggers the initial render.
        /// </summary>
        public void UpdateBrowserStatus(bool isLoading = true)
        {
            IsLoadingDesktopEditor = isLoading;
        }

        public void ShowBusy(bool isBusy)
        {
            if (isBusy)
            {
                busyCount++;
                MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.ShowBusy), WindowId);
            }
            else
            {
                // A hide without a matching show is dropped, so the count never goes below zero.
                if (busyCount > 0)
                {
                    busyCount--;
                    MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.HideBusy), WindowId);
                }
            }
        }

        /// <summary>
        /// OnWindowIdSet also hands the editor to the menu, so whichever of the two runs later
        /// leaves the menu with the current editor.
        /// </summary>
        public void SetDesktopEditor(IDossierEditor editorApi)
        {
            EditorAPI = editorApi;
            if (MenuItemViewModel != null) { MenuItemViewModel.DossierEditor = EditorAPI; }
        }

        public void SetIsConfigMode(bool isConfigMode)
        {
        }

        public DossierEditorStatus DossierEditorStatus { get; private set; }
        /// <summary>
        /// The menu's config-mode flag is derived from the status: only DossierEditorStatus.Config
        /// sets it true.
        /// </summary>
        public void SetDossierEditorStatus(DossierEditorStatus newStatus)
        {
            DossierEditorStatus = newStatus;
            if (MenuItemViewModel != null)
            {
                MenuItemViewModel.IsConfigMode = newStatus == DossierEditorStatus.Config;
                MenuItemViewModel.DossierEditorStatus = newStatus;
            }
        }

        /// <summary>
        /// Only the two live modes can insert datasets directly; other modes get an error saying
        /// the dossier must be saved first. The dialog accepts only datasets or reports and
        /// otherwise lets the user browse containers.
        /// </summary>
        public void InsertDatasetsToLiveDossier()
        {
            if (WorkMode != DossierEditorWorkMode.LiveDossier && WorkMode != DossierEditorWorkMode.EmptyLiveDossier)
            {
                var header = _localizedConstantsService.FAILED_INSERT_OBJECT_GENERIC;
                var errorMsg = _localizedConstantsService.FAILED_INSERT_NEEDS_SAVE;
                MessageBoxHelpers.PopupErrorMessage(header, WindowId, this.MessengerInstance, errorMsg, _localizedConstantsService);
                return;
            }

            var createInsertObjectDialogMsg = new BrowsingDialogMessages.CreateInsertObjectDialogMessage(WindowId,
            CurrentEnvironments, EditingDataObject, async selectedobjects => await InsertToDossier(selectedobjects.ToList()))
            {
                CanBeInsertedPredicate = iwsObjects => !iwsObjects.IsEmpty() && iwsObjects.All(obj => obj.IsValidType(SmartFolder.Datasets) || obj.IsValidType(SmartFolder.Reports)),
                CanBeDisplayedPredicate = iwsObject => iwsObject is IWorkstationContainer || iwsObject.IsValidType(SmartFolder.Datasets) || iwsObject.IsValidType(SmartFolder.Reports),
                DefaultSmartFolder = SmartFolder.Datasets, FileDialogType = FileDialogType.InsertDataset, ShouldUpdateEnvironments = _shouldUpdateEnvironments
            };

            MessengerInstance.Send(createInsertObjectDialogMsg);
        }

        public bool IsDeveloperMode()
        {
            return _infrastructureService.IsDeveloperMode;
        }

        public int GetACG()
        {
            // Local and unsaved dossiers have no server access-control value and fall through to
            // the default below.
            if (EditingDataObject is RestObject)
            {
                return (EditingDataObject as RestObject).EVRELORObjectDTO.AccessControl;
            }
            //set default ACG as highest:255
            return 255;
        }

        /// <summary>
        /// With no REST API status the result is the serialized empty object "{}". Otherwise it is
        /// a JSON object with WebVersion and ApiVersion, the latter being ServerVersion's ToString
        /// text.
        /// </summary>
        public string GetServerVersion()
        {
            var serverVersion = new object();

            ApiStatusDTO apiStatus = (EditingDataObject.GetEnvironment() as RestEnvironment)?.ApiStatus;
            if (apiStatus != null)
            {
                serverVersion = new { WebVersion = apiStatus.WebVersion, ApiVersion = apiStatus.ServerVersion.ToString() };
            }
            return JsonConvert.SerializeObject(serverVersion);
        }

        #endregion

        #region IWorkstationObjectViewModel Properties

        public IDossierEditor EditorAPI
        {
            get { return _editorAPI; }
            set
            {
                _editorAPI = value;
                RaisePropertyChanged("EditorAPI");
            }
        }

        private IDossierEditor _editorAPI;

        private List<IWorkstationEnvironment> _availableEnvironments;

        private List<IWorkstationEnvironment> _currentEnvironments;
        public List<IWorkstationEnvironment> CurrentEnvironments
        {
            // Falls back to the fetched available list when no explicit list is set; the non-live
            // modes rely on this fallback.
            get { return _currentEnvironments ?? _availableEnvironments; }
            private set
            {
                _currentEnvironments = value;
            }
        }

        public string ParentWindowId { get; set; }

        IWorkstationObject _editingDataObject;
        /// <summary>
        /// Besides storing the value, the setter keeps the menu's selected object in step and
        /// raises Title, since the title is derived from the editing object's name.
        /// </summary>
        public IWorkstationObject EditingDataObject
        {
            get { return _editingDataObject; }
            private set
            {
                _editingDataObject = value;

                if (MenuItemViewModel != null) { MenuItemViewModel.SelectedObject = value; }
                
                RaisePropertyChanged("Title");
            }
        }

        private RestDossier EditingDossier
        {
            // Null whenever the editing object is not a RestDossier, such as a local file or an
            // unsaved dossier.
            get { return EditingDataObject as RestDossier; }
            set
            {
                EditingDataObject = value;
            }
        }

        public string Title { get { return _editingDataObjectName; } }

        private string _editingDataObjectName
        {
            get
            {
                // An object with no name, or no object at all, shows the localized untitled name;
                // this value is also the name used when exporting an unsaved dossier.
                return EditingDataObject?.Name ?? _localizedConstantsService.UNTITLEDDOSSIER_NAME;
            }
        }

        public IDossierMenuItemViewModel MenuItemViewModel { get; private set; }

        protected List<RestObject> BasedOnObjects { get; private set; }
        #endregion

        #region Commands
        /// <summary>
        /// Saves in place when there is an existing editing object and the mode is not
        /// EmptyLiveDossier; otherwise it opens the Save As flow. The editor records the save
        /// status only after success.
        /// </summary>
        public async Task<bool> Save()
        {
            var isSuccess = false;
            if (CanSave())
            {
                isSuccess = await DoSaveOperation().RunModal(WindowId, MessengerInstance);
            }
            else
            {
                isSuccess = await SaveAs();
            }
            if (isSuccess == true)
            {
                EditorAPI.RecordSaveStatus();
            };
            return isSuccess;
        }

        private bool CanSave()
        {
            // An empty live dossier has a placeholder editing object, yet it is still routed to
            // Save As.
            return EditingDataObject != null && WorkMode != DossierEditorWorkMode.EmptyLiveDossier;
        }

        private async Task<bool> ShowSaveFileDialog(string suggestName, bool canSaveToLocal, List<IWorkstationEnvironment> availableEnvironments)
        {
            // Completed by the dialog's save callback with the save result (false if
            // DoSaveAsOperation throws) or by its cancel callback with false. Awaiting it is what
            // makes this method wait for the dialog.
            var dialogSyncResultTask = new TaskCompletionSource<bool>();
            var promptCallback = new Action<IWorkstationContainer, string, bool, PromptOption>(async (container, fileName, willBeCertified, promptOption) =>
            {
                try
                {
                    // DoSaveAsOperation performs the save, the mode switch and any certification
                    // before the awaited result is released.
                    var isSaveSuccess = await DoSaveAsOperation(container, fileName, willBeCertified, promptOption).RunModal(WindowId, MessengerInstance);
                    dialogSyncResultTask.TrySetResult(isSaveSuccess);
                }
                catch (Exception e)
                {
                    dialogSyncResultTask.TrySetResult(false);
                    var errorMessage = string.Format(_localizedConstantsService.FAILED_SAVE_OBJECT, fileName);
                    MessageBoxHelpers.PopupErrorMessage(e, errorMessage, WindowId, MessengerInstance);
                }
            });
            
            // Send message to Saveas Dialog window
            var createSaveDialogMsg = new BrowsingDialogMessages.CreateSaveDossierDialogMessage(WindowId, (availableEnvironments ?? CurrentEnvironments), promptCallback, suggestName, () => dialogSyncResultTask.TrySetResult(false))
            {
                CanSaveToLocal = (canSaveToLocal && WorkMode != DossierEditorWorkMode.EmptyLiveDossier && !(WorkMode == DossierEditorWorkMode.LiveDossier && DossierEditorStatus == DossierEditorStatus.Pause)), 
                ShouldUpdateEnvironments = _shouldUpdateEnvironments,
                ShouldShowPromptOptions = EditorAPI.HasPrompt(),
                IsLiveDossierModified = IsModifiedBeforeSaveAs()
            };
            // The first source object is preferred as the dialog's original object; the editing
            // object is used only when there are no source objects.
            if (!BasedOnObjects.IsEmpty())
            {
                createSaveDialogMsg.OriginalObject = BasedOnObjects.First();
            }
            else if (EditingDataObject != null)
            {
                createSaveDialogMsg.OriginalObject = EditingDataObject;
            }

            MessengerInstance.Send(createSaveDialogMsg);

            // Temporarily remove dialog for live adaptor, tracked by IWS-13446
            if (IsPopupDialogAsync)
            {
                // Returns without waiting for the dialog; the save itself still completes later
                // through the callback.
                return (EditingDataObject != null);
            }

            return await dialogSyncResultTask.Task;
        }
                
        private bool IsModifiedBeforeSaveAs()
        {
            // Only LiveDossier asks the editor whether the dossier was modified; every other mode
            // reports false.
            switch (WorkMode)
            {
                case DossierEditorWorkMode.LiveDossier:
                    return EditorAPI.GetDossierStatusBeforeSaveAs();
                case DossierEditorWorkMode.EmptyLiveDossier:
                    return false;
                default:
                    return false;
            }
        }

        //SuggestName is edited when select add new folder; meanwhile, a file may be already saved in solid mode.
        public async Task<bool> SaveAs(string suggestName = "")
        {
            // Public overload that allows saving to local and leaves environments to
            // CurrentEnvironments.
            return await SaveAs(suggestName, true, null);
        }

        private async Task<bool> SaveAs(string suggestName, bool canSaveToLocal, List<IWorkstationEnvironment> availableEnvironments)
        {
            // An empty suggestion falls back to the editing object's name, and then to a generated
            // default dossier name when there is no object or name.
            if (string.IsNullOrEmpty(suggestName))
            {
                if (EditingDataObject != null && !EditingDataObject.Name.IsNullOrEmpty())
                {
                    suggestName = EditingDataObject.Name;
                }
                else
                {
                    suggestName = EVRELORDataObjectHelper.GetDefaultNewDossierName();
                }
            }
            return await ShowSaveFileDialog(suggestName, canSaveToLocal, availableEnvironments);
        }

        private async Task<bool> DoSaveAsOperation(IWorkstationContainer parentNode, string fileName, bool willBeCertified, PromptOption promptOption)
        {
            // A missing container or file name shows an error box and fails without touching the
            // editor.
            if (parentNode == null || string.IsNullOrEmpty(fileName))
            {
                var promptMsg = _localizedConstantsService.SAVE_ARGUMENTS_MISSING;
                _logger.Error(string.Format("{0} parentNode:{1} fileName:{2}", promptMsg, parentNode, fileName));
                MessengerInstance.Send(new CreateMessageBoxMessage(WindowId, promptMsg, null, WorkstationMessageBoxButton.OK, MessageBoxImage.Error));
                return false;
            }

            var isSuccess = true;
            // The save target's kind comes from the container type: a LocalProject means a file on
            // disk, and anything else is a server folder.
            var isSaveToLocal = parentNode is LocalProject;

            switch (WorkMode)
            {
                case DossierEditorWorkMode.LiveDossier:
                case DossierEditorWorkMode.EmptyLiveDossier:
                    // A live dossier saved locally is downloaded from the server instance as a
                    // binary. Saved to the server, it is copied into a new dossier through the
                    // live service.
                    if (isSaveToLocal)
                    {
                        isSuccess = await SaveLiveDossierToLocal(parentNode, fileName);
                    }
                    else
                    {
                        isSuccess = await SaveAsAnotherLiveDossier(parentNode as RestFolder, fileName, promptOption);
                    }
                    break;
                case DossierEditorWorkMode.SolidStateDossier:
                case DossierEditorWorkMode.LocalFile:
                case DossierEditorWorkMode.UnsavedNewDossier:
                    // A non-live dossier saved locally is written by the editor itself. Saved to
                    // the server, its binary is exported from the editor and uploaded.
                    if (isSaveToLocal)
                    {
                        // Save non live dossier to local
                        isSuccess = SaveNonLiveDossierToLocal(parentNode, fileName);
                    }
                    else
                    {
                        // This branch runs only when not saving locally, so the name passes
                        // through unchanged and the binary is requested with the second flag true.
                        var shortFileName = GetShortFileName(fileName, isSaveToLocal);
                        var dashboardBinary = EditorAPI.GetDossierBinary(shortFileName, !isSaveToLocal);
                        isSuccess = await SaveDossierBinary(parentNode, fileName, dashboardBinary);
                    }
                    break;
            }

            if (isSuccess)
            {
                // Switch from LiveDossier -> LocalFile work mode. 
                // OR 
                // Switch SolidStateDossier -> LocalFile work mode.
                await RefreshWorkMode();

                // Certification happens after the mode refresh and only when the new editing
                // object is a server object.
                if (willBeCertified && EditingDataObject is RestObject)
                {
                    await _certifyService.CertifyRestObject(EditingDataObject as RestObject, true, WindowId);
                }
            }
            return isSuccess;
        }

        private bool SaveNonLiveDossierToLocal(IWorkstationContainer parentNode, string fileName)
        {
            // Both arguments are checked before the editor writes anything; failures throw
            // ArgumentException with the localized invalid-value text.
            if (!(parentNode is LocalProject))
            { throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED, "parentNode"); }
            if (string.IsNullOrWhiteSpace(fileName))
            { throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED, "fileName"); }

            // The editor writes the file to fileName itself. Only on success is a new
            // LocalFileInfo built through the factory map, added to the recent list and made the
            // editing object.
            var isSuccess = EditorAPI.SaveDossier(fileName, false);
            if (isSuccess == true)
            {
                var localFileInfo = _generateNewObjectDictionary[parentNode.GetType()].Invoke(parentNode, fileName);
                _evrelorFileService.AddToRecent(localFileInfo as LocalFileInfo);

                EditingDataObject = localFileInfo;
            }

            return isSuccess;
        }

        /// <summary>
        /// Downloads the binary of the current server instance and saves it through
        /// SaveDossierBinary, which builds a local file for a LocalProject. On success it reloads
        /// the editor with that binary, not JSON, so it shows solid-state content. Any exception
        /// becomes an error popup and a false result.
        /// </summary>
        private async Task<bool> SaveLiveDossierToLocal(IWorkstationContainer parentNode, string fileName)
        {
            try
            {
                var binary = await _liveDossierAdaptService.GetBinary(EditingDataObject as RestObject, DossierInstance.Id);
                var isSuccess = await SaveDossierBinary(parentNode, fileName, binary);
                if (isSuccess)
                {
                    await Task.Run(() => EditorAPI.ReloadWindow(binary, false));
                }

                return isSuccess;
            }
            catch (Exception e)
            {
                var errorMessage = string.Format(_localizedConstantsService.FAILED_SAVE_OBJECT, fileName);
                MessageBoxHelpers.PopupErrorMessage(e, errorMessage, WindowId, MessengerInstance);
                return false;
            }
        }

        private static string GetShortFileName(string fileName, bool isSaveToLocal)
        {
           // When saving locally, directory and extension are stripped, for example
           // "dir/Sales.abc" becomes "Sales"; other targets keep the full name.
           return isSaveToLocal ? Path.GetFileNameWithoutExtension(fileName) : fileName;
        }

        /// <summary>
        /// Routes an in-place save by mode. Exceptions from either path are shown as a save-failed
        /// popup and give false, as does an unmatched mode.
        /// </summary>
        private async Task<bool> DoSaveOperation()
        {
            try
            {
                switch (WorkMode)
                {
                    case DossierEditorWorkMode.LiveDossier:
                    case DossierEditorWorkMode.EmptyLiveDossier:
                        return await DoSaveLiveDossierOperation();
                    case DossierEditorWorkMode.SolidStateDossier:
                    case DossierEditorWorkMode.LocalFile:
                    case DossierEditorWorkMode.UnsavedNewDossier:
                        return DoSaveLocalOperation();
                }
            }
            catch (Exception e)
            {
                var errorMessage = string.Format(_localizedConstantsService.FAILED_SAVE_OBJECT, EditingDataObject.Name);
                MessageBoxHelpers.PopupErrorMessage(e, errorMessage, WindowId, MessengerInstance);
            }

            return false;
        }

        private bool DoSaveLocalOperation()
        {
            // An in-place save of a non-live dossier requires a local file, because it rewrites
            // that file at its own location.
            if (!(EditingDataObject is LocalFileInfo))
            { throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED, "EditingDataObject"); }

            var fileName = (EditingDataObject as LocalFileInfo).Location;
            var parentNode = EditingDataObject.Project;

            // On success this replaces EditingDataObject with a fresh LocalFileInfo, so the update
            // broadcast below carries the new object.
            var isSuccess = SaveNonLiveDossierToLocal(parentNode, fileName);

            if (isSuccess)
            {
                var dataObjectOperation = new Classes.DataObjectOperation(WorkStationObjectAction.UpdateLocalFile, null, null) { WindowId = WindowId };
                dataObjectOperation.SourceList = new List<IWorkstationObject> { EditingDataObject };
                // Sent on the default messenger with an empty token, not on this window's
                // messenger.
                Messenger.Default.Send(dataObjectOperation, string.Empty);
            }

            return isSuccess;
        }

        /// <summary>
        /// The server saves the running instance into the existing dossier, and the object it
        /// returns becomes the editing object. Failures propagate to DoSaveOperation's handler.
        /// </summary>
        private async Task<bool> DoSaveLiveDossierOperation()
        {
            EditingDataObject = await _liveDossierAdaptService.SaveDossierData(EditingDataObject as RestDossier, DossierInstance.Id);
            return true;
        }

        private async Task ReloadLiveDossier()
        {
            try
            {
                // Writes the field directly, skipping the setter's merge, so the id of this fresh
                // execution replaces the old instance even when the ids differ. The data request
                // below depends on that new id.
                _dossierInstance = await _liveDossierAdaptService.ExecuteDossier(EditingDataObject as RestDossier, DossierEditorStatus);
                var refreshedData = await _liveDossierAdaptService.GetDossierData(EditingDataObject as RestDossier, DossierInstance.Id, DossierEditorStatus == DossierEditorStatus.Pause);
                // The instance returned with the data goes through the setter, so it merges into
                // the freshly executed instance when the ids match.
                DossierInstance = refreshedData.Instance;

                await Task.Run(() => EditorAPI?.ReloadWindow(refreshedData.Data, true));
            }
            catch (Exception e)
            {
                var errorMessage = string.Format(_localizedConstantsService.TRY_OPEN_DOSSIER_FAILED, EditingDataObject?.Name);
                MessageBoxHelpers.PopupErrorMessage(e, errorMessage, WindowId, MessengerInstance);
            }
        }

        private async Task<bool> SaveDossierBinary(IWorkstationContainer parentNode, string fileName, string dashboardBinary)
        {
            // An unsupported container type is logged as fatal and fails without creating
            // anything.
            var parentNodeType = parentNode.GetType();
            if (!(_generateNewObjectDictionary.ContainsKey(parentNodeType)))
            {
                _logger.Fatal(string.Format("Escape the save binary. Unsupported container type({0}).", parentNodeType));
                return false;
            }

            var newObject = _generateNewObjectDictionary[parentNodeType].Invoke(parentNode, fileName);

            try
            {
                // The service returns the saved object, which becomes the editing object;
                // RefreshWorkMode later chooses the mode from it.
                EditingDataObject = await _editingDossierService.SaveDossierBinary(newObject, dashboardBinary);
                return true;
            }
            catch (Exception e)
            {
                var errorMessage = string.Format(_localizedConstantsService.FAILED_SAVE_OBJECT, newObject.Name);
                MessageBoxHelpers.PopupErrorMessage(e, errorMessage, WindowId, MessengerInstance);
                return false;
            }
        }

        /// <summary>
        /// Save As another live dossier: Create new Dossier and open it.
        /// </summary>
        private async Task<bool> SaveAsAnotherLiveDossier(RestFolder parentNode, string fileName, PromptOption promptOption)
        {
            // The server copies the current instance into the new dossier with the chosen prompt
            // option. The returned instance updates DossierInstance through the setter, and the
            // new dossier becomes the editing object. DoSaveAsOperation then re-executes it
            // through RefreshWorkMode.
            var parentNodeType = parentNode.GetType();
            if (!(_generateNewObjectDictionary.ContainsKey(parentNodeType)))
            {
                _logger.Fatal(string.Format("Escape the save binary. Unsupported container type({0}).", parentNodeType));
                return false;
            }

            var newObject = _generateNewObjectDictionary[parentNodeType].Invoke(parentNode, fileName);
            RestDossier newDossier = newObject as RestDossier;

            try
            {
                DossierInstance = await _liveDossierAdaptService.SaveDossierDataAs(EditingDataObject as RestDossier, DossierInstance.Id, newDossier, promptOption);
                EditingDataObject = newDossier;
                return true;
            }
            catch (Exception e)
            {
                var errorMessage = string.Format(_localizedConstantsService.FAILED_SAVE_OBJECT, newObject.Name);
                MessageBoxHelpers.PopupErrorMessage(e, errorMessage, WindowId, MessengerInstance);
                return false;
            }
        }
        #endregion

        #region PluginAPI

        ///<summary>
        /// Legacy method for Dataset Editor fitler
        ///</summary>
        public async Task<WorkstationResponse> OpenSelectDatasetWindow()
        {
            // Returns the id of one dataset or report chosen by the user. Cancelling or choosing
            // an unsupported object throws, and that is logged at debug level and returned as an
            // error response rather than raised.
            try
            {
                var data = await GetSelectedDatasetInfo();
                return WorkstationResponseHelpers.CreateResponse(data);
            }
            catch (Exception e)
            {
                _logger.Debug(m => m("{0}, ex: {1}", _localizedConstantsService.GENERAL_SELECT_DATASET_DIALOG_WARNING, e.Message));
                return WorkstationResponseHelpers.CreateResponse(e);
            };
        }

        #region Open Select dataset window
        /// <summary>
        /// Seeded in Initialize from the environments passed in and updated by
        /// OnlineStatusChangeMsg broadcasts.
        /// </summary>
        private bool _anyEnvironmentConnected { get; set; }
        public bool AnyEnvironmentConnected()
        {
            // A false result also shows an informational popup, so callers need not show their
            // own.
            if (_anyEnvironmentConnected == false)
            {
                MessageBoxHelpers.PopupInfoMessage(_localizedConstantsService.NO_AVAILABLE_ENVIRONMENT, WindowId, MessengerInstance, null, MessageBoxImage.Exclamation);
            }

            return _anyEnvironmentConnected;
        }

        private async Task<string> GetSelectedDatasetInfo()
        {
            // Filter supported items
            Predicate<IWorkstationObject> canBeDisplayedFilter = obj => obj is IWorkstationContainer
                                                                        || obj.IsValidType(SmartFolder.Datasets)
                                                                        || obj.IsValidType(SmartFolder.Reports);
            // Selection is enabled only for exactly one object that is a dataset or a report.
            Predicate<IEnumerable<IWorkstationObject>> selectablePredicate = objs => objs != null
                                                                                && objs.Count() == 1
                                                                                && objs.All(obj => obj.IsValidType(SmartFolder.Datasets) || obj.IsValidType(SmartFolder.Reports));

            // Open callaVia object selector
            var selectedObjects = await ShowSelectFileDialog(canBeDisplayedFilter, selectablePredicate, SmartFolder.Datasets);
            // Handling exception
            if (selectedObjects == null) { throw new Exception(_localizedConstantsService.USER_CANCEL_WARNING); }
            // Rechecks the returned selection, since the dialog's predicate controls only what the
            // user could select.
            if (selectedObjects.Any(obj => !obj.IsValidType(SmartFolder.Datasets) && !obj.IsValidType(SmartFolder.Reports))) { throw new Exception(_localizedConstantsService.UNSUPPORTED_OBJECT_SELECTED_WARNING); }

            return selectedObjects.First().Id;
        }

        /// <summary>
        /// Wraps the browsing dialog in an awaitable. The selection callback completes the task
        /// with the chosen objects, and the cancel callback completes it with null.
        /// </summary>
        private async Task<IEnumerable<IWorkstationObject>> ShowSelectFileDialog(Predicate<IWorkstationObject> canBeDisplayedFilter = null, 
            Predicate<IEnumerable<IWorkstationObject>> selectablePredicate = null,
            SmartFolder defaultSmartFolder = SmartFolder.Folder)
        {
            var callBackTask = new TaskCompletionSource<IEnumerable<IWorkstationObject>>();

            var callbackAction = new Action<IEnumerable<IWorkstationObject>>(selectedObjects =>
                {
                    callBackTask.TrySetResult(selectedObjects);
                });

            var createInsertObjectDialogMsg =
                new BrowsingDialogMessages.CreateInsertObjectDialogMessage(WindowId, CurrentEnvironments, EditingDataObject, callbackAction)
            {
                CancelCallback = () => callBackTask.TrySetResult(null),
                CanBeDisplayedPredicate = canBeDisplayedFilter,
                CanBeInsertedPredicate = selectablePredicate,
                DefaultSmartFolder = defaultSmartFolder,
                FileDialogType = FileDialogType.InsertDataset,
                ShouldUpdateEnvironments = _shouldUpdateEnvironments
            };

            MessengerInstance.Send<BrowsingDialogMessages.CreateInsertObjectDialogMessage>(createInsertObjectDialogMsg);
            return await callBackTask.Task;
        }

        #endregion


        #region onBrowserDrop
        /// <summary>
        /// Built once and cached, so callers get the same delegate each time. Being an async lambda
        /// typed as Action, it catches and logs insert exceptions itself, because nothing awaits
        /// it.
        /// </summary>
        private Action<List<IWorkstationObject>> _onBrowserDropCallback;
        public Action<List<IWorkstationObject>> OnBrowserDropCallback
        {
            get
            {
                if (_onBrowserDropCallback == null)
                {
                    _onBrowserDropCallback = async droppedObjects =>
                    {
                        try
                        {
                            await InsertToDossier(droppedObjects);
                        }
                        catch (Exception ex)
                        {
                            _logger.Error("unhandled exception when inserting objects", ex);
                        }
                    };
                }
                return _onBrowserDropCallback;
            }
        }
        #endregion

        /// <summary>
        /// Data-import requests are recognized by task id and everything else is treated as a
        /// dossier manipulation. Any exception, including one from parsing the body, is logged and
        /// returned as an error response.
        /// </summary>
        public async Task<WorkstationResponse> SendAsync(string requestBody, string taskId)
        {
            try
            {
                if (string.Equals(taskId, DATA_IMPORT_TASK))
                {
                    return await SendDataImportTask(requestBody);
                }
                
                return await SendDossierManipulation(requestBody, taskId);
            }
            catch (Exception ex)
            {
                _logger.Error(m => m("{0}, ex: {1}", _localizedConstantsService.DO_MANIPULATION_FAILED, ex.Message));
                return WorkstationResponseHelpers.CreateResponse(ex);
            }
        }

        private async Task<WorkstationResponse> SendDataImportTask(string requestBody)
        {
            // Live data import is on: 
            var requestBodyDTO = new JsonDataDTO<Dictionary<string, string>> { Data = requestBody };
            // The request body is read as a string dictionary; its "taskId" entry, not the outer
            // task id, selects the import task type.
            var requestDataImportDTO = requestBodyDTO.Instance;

            // Requires a REST project; for any other project the cast yields null, and the
            // resulting exception is turned into an error response by SendAsync.
            var restProject = EditingDataObject.Project as RestProject;
            var projectDto = restProject.ProjectDTO;
            var environmentDto = restProject.EnvironmentDTO;

            var dataImportTaskType = _liveDataImportAdaptService.GetManipulationType(requestDataImportDTO["taskId"]);

            // postBody will be rewritten after editor is live: go to target location (region, create new folder or new dossier)
            var manipRes = await _liveDataImportAdaptService.SendTask(dataImportTaskType, environmentDto,
                projectDto, requestBodyDTO);

            return WorkstationResponseHelpers.CreateResponse(manipRes);
        }

        private async Task<WorkstationResponse> SendDossierManipulation(string requestBody, string taskId)
        {
            // Live data import is off
            var requestBodyDTO = new JsonDataDTO<ManipulationRequestBodyDTO> {Data = requestBody};
            // The body is parsed into a manipulation request, and the service picks the
            // manipulation type from the task id together with that body.
            var requestBodyObj = requestBodyDTO.Instance;

            var manipType = _liveDossierAdaptService.GetManipulationType(taskId, requestBodyObj);

            var result = await _liveDossierAdaptService
                .ApplyManipulation(EditingDataObject as RestDossier, DossierInstance, requestBodyDTO, manipType)
                .ConfigureAwait(false);

            // Need to sync dossier instance in .Net site
            if (result?.TargetDossier != null)
            { DossierInstance = result.TargetDossier; }

            // ConfigureAwait(false) above means this continuation and the instance update may run
            // off the UI thread. A result with a target dossier first replaces or merges
            // DossierInstance through its setter.
            return WorkstationResponseHelpers.CreateResponse(result.ResultData?.Data);
        }

        public async Task<WorkstationResponse> GetPdfBinary(string nodeKey, string options)
        {
            try
            {
                // With no live instance the id passed is null. Errors are logged and returned as
                // an error response, like the CSV export below.
                var data = await _liveDossierAdaptService.GetPdfBinary(EditingDataObject as RestDossier, DossierInstance?.Id, nodeKey,options)
                    .ConfigureAwait(false);

                return WorkstationResponseHelpers.CreateResponse(data);
            }
            catch(Exception ex)
            {
                _logger.Error(m => m("Try to get PDF binary failed, ex: {0}", ex.Message));
                return WorkstationResponseHelpers.CreateResponse(ex);
            }            
        }

        public async Task<WorkstationResponse> GetCSVBinary(string nodeKey, string options)
        {
            try
            {
                var data = await _liveDossierAdaptService.GetCSVBinary(EditingDataObject as RestDossier, DossierInstance?.Id, nodeKey, options)
                    .ConfigureAwait(false);

                return WorkstationResponseHelpers.CreateResponse(data);
            }
            catch(Exception ex)
            {
                _logger.Error(m => m("Try to get CSV binary failed, ex: {0}", ex.Message));
                return WorkstationResponseHelpers.CreateResponse(ex);
            };
        }

        #region Custom vis setting
        public string GetDossierServerURL()
        {
            // Returns an empty string when the editing object, its project or a REST environment
            // is missing.
            return (EditingDataObject?.Project?.Environment as RestEnvironment)?.EnvironmentDTO.DossierServerURL ?? string.Empty;
        }

        public async Task<WorkstationResponse> GetDossierCustomVisList()
        {
            try
            {
                // Requires a REST project; otherwise the thrown ArgumentNullException is logged
                // and returned as an error response. The color-palette method below follows the
                // same pattern.
                var restProject = EditingDataObject?.Project as RestProject;

                if (restProject == null)
                { throw new ArgumentNullException("restProject"); }

                var result = await _apiServiceActions.GetPluginVisList(restProject.EnvironmentDTO, restProject.ProjectDTO);
                return WorkstationResponseHelpers.CreateResponse(result);
            }
            catch (Exception ex)
            {
                _logger.Error(m => m("Try to Get Dossier custom vis list failed, ex: {0}", ex.Message));
                return WorkstationResponseHelpers.CreateResponse(ex);
            }
        }

        public async Task<WorkstationResponse> GetColorPaletteList()
        {
            try
            {
                var restProject = EditingDataObject?.Project as RestProject;

                if (restProject == null)
                { throw new ArgumentNullException("restProject"); }

                var result = await _apiServiceActions.GetColorPaletteList(restProject.EnvironmentDTO, restProject.ProjectDTO);
                return WorkstationResponseHelpers.CreateResponse(result);
            }
            catch (Exception ex)
            {
                _logger.Error(m => m("Try to get color palette list failed, ex: {0}", ex.Message));
                return WorkstationResponseHelpers.CreateResponse(ex);
            }
        }
        #endregion

        public async Task<WorkstationResponse> GetProjectAccessToken(string projectId)
        {
            try
            {
                // The project id must belong to a REST environment in CurrentEnvironments, or
                // FindConnectedProject throws and this returns an error response.
                var projectRes = FindConnectedProject(projectId);
                var token = await _apiServiceActions.GetOnetierAccessToken(projectRes.EnvironmentDTO, projectRes.ProjectDTO);
                return WorkstationResponseHelpers.CreateResponse(token.Data);
            }
            catch (Exception ex)
            {
                _logger.Error(m => m("Try to get onetier access token failed, ex: {0}", ex.Message));
                return WorkstationResponseHelpers.CreateResponse(ex);
            }
        }

        private RestProject FindConnectedProject(string projectId)
        {
            // Searches the children of every REST environment in CurrentEnvironments and takes the
            // first child with the given id. A non-RestProject match or no match throws
            // ProjectNotFound.
            var project = (from e in CurrentEnvironments
                            where e is RestEnvironment
                            from p in (e as RestEnvironment).Children
                            where p.Id == projectId
                            select p).FirstOrDefault() as RestProject;
            if (project == null)
            {
                throw new InvalidDossierOperationException(DossierErrorCode.ProjectNotFound);
            }
            return project;
        }

        public async Task<WorkstationResponse> GetOnetierProjectInfo(string projectId)
        {
            try
            {
                var projectRes = FindConnectedProject(projectId);
                var data = await _apiServiceActions.GetOnetierProjectInfo(projectRes.EnvironmentDTO, projectRes.ProjectDTO);
                return WorkstationResponseHelpers.CreateResponse(data.Data);
            }
            catch (Exception ex)
            {
                _logger.Error(m => m("Try to get onetier project info failed, ex: {0}", ex.Message));
                return WorkstationResponseHelpers.CreateResponse(ex);
            }
        }

        public async Task<WorkstationResponse> GetSecurityFilter(string projectId, string options)
        {
            try
            {
                var projectRes = FindConnectedProject(projectId);
                var data = await _apiServiceActions.GetSecurityFilter(projectRes.EnvironmentDTO, projectRes.ProjectDTO, options);
                return WorkstationResponseHelpers.CreateResponse(data.Data);
            }
            catch (Exception ex)
            {
                _logger.Error(m => m("Try to Get security filter failed, ex: {0}", ex.Message));
                return WorkstationResponseHelpers.CreateResponse(ex);
            }
        }

        public async Task<WorkstationResponse> GetDFCSchema(string projectId)
        {
            try
            {
                var projectRes = FindConnectedProject(projectId);
                var data = await _apiServiceActions.GetDFCSchema(projectRes.EnvironmentDTO, projectRes.ProjectDTO);
                return WorkstationResponseHelpers.CreateResponse(data.Data);
            }
            catch (Exception ex)
            {
                _logger.Error(m => m("Try to get DFC schema failed, ex: {0}", ex.Message));
                return WorkstationResponseHelpers.CreateResponse(ex);
            }
        }

        // To keep backward-compatible
        public async Task<WorkstationResponse> ExecuteDataSet(string projectId, string base64EncodedData)
        {
            // Forwards to ExecuteDataset with the same arguments.
            return await ExecuteDataset(projectId, base64EncodedData);
        }

        public async Task<WorkstationResponse> ExecuteDataset(string projectId, string base64EncodedData)
        {
            try
            {
                // An empty payload is rejected before the project lookup, so no server call is
                // made.
                if (string.IsNullOrEmpty(base64EncodedData))
                { throw new ArgumentNullException("base64EncodedData"); }

                var projectRes = FindConnectedProject(projectId);
                var data = await _apiServiceActions.ExecuteOnetierDataset(projectRes.EnvironmentDTO, projectRes.ProjectDTO, base64EncodedData);
                return WorkstationResponseHelpers.CreateResponse(data.Data);
            }
            catch (Exception ex)
            {
                _logger.Error(m => m("Try to execute data set failed, ex: {0}", ex.Message));
                return WorkstationResponseHelpers.CreateResponse(ex);
            }
        }

        public async Task<WorkstationResponse> OpenDossier(string dossierId, bool isDossierLink, string requestBody)
        {
            try
            {
                // Requires a current server dossier, since its project hosts the dossier being
                // opened; a local or unsaved editor gets an error response.
                EditingDossier.EnsureObjectNotNull(nameof(EditingDossier));

                var project = EditingDossier.Project;
                var result = await _apiServiceActions.GetExtraInformation<EVRELORObjectDTO>(project.EnvironmentDTO, project.ProjectDTO, dossierId, 0x37);

                var evrelorObject = result.Instance;

                // Builds a dossier from the fetched object data in the current project and asks
                // the helper to open it with the request body. The response is success with an
                // empty body, independent of the new window's own load.
                DataEditorHelpers.OpenDossier(new RestDossier(project, evrelorObject), WindowId, MessengerInstance, null, requestBody);

                return new WorkstationResponse(string.Empty) { IsSuccess = true };
            }
            catch (Exception ex)
            {
                _logger.Error(m => m("Try to open dossier link failed, ex: {0}", ex.Message));
                return WorkstationResponseHelpers.CreateResponse(ex);
            }
        }
        #endregion

        #region IDisposable Support
        private bool _disposedValue = false;

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Repeated calls do nothing after the first. The token source is disposed only when called
        /// with disposing true, and the flag set here is checked by DoInsertToLiveDossier's error
        /// handler.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _cancellationTokenSource.Dispose();
                }

                _disposedValue = true;
            }
        }
        #endregion
    }
}
