/*
 * Drives the dossier editor window's menu. Its commands are created lazily, and most of them turn
 * a menu click into a messenger message addressed to this window, while predicates enable or
 * disable them from the editor status, the work mode and the selected object. The menu tree comes
 * from a DossierMenuService built in the constructor; it is loaded when an editor is attached and
 * rebuilt each time the top submenu opens. IsConfigMode is derived from DossierEditorStatus, and
 * switching it also tells the window to block or allow closing. Save-type actions such as
 * downloading or sending to libraries go through a save-confirmation message that carries the real
 * work as a callback.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Local;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Menu;
using Workstation.ViewModel.Services.Messages;
using Workstation.ViewModel.Utils;
using Workstation.ViewModel.Interfaces;
using Workstation.View.Services;
using WorkstationIntegration = Workstation_Integration;
using Workstation.ViewModel.Managers;

namespace Workstation.ViewModel.Widgets.Menus
{
    /// <summary>
    /// WindowId comes from the base type. Most messages here use it as the messenger token, so only
    /// listeners registered for this window react. Messages sent without a token carry it as
    /// ParentWindowId instead.
    /// </summary>
    public class DossierMenuItemViewModel : WorkstationViewModelBase, IDossierMenuItemViewModel
    {

        private readonly IBrowsingRestObjectService _browsingRestObjectService;
        private readonly IPublishDossierService _publishDossierService;
        private readonly IEnvironmentService _envService;
        private readonly IApplicationData _appData;
        private readonly IOpenExternalWebBrowserService _openExternalWebBrowserService;
        private readonly IGlobalizationService _globalizationService;
        private readonly ILocalizedConstantsService _localizedConstantsService;

        #region Constructors

        /// <summary>
        /// Built last in the constructor because it receives this view model and MessengerInstance,
        /// which must already be set when it is created.
        /// </summary>
        private readonly DossierMenuService _menuService;
        public DossierMenuItemViewModel(
            IApplicationData appData,
            IBrowsingRestObjectService browsingRestObjectService,
            IPublishDossierService publishDossierService,
            IEnvironmentService envService,
            IMessenger messenger,
            IOpenExternalWebBrowserService openExternalWebBrowserService,
            IGlobalizationService globalizationService,
            ILocalizedConstantsService localizedConstantsService,
            IWindowService windowService,
            IPluginManager pluginManager
            )
        {
            _publishDossierService = publishDossierService;
            _envService = envService;

            // Assigned before the menu service is created, because that service is handed
            // MessengerInstance at construction.
            MessengerInstance = messenger;
            _browsingRestObjectService = browsingRestObjectService;
            _appData = appData;
            _openExternalWebBrowserService = openExternalWebBrowserService;
            _globalizationService = globalizationService;
            _localizedConstantsService = localizedConstantsService;
            _menuService = new DossierMenuService(this, localizedConstantsService, windowService, MessengerInstance, pluginManager);
        }


        #endregion

        #region Properties
        private RelayCommand<MenuDataItem> _openTopSubmenuCommand;
        /// <summary>
        /// Hides the add-data tooltip and then rebuilds the menus from the current RootMenus. Any
        /// exception is shown as an error popup titled with the UNKNOWN text, so it does not escape
        /// the command.
        /// </summary>
        public RelayCommand<MenuDataItem> OpenTopSubmenuCommand => _openTopSubmenuCommand ?? (
            _openTopSubmenuCommand = new RelayCommand<MenuDataItem>(p =>
            {
                try
                {
                    // The null-conditional call lets this command run even before an editor has
                    // been attached.
                    DossierEditor?.HideAddDataTooltip();
                    RootMenus = _menuService.RefreshMenus(this, RootMenus);
                }
                catch (Exception ex)
                {
                    var title = _localizedConstantsService.UNKNOWN;
                    MessageBoxHelpers.PopupErrorMessage(ex, title, WindowId, MessengerInstance);
                }
            }));

        private WorkstationIntegration.IDossierEditor _dossierEditor;
        public WorkstationIntegration.IDossierEditor DossierEditor
        {
            get => _dossierEditor;
            // Attaching a non-null editor loads the top-level menus. Setting null keeps whatever
            // RootMenus already holds.
            set
            {
                _dossierEditor = value;
                if (value != null)
                {
                    RootMenus = _menuService?.GetTopMenus();
                }
            }
        }

        private List<MenuDataItem> _rootMenus;
        public List<MenuDataItem> RootMenus
        {
            get => _rootMenus;
            set
            {
                // Change notification is raised on every assignment, even when RefreshMenus hands
                // back the same list instance, so the view always re-reads the menus.
                _rootMenus = value;
                RaisePropertyChanged(nameof(RootMenus));
            }
        }

        /// <summary>
        /// Reads true only while the status is Configuring. Setting true forces Configuring and
        /// sends DisableClose. Setting false acts only if the status is currently Configuring: it
        /// resets the status to None and sends EnableClose. For example, while the status is
        /// Saving, setting false changes nothing and sends no message.
        /// </summary>
        public bool IsConfigMode
        {
            get => DossierEditorStatus == WorkstationIntegration.DossierEditorStatus.Configuring;
            set
            {
                if (value)
                {
                    DossierEditorStatus = WorkstationIntegration.DossierEditorStatus.Configuring;
                    MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.DisableClose), WindowId);
                }
                else if (IsConfigMode)
                {
                    DossierEditorStatus = WorkstationIntegration.DossierEditorStatus.None;
                    MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.EnableClose), WindowId);
                }
            }
        }

        /// <summary>
        /// Read by the download, publish and send-to-libraries predicates to decide whether a
        /// dossier is live or a local file.
        /// </summary>
        public DossierEditorWorkMode WorkMode { get; set; }

        /// <summary>
        /// Plain auto-property with no change notification. Setting it directly to Configuring
        /// skips the DisableClose message that the IsConfigMode setter sends.
        /// </summary>
        public WorkstationIntegration.DossierEditorStatus DossierEditorStatus { get; set; }

        public bool IsAppWorkstation => _appData.ApplicationType == ClientApplicationType.DSSApplicationWorkstation;

        public IWorkstationObject SelectedObject { get; set; }

        private RelayCommand _newApplicationCommand;
        public RelayCommand NewApplicationCommand => _newApplicationCommand ?? (
           _newApplicationCommand = new RelayCommand(async () =>
           {
               // Fetches environments with ConnectionStatus.Disconnected and broadcasts the window
               // request without a token, so it is not limited to this window's listeners.
               var envs = await _envService.GetEnvironments(ConnectionStatus.Disconnected);
               MessengerInstance.Send(new CreateMainWindowMessage(envs));
           }));

        private RelayCommand _newDossierCommand;
        public RelayCommand NewDossierCommand => _newDossierCommand ?? (
            _newDossierCommand = new RelayCommand(() =>
               {
                   // Sent with ParentWindowId set so the new editor window can be tied to this
                   // one.
                   MessengerInstance.Send(new CreateDataObjectEditorWindowMessage(newObject => { })
                   { ParentWindowId = WindowId });
               }
            ));

        private RelayCommand _closeWindowCommand;
        /// <summary>
        /// Disabled in config mode, which together with the DisableClose message keeps the window
        /// open while it is being configured.
        /// </summary>
        public RelayCommand CloseWindowCommand => _closeWindowCommand ?? (
            _closeWindowCommand = new RelayCommand(() =>
           {
               MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Close), WindowId);
           }, () => !IsConfigMode));

        private RelayCommand _downloadToFileCommand;

        public RelayCommand DownloadToFileCommand => _downloadToFileCommand ?? (
            _downloadToFileCommand = new RelayCommand(() =>
                {
                    // Nothing is saved here. DownloadEVRELORFile runs only if whoever handles the
                    // confirmation message invokes saveAction.
                    var saveAction = new Action(DownloadEVRELORFile);
                    var confirmMessage = new CreateDossierSaveConfirmMessage(WindowId, DossierActionType.DownloadEvrelorFile, saveAction);
                    MessengerInstance.Send(confirmMessage, WindowId);
                }, CanDownloadEVRELORFile
            ));

        private void DownloadEVRELORFile()
        {
            // SelectedObject is copied into a local, so the dialog callback saves the dossier that
            // was selected when this method ran, even if the selection changes before a file is
            // chosen.
            var dossier = SelectedObject;
            var promptFileSaveMessage = new CreateSystemSaveFileDialogMessage(
                async selectedEVRELORFile =>
                {
                    // The chosen file's LocalPath and this window's id are passed to the save, and
                    // the call is awaited through RunModal with the same window id.
                    await _browsingRestObjectService.SaveLocalFile(dossier, selectedEVRELORFile.LocalPath, WindowId).RunModal(WindowId);
                }
                );

            // The dialog asks before overwriting, proposes the dossier's name as the file name and
            // limits the choice to the .evrelor extension.
            promptFileSaveMessage.OverwritePrompt = true;
            promptFileSaveMessage.FileName = dossier.Name;
            promptFileSaveMessage.Filter = "CallaVia File|*.evrelor";
            promptFileSaveMessage.ParentWindowId = WindowId;
            promptFileSaveMessage.DefaultExt = "*.evrelor";

            MessengerInstance.Send(promptFileSaveMessage);
        }
        /// <summary>
        /// Checks run in order. Configuring or Publishing status disables the command first. Next,
        /// a dataset with a recursive attribute disables it; a missing editor counts as having
        /// none. Finally, only a live dossier outside config mode passes. Example: status None with
        /// WorkMode LocalFile gives false.
        /// </summary>
        private bool CanDownloadEVRELORFile()
        {
            var st = DossierEditorStatus;
            if (st == WorkstationIntegration.DossierEditorStatus.Configuring ||
                st == WorkstationIntegration.DossierEditorStatus.Publishing)
                return false;

            if (DossierEditor?.IsDatasetHasRecursiveAttribute() ?? false)
                return false;

            return WorkMode == DossierEditorWorkMode.LiveDossier && !IsConfigMode;
        }


        private RelayCommand _createInsertWindowCommand;

        /// <summary>
        /// This command and the three Add commands below all send a GenericMessage of
        /// DossierImportSourceType with this window's token. Only the enum value differs, so one
        /// listener can tell the import sources apart. All four share CanInsert.
        /// </summary>
        public RelayCommand CreateInsertWindowCommand => _createInsertWindowCommand ?? (
            _createInsertWindowCommand = new RelayCommand(() => MessengerInstance.Send(new GenericMessage<DossierImportSourceType>(DossierImportSourceType.WorkstationObject), WindowId), CanInsert));
        /// <summary>
        /// Unlike CanDownloadEVRELORFile, this dereferences DossierEditor without a null check. It
        /// assumes the editor is attached before any insert command is queried.
        /// </summary>
        private bool CanInsert()
        {
            // A dataset with a recursive attribute disables all four insert commands, whatever the
            // editor status is.
            if (DossierEditor.IsDatasetHasRecursiveAttribute())
                return false;

            // Editing permission is decided from the status by the extension method. Config mode
            // is then excluded on top of it.
            return DossierEditorStatusExtensions.CanEditDossier(DossierEditorStatus) && !IsConfigMode;
        }


        private RelayCommand _addNewDatasetCommand;

        public RelayCommand AddNewDatasetCommand => _addNewDatasetCommand ?? (
            _addNewDatasetCommand = new RelayCommand(() =>
            {
                MessengerInstance.Send(new GenericMessage<DossierImportSourceType>(DossierImportSourceType.NewDataset), WindowId);
            }, CanInsert));


        private RelayCommand _addExistingDatasetCommand;

        public RelayCommand AddExistingDatasetCommand => _addExistingDatasetCommand ?? (
            _addExistingDatasetCommand = new RelayCommand(() =>
            {
                MessengerInstance.Send(new GenericMessage<DossierImportSourceType>(DossierImportSourceType.ExistingDataset),
                    WindowId);
            }, CanInsert));


        private RelayCommand _addExistingDataSourceCommand;

        public RelayCommand AddExistingDataSourceCommand => _addExistingDataSourceCommand ?? (
            _addExistingDataSourceCommand = new RelayCommand(() =>
            {
                MessengerInstance.Send(new GenericMessage<DossierImportSourceType>(DossierImportSourceType.ExistingDataSource),
                    WindowId);

            }, CanInsert));

        private bool _isOriginalDarkTheme;
        /// <summary>
        /// Write-once: only the first assignment is stored and it also sets IsOriginalThemeSet.
        /// Example: setting true and then false leaves the value true.
        /// </summary>
        public bool IsOriginalDarkTheme
        {
            get { return _isOriginalDarkTheme; }
            set
            {
                if (!IsOriginalThemeSet)
                {
                    _isOriginalDarkTheme = value;
                    IsOriginalThemeSet = true;
                }
            }
        }

        public bool IsOriginalThemeSet { get; private set; }

        private RelayCommand _getShareLinkCommand;

        public RelayCommand GetShareLinkCommand => _getShareLinkCommand ?? (
            _getShareLinkCommand = new RelayCommand(() =>
            {
                // The as-cast yields null when the selection is not a RestObject, and the dialog
                // message is then built with null.
                var selectedObject = SelectedObject as RestObject;
                Action<string> action = p =>
                {
                };
                var message = new CreateGetShareLinkDialogMessage(WindowId, selectedObject, action);
                MessengerInstance.Send(message);
            }, CanPublish));


        /// <summary>
        /// A null SelectedObject makes the first comparison false, so the command is disabled when
        /// nothing is selected.
        /// </summary>
        private bool CanPublish()
        {
            return SelectedObject?.WorkstationObjectType == ClientObjectType.Dossier
                && WorkMode == DossierEditorWorkMode.LiveDossier
                && !IsConfigMode;
        }

        private RelayCommand _sendToLibrariesCommand;
        public RelayCommand SendToLibrariesCommand => _sendToLibrariesCommand ?? (
            _sendToLibrariesCommand = new RelayCommand(() =>
            {
                // As with download, SendToLibrary runs only if the confirmation handler invokes
                // this action.
                var saveAction = new Action(async () => await SendToLibrary());
                var confirmMessage = new CreateDossierSaveConfirmMessage(WindowId, DossierActionType.SendToLibraries, saveAction);
                MessengerInstance.Send(confirmMessage, WindowId);
            }, CanSendToLibrary));
        /// <summary>
        /// Takes one of two paths by runtime type. A RestObject opens the send-to-libraries dialog
        /// for this window. A LocalFileInfo is published to the values of the environment
        /// dictionary fetched with ConnectionStatus.Disconnected. Any other selection does nothing.
        /// </summary>
        private async Task SendToLibrary()
        {
            if (SelectedObject is RestObject)
            {
                MessengerInstance.Send(new CreateSendToLibrariesDialogMessage(SelectedObject)
                {
                    ParentWindowId = WindowId
                });
            }
            else if (SelectedObject is LocalFileInfo)
            {
                var localDossier = SelectedObject as LocalFileInfo;
                var envs = await _envService.GetEnvironments(ConnectionStatus.Disconnected);

                // After publishing, the saved server object is sent back to this window with
                // WorkModeStatus.Refresh so the editor can switch to it.
                Action<RestObject> onSavedAction = savedObject =>
                {
                    MessengerInstance.Send(new WorkModeStatusChangedMsg(savedObject, WorkModeStatus.Refresh), WindowId);
                };

                await _publishDossierService.Publish(localDossier, envs.Values, WindowId, onSavedAction, DossierEditor);
            }

        }

        /// <summary>
        /// Configuring always disables the command. During Saving, only the live-dossier mode
        /// matters and the selection is ignored. Otherwise the selected object's type must match
        /// the mode. Example: a LocalFile selection in LocalFile mode is enabled with status None
        /// but disabled while Saving.
        /// </summary>
        private bool CanSendToLibrary()
        {

            var st = DossierEditorStatus;
            if (st == WorkstationIntegration.DossierEditorStatus.Configuring)
                return false;

            if (st == WorkstationIntegration.DossierEditorStatus.Saving)
                return WorkMode == DossierEditorWorkMode.LiveDossier;

            return (SelectedObject?.WorkstationObjectType == ClientObjectType.Dossier
                && WorkMode == DossierEditorWorkMode.LiveDossier)
                || (SelectedObject?.WorkstationObjectType == ClientObjectType.LocalFile
                && WorkMode == DossierEditorWorkMode.LocalFile);
        }


        private RelayCommand _downloadRCommand;
        public RelayCommand DownloadRCommand => _downloadRCommand ?? (
                _downloadRCommand = new RelayCommand(() =>
                {
                    _openExternalWebBrowserService.OpenWebBrowser(ExternalUrls.DOWNLOAD_R_URL);
                }));

        private RelayCommand<MenuDataItem> _bringFrontCommand;
        /// <summary>
        /// Uses the menu item's SubKey as the token rather than WindowId, so the Focus action
        /// reaches the listeners registered under that key.
        /// </summary>
        public RelayCommand<MenuDataItem> BringFrontCommand => _bringFrontCommand ?? (
            _bringFrontCommand = new RelayCommand<MenuDataItem>(p =>
                MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Focus), p.SubKey)
            ));

        private RelayCommand _bringAllFrontCommand;
        public RelayCommand BringAllFrontCommand => _bringAllFrontCommand ?? (
           _bringAllFrontCommand = new RelayCommand(() =>
               MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Focus), string.Empty)
           ));

        private RelayCommand _aboutCommand;
        public RelayCommand AboutCommand => _aboutCommand ?? (
                _aboutCommand = new RelayCommand(() => MessengerInstance.Send(
                    new CreateAboutWindowMessage() { ParentWindowId = WindowId }
                )));

        private RelayCommand _onlineHelpCommand;
        /// <summary>
        /// All three help commands hand the browser and globalization services to HelpMenuHelper,
        /// which chooses what to open.
        /// </summary>
        public RelayCommand OnlineHelpCommand => _onlineHelpCommand ?? (
                _onlineHelpCommand = new RelayCommand(() => HelpMenuHelper.DisplayOnlineHelp(_openExternalWebBrowserService, _globalizationService)));

        private RelayCommand _onlinePrivacyCommand;
        public RelayCommand OnlinePrivacyCommand => _onlinePrivacyCommand ?? (
                _onlinePrivacyCommand = new RelayCommand(() => HelpMenuHelper.DisplayOnlinePrivacyPolicy(_openExternalWebBrowserService, _globalizationService)));

        private RelayCommand _onlineDossierHelpCommand;
        public RelayCommand OnlineDossierHelpCommand => _onlineDossierHelpCommand ?? (
                _onlineDossierHelpCommand = new RelayCommand(() => HelpMenuHelper.DisplayOnlineDossierHelp(_openExternalWebBrowserService, _globalizationService)));

        #endregion
    }
}
