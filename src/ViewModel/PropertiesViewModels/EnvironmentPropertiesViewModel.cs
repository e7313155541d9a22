/*
 * Backs an environment properties dialog that starts from either a REST or a cloud environment and
 * fills its DTO, mobile configuration links, HyperOffice export state and plugin tabs. The REST
 * overload also sets up a PA environment selector, but only when that environment is connected.
 * Selector changes go through HandleSelectedPAEnvironmentChanged, which may test connections or
 * open a connection window, and ApplyChangesExecute sends the chosen PA configuration to the
 * server. _localPAProjectDictionary is the shared cache between these steps: it maps an
 * environment UniqueId to its local PA project and is read by the selectability predicate and by
 * apply. The remaining commands send diagnostics, write connection or manifest files through
 * save-dialog callbacks, and open a plugin browser for the HyperOffice manifest.
 */
using FluentValidation;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Cloud;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Model.Services;
using Workstation.Model.Services.Converters;
using Workstation.Model.Services.Rest;
using Workstation.Model.Utils;
using Workstation.Model.Utils.ManifestTemplate;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Utils;
using Workstation.ViewModel.Widgets;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Threading;
using Workstation.Utils.Extensions;

namespace Workstation.ViewModel.PropertiesViewModels
{
    /// <summary>
    /// Holds the selector, command and URL state for one dialog window. The window's unregistration
    /// cancels pending work, and Dispose releases the cancellation source.
    /// </summary>
    public class EnvironmentPropertiesViewModel : PropertiesViewModelBase<EnvironmentPropertiesViewModel>, IDisposable
    {
        private readonly IEnvironmentService _environmentService;
        private readonly IAPIDataServiceActions _apiServiceActions;
        private readonly IRestService _restService;
        private readonly IRestEnvironmentPAManageService _paManageService;
        private readonly ILocalizedConstantsService _constantService;
        private readonly ISendDiagnosticsService _sendDiagnosticsService;
        private readonly IOpenExternalWebBrowserService _openExternalWebBrowserService;
        private IGlobalizationService _globalizationService;
        private IHttpService _httpService;
        private readonly ISettings _settings;
        /// <summary>
        /// Tab definitions supplied by propertiesTabData; both Initialize overloads pass them to
        /// LoadPluginTabs.
        /// </summary>
        private List<WidgetCollectionDataItem<IPropertiesTabViewModel>> _defaultTabs;

        #region Dispose members

        /// <summary>
        /// Set by the first Dispose(true) so that the token source is disposed only once.
        /// </summary>
        private bool _disposedValue;

        #endregion

        /// <summary>
        /// Backing value for the checkbox that switches the selected mobile link between the full
        /// URL and its short form.
        /// </summary>
        private bool _isMobileTinyUrlChecked;
        private bool _isHyperMobileTinyUrlChecked;
        /// <summary>
        /// Current PA choice. Null means nothing is configured, or the selection was cleared.
        /// </summary>
        private RestEnvironment _selectedPAEnvironment;
        private EnvironmentDTO _environmentDTO;
        /// <summary>
        /// Its token is passed to the diagnostics calls. OnViewModelUnregistered cancels it so that
        /// a send still in flight stops without an error popup.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private string _selectedMobileConfigurationUrl;
        private ObservableCollection<string> _mobileConfigurationUrls;
        private string _selectedHyperMobileConfigUrl;
        private ObservableCollection<string> _hyperMobileConfigurationUrls;
        private SendDiagnosticsStatus _sendDiagnosticsStatus;
        /// <summary>
        /// Set by ConnectAndLoadProjects when it had to open a fresh session, and read in the
        /// finally block of SendDiagnosticsCommand to close that session.
        /// </summary>
        private bool _shouldCloseSession;
        private RelayCommand _sendDiagnosticsCommand;
        private RelayCommand _openLearnMoreLink;
        private RelayCommand _generateConnectionFileCommand;
        private RelayCommand _generateManifestFileCommand;
        private RelayCommand _generateHyperOfficeManifestCommand;
        /// <summary>
        /// UniqueId to local PA project. A null value marks a connected environment that has no PA
        /// project, and IsEnvironmentSelectable then rejects it.
        /// </summary>
        private Dictionary<string, RestProject> _localPAProjectDictionary = new Dictionary<string, RestProject>();
        /// <summary>
        /// GetNewEnvironmentId pre-decrements this value, so the first synthetic id is -101, the
        /// next -102, and so on. These ids never collide with each other within one dialog.
        /// </summary>
        private int _newEnvironmentId = -100;
        /// <summary>
        /// Stays NotApplicable until ValidateExportHyperManifest runs during Initialize.
        /// </summary>
        private HyperOfficeSupportStatus _hyperOfficeSupportingStatus = HyperOfficeSupportStatus.NotApplicable;

        #region Constructors
        /// <summary>
        /// Only stores the services and builds the PA selector on the shared messenger. The
        /// selector stays unconfigured until InitializePAConfiguration runs.
        /// </summary>
        public EnvironmentPropertiesViewModel(IEnvironmentService environmentService,
                                        IAPIDataServiceActions apiServiceActions,
                                        IRestService restService,
                                        IRestEnvironmentPAManageService paManageService,
                                        IMessenger messenger,
                                        ILocalizedConstantsService constantService,
                                        ISendDiagnosticsService sendDiagnosticsService,
                                        IOpenExternalWebBrowserService openExternalWebBrowserService,
                                        IGlobalizationService globalizationService,
                                        IHttpService httpService,
                                        IPluginManager pluginManager,
                                        IPropertiesTabData propertiesTabData,
                                        ISettings settings) : base(messenger, pluginManager, constantService)
        {
            _settings = settings;
            _environmentService = environmentService;
            _apiServiceActions = apiServiceActions;
            _restService = restService;
            _paManageService = paManageService;
            _constantService = constantService;
            _sendDiagnosticsService = sendDiagnosticsService;
            _openExternalWebBrowserService = openExternalWebBrowserService;
            _globalizationService = globalizationService;
            _httpService = httpService;
            _defaultTabs = propertiesTabData.EnvironmentPropertiesTabs;
            PAEnvironmentSelectorVM = new EnvironmentSelectorViewModel<IWorkstationEnvironment>(MessengerInstance);
        }
        #endregion
        /// <summary>
        /// Order matters here. EnvironmentDTO must be set before GenerateMobileUrls because
        /// ServerURL reads it, and SourceObject must be set before ValidateExportHyperManifest and
        /// the PA setup, which cast it.
        /// </summary>
        public async Task Initialize(string parentWindowId, RestEnvironment restEnvironment)
        {
            ParentWindowId = parentWindowId;
            SourceObject = restEnvironment;
            // The EnvironmentDTO setter raises change notifications for every property that
            // depends on it.
            EnvironmentDTO = restEnvironment?.EnvironmentDTO;
            // A disconnected environment skips PA setup, so the selector keeps no items and is
            // never activated.
            if (restEnvironment.Status == ConnectionStatus.Connected)
            {
                await InitializePAConfiguration(restEnvironment);
            }
            GenerateMobileUrls();
            ValidateExportHyperManifest();
            LoadPluginTabs(_defaultTabs, EnvironmentDTO, restEnvironment, WindowId);
        }
        /// <summary>
        /// The cloud overload does the same steps as the REST one but never wires the PA selector.
        /// </summary>
        public void Initialize(string parentWindowId, CloudEnvironment cloudEnvironment)
        {
            ParentWindowId = parentWindowId;
            SourceObject = cloudEnvironment;
            EnvironmentDTO = cloudEnvironment?.EnvironmentDTO;
            GenerateMobileUrls();
            ValidateExportHyperManifest();
            LoadPluginTabs(_defaultTabs, EnvironmentDTO, cloudEnvironment, WindowId);
        }

        /// <summary>
        /// An empty base means the server URL is blank or building the base failed. In that case
        /// all four link properties are cleared so the UI shows nothing stale.
        /// </summary>
        private void GenerateMobileUrls()
        {
            string baseMobileConfigURL = GetBaseMobileConfigURL(ServerURL, Name);
            if (string.IsNullOrWhiteSpace(baseMobileConfigURL))
            {
                MobileConfigurationUrls = null;
                SelectedMobileConfigurationUrl = null;
                HyperMobileConfigurationUrls = null;
                SelectedHyperMobileConfigUrl = null;
                return;
            }
            // Both link families are built from the same base. Only the prefix constant differs
            // between them.
            GenerateMobileConfigUrl(baseMobileConfigURL);
            GenerateHyperMobileConfigUrl(baseMobileConfigURL);
        }

        /// <summary>
        /// Prefixes the base, then formats the escaped result into the TinyUrlApi template as {0}.
        /// When that request URI parses, the method publishes [full link, placeholder text],
        /// selects the full link, and starts the short-link request that later replaces item 1. If
        /// the URI does not parse, the properties keep their previous values.
        /// </summary>
        private void GenerateMobileConfigUrl(string baseMobileConfigURL)
        {
            Uri uri = null;
            var url = $"{Constants.DossierMobileConfigConstant}{baseMobileConfigURL}";
            var tinyURL = string.Format(_settings.TinyUrlApi, Uri.EscapeDataString(url));
            if (Uri.TryCreate(tinyURL, UriKind.RelativeOrAbsolute, out uri))
            {
                // Item 1 is the slot the IsMobileTinyUrlChecked setter reads when the short form
                // is wanted.
                const int TinyUrlIndex = 1;
                MobileConfigurationUrls = new ObservableCollection<string>() { url, _constantService.GeneratingTinyURL };
                SelectedMobileConfigurationUrl = url;
                // The lambda captures the property rather than the list. If the links are rebuilt
                // before the request finishes, the result lands in the newer list.
                GetTinyURL(uri, (tinyUrl) => MobileConfigurationUrls[TinyUrlIndex] = tinyUrl);
            }
        }

        /// <summary>
        /// Same flow as GenerateMobileConfigUrl, but with the hyper prefix and the hyper
        /// properties.
        /// </summary>
        private void GenerateHyperMobileConfigUrl(string baseMobileConfigURL)
        {
            Uri uri = null;
            var url = $"{Constants.HyperMobileConfigConstant}{baseMobileConfigURL}";
            var tinyURL = string.Format(_settings.TinyUrlApi, Uri.EscapeDataString(url));
            if (Uri.TryCreate(tinyURL, UriKind.RelativeOrAbsolute, out uri))
            {
                const int TinyUrlIndex = 1;
                HyperMobileConfigurationUrls = new ObservableCollection<string>() { url, _constantService.GeneratingTinyURL };
                SelectedHyperMobileConfigUrl = url;
                GetTinyURL(uri, (tinyUrl) => HyperMobileConfigurationUrls[TinyUrlIndex] = tinyUrl);
            }
        }

        /// <summary>
        /// Fire-and-forget. The continuation runs once the request completes. A non-null text is
        /// written through the dispatcher, so the ObservableCollection change happens on the UI
        /// thread. A null text writes the localized error text into the slot instead. The outer
        /// catch only covers exceptions thrown while starting the request.
        /// </summary>
        private void GetTinyURL(Uri uri, Action<string> setter)
        {
            try
            {
                _httpService.GetTextAsync(uri)
                            .ContinueWith((Task<string> tinyUrl) =>
                            {
                                // Reading Result on a faulted request throws inside this
                                // continuation, so a failed request is not logged by this branch.
                                if (tinyUrl.Result != null)
                                {
                                    WorkstationDispatcher.Invoke(() => { setter(tinyUrl.Result); });
                                }
                                else
                                {
                                    LogTinyUrlError(setter, "result is null");
                                }
                            })
                            .RunAsyncNoAwait((ex) =>
                            {
                                LogTinyUrlError(setter, ex.Message);
                            });
            }
            catch (Exception ex)
            {
                LogTinyUrlError(setter, ex.Message);
            }
        }

        /// <summary>
        /// Always logs the message. When a setter is given, it also replaces the pending slot with
        /// the localized error text on the UI thread, so the placeholder does not stay forever.
        /// </summary>
        private void LogTinyUrlError(Action<string> setter, string msg)
        {
            _logger.Error("There was an error getting the tiny uri from GetTextAsync service " + msg);
            if (setter != null)
            {
                WorkstationDispatcher.Invoke(() => { setter(_constantService.ErrorGeneratingTinyURL); });
            }
        }

        #region Properties

        /// <summary>
        /// Expects MobileConfigurationUrls to hold the two items built by GenerateMobileConfigUrl.
        /// Index 1 may still show the placeholder or error text rather than a short link.
        /// </summary>
        public bool IsMobileTinyUrlChecked
        {
            get { return _isMobileTinyUrlChecked; }
            set
            {
                _isMobileTinyUrlChecked = value;
                // true selects item 1 (the short link slot) and false selects item 0 (the full
                // link).
                SelectedMobileConfigurationUrl = value ? MobileConfigurationUrls[1] : MobileConfigurationUrls[0];
            }
        }


        /// <summary>
        /// Mirror of IsMobileTinyUrlChecked for the hyper links. It relies on
        /// HyperMobileConfigurationUrls having both items.
        /// </summary>
        public bool IsHyperMobileTinyUrlChecked
        {
            get { return _isHyperMobileTinyUrlChecked; }
            set
            {
                _isHyperMobileTinyUrlChecked = value;
                SelectedHyperMobileConfigUrl = value ? HyperMobileConfigurationUrls[1] : HyperMobileConfigurationUrls[0];
            }
        }

        /// <summary>
        /// The predicates are set first, so the later Initialize call already filters items. The
        /// SelectedItem subscription is added only after InitializeSelectedPAEnvironment, so that
        /// initial pick does not run HandleSelectedPAEnvironmentChanged.
        /// </summary>
        private async Task InitializePAConfiguration(RestEnvironment restEnvironment)
        {
            // Only REST environments and the two placeholder items appear in the list.
            PAEnvironmentSelectorVM.IsDisplayedPredicate = e => e is RestEnvironment || e is NewRestEnvironmentPlaceHolder || e is ClearPAConfigPlaceHolder;
            PAEnvironmentSelectorVM.IsSelectablePredicate = e => IsEnvironmentSelectable(e);
            var environments = (await _environmentService.GetEnvironments(ConnectionStatus.Disconnected)).Values.ToList();
            // Caches the local PA project for every connected environment up front, so
            // IsEnvironmentSelectable can answer without further calls.
            environments.Where(e => e.Status == ConnectionStatus.Connected)
                        .ForEach(e => { _localPAProjectDictionary[e.UniqueId] = (e as RestEnvironment)?.GetLocalPlatformAnalyticsProject(); });
            // The placeholders are appended after the real environments. They are the entries for
            // clearing the configuration and for creating a new connection.
            environments.Add(ClearPAConfigPlaceHolder.GetInstance());
            environments.Add(NewRestEnvironmentPlaceHolder.GetInstance());
            PAEnvironmentSelectorVM.Initialize(environments);
            InitializeSelectedPAEnvironment(restEnvironment);
            // PropertyChangedEventManager holds the listener weakly and filters on the
            // SelectedItem property name, so other selector changes do not reach the handler.
            PropertyChangedEventManager.AddHandler(PAEnvironmentSelectorVM, HandleSelectedPAEnvironmentChanged, nameof(PAEnvironmentSelectorVM.SelectedItem));
            PAEnvironmentSelectorVM.ShouldEnsureSelection = false;
            PAEnvironmentSelectorVM.IsActive = true;
        }

        /// <summary>
        /// A connected REST environment is selectable only when the cache holds a non-null PA
        /// project for it. Disconnected environments and the placeholders are always selectable,
        /// because picking them triggers a connection test or a window.
        /// </summary>
        private bool IsEnvironmentSelectable(IWorkstationEnvironment env)
        {
            if (env is RestEnvironment && env.Status == Model.Enums.ConnectionStatus.Connected)
            {
                _localPAProjectDictionary.TryGetValue(env.UniqueId, out RestProject localPAProject);
                return localPAProject != null;
            }
            return true;
        }

        /// <summary>
        /// Asks the manage service which PA project is configured for this environment. When none
        /// is configured, the selection is left as it is.
        /// </summary>
        private void InitializeSelectedPAEnvironment(RestEnvironment restEnvironment)
        {
            RestProject paProject = _paManageService.GetPlatformAnalyticsConfigProject(restEnvironment);
            if (paProject != null)
            {
                _localPAProjectDictionary.TryGetValue(restEnvironment.UniqueId, out RestProject paLocalProject);
                // Matching server URLs mean the PA project lives on this environment itself, so
                // the environment's own entry is selected. When there is no cached entry,
                // paLocalProject is null, and the comparison is true only if the configured URL is
                // also null.
                if (paLocalProject?.EnvironmentDTO?.DossierServerURL == paProject?.EnvironmentDTO?.DossierServerURL)
                {
                    PAEnvironmentSelectorVM.SelectedItem = PAEnvironmentSelectorVM.Items.FirstOrDefault(env => env.DataItem.UniqueId == restEnvironment.UniqueId);
                }
                else
                {
                    // Otherwise the method finds or builds an environment for the configured
                    // server URL, caches a RestProject that pairs it with the configured project,
                    // adds it to the selector and selects it.
                    var newRestEnv = GetEnvironmentFromSelectorList(paProject);
                    var newPAProject = new RestProject(newRestEnv, paProject.ProjectDTO);
                    _localPAProjectDictionary[newRestEnv.UniqueId] = newPAProject;
                    PAEnvironmentSelectorVM.AddOrUpdateObjects(new List<IWorkstationEnvironment>() { newRestEnv });
                    PAEnvironmentSelectorVM.SelectedItem = PAEnvironmentSelectorVM.Items.FirstOrDefault(env => (env.DataItem).Equals(newRestEnv));
                }
            }
            // Reads the final choice back from the selector. A placeholder or an empty selection
            // yields null.
            SelectedPAEnvironment = PAEnvironmentSelectorVM.SelectedItem?.DataItem as RestEnvironment;
        }

        /// <summary>
        /// Matches selector items on DossierServerURL. A connected match is returned as it is. A
        /// disconnected match is copied into a new DTO marked Connected, without testing it. With
        /// no match, the method builds a synthetic environment named after the server URL, with the
        /// next negative id, for example -101.
        /// </summary>
        private RestEnvironment GetEnvironmentFromSelectorList(RestProject restPAProject)
        {
            var selectorEnv = PAEnvironmentSelectorVM.Items.FirstOrDefault(env => (env.DataItem as RestEnvironment)?.EnvironmentDTO?.DossierServerURL == restPAProject.EnvironmentDTO.DossierServerURL);
            RestEnvironment newRestEnv = null;
            if (selectorEnv != null)
            {
                var restEnv = selectorEnv.DataItem as RestEnvironment;
                if (restEnv.Status == ConnectionStatus.Connected)
                {
                    return restEnv;
                }
                newRestEnv = new RestEnvironment(new EnvironmentDTO(restEnv.EnvironmentDTO) { Status = ConnectionStatus.Connected });
            }
            else
            {
                var dto = restPAProject.EnvironmentDTO;
                newRestEnv = new RestEnvironment(new EnvironmentDTO(dto) { EnvironmentName = dto.DossierServerURL, Id = GetNewEnvironmentId(), Status = ConnectionStatus.Connected });
            }
            return newRestEnv;
        }

        /// <summary>
        /// The selection is captured now, but the work is queued with BeginInvoke so it runs after
        /// the selector finishes its own change. Setting SelectedItem inside this work raises the
        /// handler again. A null selection matches none of the branches, so nothing further
        /// happens.
        /// </summary>
        private void HandleSelectedPAEnvironmentChanged(object sender, PropertyChangedEventArgs e)
        {
            IWorkstationEnvironment selectedEnv = PAEnvironmentSelectorVM.SelectedItem?.DataItem;
            WorkstationDispatcher.BeginInvoke(async () =>
            {
                if (selectedEnv is RestEnvironment)
                {
                    if (selectedEnv.Status == ConnectionStatus.Connected)
                    {
                        // A connected REST choice is already known to have a PA project, because
                        // IsEnvironmentSelectable filtered it.
                        SelectedPAEnvironment = selectedEnv as RestEnvironment;
                    }
                    else
                    {
                        await TestConnectionAndUpdatePAEnv(selectedEnv as RestEnvironment);
                    }
                }
                else if (selectedEnv is NewRestEnvironmentPlaceHolder)
                {
                    // Bridges the window's callback into an await. TrySetResult ignores any second
                    // callback.
                    var callBackTask = new TaskCompletionSource<RestEnvironment>();
                    CreatePAConnectionWindowMessage createPAConnWinMsg = new CreatePAConnectionWindowMessage((restEnv) =>
                    {
                        callBackTask.TrySetResult(restEnv);
                    });
                    MessengerInstance.Send(createPAConnWinMsg);
                    // Waits until the connection window reports back. A null result flows on to
                    // TestConnectionAndUpdatePAEnv, which restores the previous choice.
                    var newRestEnv = await callBackTask.Task;
                    await TestConnectionAndUpdatePAEnv(newRestEnv);
                }
                else if (selectedEnv is ClearPAConfigPlaceHolder)
                {
                    // Clearing the selector raises this handler again with null, and that second
                    // pass does nothing.
                    PAEnvironmentSelectorVM.SelectedItem = null;
                    SelectedPAEnvironment = null;
                }
            });
        }

        /// <summary>
        /// Environments that arrive with Id 0 get the next negative id before testing. The test
        /// runs modally in this window. A null input or a failed test leaves newRestEnv null, and
        /// the selector then goes back to SelectedPAEnvironment.
        /// </summary>
        private async Task TestConnectionAndUpdatePAEnv(RestEnvironment envToTest)
        {
            RestEnvironment newRestEnv = null;
            if (envToTest != null)
            {
                if (envToTest.EnvironmentDTO.Id == 0)
                {
                    envToTest.EnvironmentDTO.Id = GetNewEnvironmentId();
                }
                newRestEnv = await _environmentService.TestConnectionAndLoadProjects(envToTest, WindowId, true).  RunModal(WindowId, MessengerInstance);
            }
            UpdatePAEnvironmentSelectorVM(newRestEnv);
        }

        private int GetNewEnvironmentId()
        {
            return --_newEnvironmentId;
        }

        /// <summary>
        /// After a successful test, caches the environment's PA project (possibly null) and adds or
        /// updates the environment in the selector. When a project exists, the method selects it
        /// and returns, and the handler then sets SelectedPAEnvironment. When no project exists, it
        /// shows an error and falls through to restore the earlier choice.
        /// </summary>
        private void UpdatePAEnvironmentSelectorVM(RestEnvironment newRestEnv)
        {
            if (newRestEnv != null)
            {
                var paProject = newRestEnv.GetLocalPlatformAnalyticsProject();
                _localPAProjectDictionary[newRestEnv.UniqueId] = paProject;
                PAEnvironmentSelectorVM.AddOrUpdateObjects(new List<IWorkstationEnvironment>() { newRestEnv });
                if (paProject != null)
                {
                    PAEnvironmentSelectorVM.SelectedItem = PAEnvironmentSelectorVM.Items.FirstOrDefault(env => env.DataItem.UniqueId == newRestEnv.UniqueId);
                    return;
                }
                else
                {
                    MessageBoxHelpers.PopupErrorMessage(string.Format(_constantService.CannotFindPA, newRestEnv.Name), WindowId, MessengerInstance, _constantService.CannotFindPADetail, _constantService);
                }
            }
            // Restores the selector to the last accepted PA environment, or to nothing, so the
            // list never shows an item that failed.
            if (SelectedPAEnvironment == null)
            {
                PAEnvironmentSelectorVM.SelectedItem = null;
            }
            else
            {
                PAEnvironmentSelectorVM.SelectedItem = PAEnvironmentSelectorVM.Items.FirstOrDefault(env => env.DataItem.Equals(SelectedPAEnvironment));
            }
        }

        /// <summary>
        /// Keeps the selector's WindowId in step with this view model's WindowId.
        /// </summary>
        protected override void OnWindowIdSet()
        {
            base.OnWindowIdSet();
            PAEnvironmentSelectorVM.WindowId = WindowId;
        }

        /// <summary>
        /// Cancelling the token here makes an in-flight diagnostics send see the cancellation, and
        /// its catch then skips the error popup for a window that is closing.
        /// </summary>
        protected override void OnViewModelUnregistered(string windowId)
        {
            PAEnvironmentSelectorVM.Cleanup();
            base.OnViewModelUnregistered(windowId);
            _cancellationTokenSource.Cancel();
        }

        #endregion

        #region Observable Properties

        public EnvironmentSelectorViewModel<IWorkstationEnvironment> PAEnvironmentSelectorVM { get; private set; }
        /// <summary>
        /// Both commands' can-execute checks read this value, so the setter refreshes them on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        public RestEnvironment SelectedPAEnvironment
        {
            get => _selectedPAEnvironment;
            private set
            {
                _selectedPAEnvironment = value;
                RaisePropertyChanged();
                SendDiagnosticsCommand.RaiseCanExecuteChanged();
                ApplyChangesCommand.RaiseCanExecuteChanged();

            }
        }
        /// <summary>
        /// Reference comparison skips repeated assignments. Every computed property that reads the
        /// DTO is announced, so bindings refresh together.
        /// </summary>
        EnvironmentDTO EnvironmentDTO
        {
            get => _environmentDTO;
            set
            {
                if (_environmentDTO == value) return;
                _environmentDTO = value;
                RaisePropertyChanged(nameof(ServerURL));
                RaisePropertyChanged(nameof(SelectedMobileConfigurationUrl));
                RaisePropertyChanged(nameof(MobileConfigurationUrls));
                RaisePropertyChanged(nameof(SelectedHyperMobileConfigUrl));
                RaisePropertyChanged(nameof(HyperMobileConfigurationUrls));
                RaisePropertyChanged(nameof(LoginUser));
                RaisePropertyChanged(nameof(IsConnected));
                RaisePropertyChanged(nameof(ShowHyperMobileConfigUrl));
            }
        }
        /// <summary>
        /// Prefers the DTO's user name and falls back to the REST owner's name. It is null for
        /// other sources without a user name.
        /// </summary>
        public string LoginUser => EnvironmentDTO?.UserName ?? (SourceObject as RestEnvironment)?.Owner?.Name;

        public bool IsConnected => (EnvironmentDTO?.Status == Model.Enums.ConnectionStatus.Connected);

        /// <summary>
        /// The OK button shows for a connected environment, or whenever plugin tabs were loaded.
        /// </summary>
        public override bool OKButtonVisible => IsConnected || HasPluginTabs;

        public string ServerURL => EnvironmentDTO?.DossierServerURL;

        /// <summary>
        /// Whether the logged-in user can config PA environments.
        /// </summary>
        public bool CanConfigPAEnvironment => (SourceObject as RestEnvironment)?.ConfigurationProject.CanPerformAction(Model.Enums.PermissibleActions.ConfigPA) == true;

        /// <summary>
        /// The equality check avoids raising a change when the checkbox reselects the same link.
        /// </summary>
        public string SelectedMobileConfigurationUrl
        {
            get => _selectedMobileConfigurationUrl;
            set
            {
                if (value == _selectedMobileConfigurationUrl) return;
                _selectedMobileConfigurationUrl = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Only replaced as a whole by the generate methods. The tiny URL callback changes item 1
        /// in place, and the collection raises its own notification for that.
        /// </summary>
        public ObservableCollection<string> MobileConfigurationUrls
        {
            get => _mobileConfigurationUrls;
            private set
            {
                if (_mobileConfigurationUrls != value)
                {
                    _mobileConfigurationUrls = value;
                    RaisePropertyChanged(nameof(MobileConfigurationUrls));
                }
            }
        }

        public string SelectedHyperMobileConfigUrl
        {
            get => _selectedHyperMobileConfigUrl;
            set
            {
                if (value == _selectedHyperMobileConfigUrl) return;
                _selectedHyperMobileConfigUrl = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<string> HyperMobileConfigurationUrls
        {
            get => _hyperMobileConfigurationUrls;
            private set
            {
                if (_hyperMobileConfigurationUrls != value)
                {
                    _hyperMobileConfigurationUrls = value;
                    RaisePropertyChanged(nameof(HyperMobileConfigurationUrls));
                }
            }
        }

        /// <summary>
        /// A disconnected environment always shows the hyper link. A connected one shows it only
        /// for a REST environment whose ApiStatus reports cards support; a missing status gives
        /// false through the == true test.
        /// </summary>
        public bool ShowHyperMobileConfigUrl
        {
            get
            {
                if (IsConnected == false)
                    return true;
                return (SourceObject as RestEnvironment)?.ApiStatus.IsCardsVersionSupported() == true;
            }
        }

        /// <summary>
        /// Creates Mobile Configuration URL for the currently selected environment
        /// </summary>
        private string GetBaseMobileConfigURL(string serverUrl, string envName)
        {
            // For server URL S without a trailing slash and name "My Env", the result is "url=" +
            // escape(S + "/api/config/mobile/default") + "&append=true&name=My%20Env". A blank
            // name leaves "name=" empty.
            try
            {
                // An empty return makes GenerateMobileUrls clear all link properties.
                if (string.IsNullOrWhiteSpace(serverUrl))
                {
                    return string.Empty;
                }
                var appendSlash = serverUrl.EndsWith("/") ? string.Empty : "/";
                var url = Uri.EscapeDataString(string.Format("{0}{1}api/config/mobile/default", serverUrl, appendSlash));
                var name = string.Empty;
                if (!string.IsNullOrWhiteSpace(envName))
                {
                    name = Uri.EscapeDataString(envName);
                }
                return string.Format("url={0}&append=true&name={1}", url, name);
            }
            catch (Exception exc)
            {
                // Any failure is logged and treated like a blank server URL.
                _logger.Error("Failed to get base mobile configuration Url", exc);
                return string.Empty;
            }
        }


        /// <summary>
        /// Null when the source is not a REST environment or has no ApiStatus.
        /// </summary>
        public string LibraryWebVersion => (SourceObject as RestEnvironment)?.ApiStatus?.WebVersion;


        /// <summary>
        /// When verifying sending users, display the progress indicator, otherwise display the Done label.
        /// </summary>
        public SendDiagnosticsStatus SendDiagnosticsStatus
        {
            get => _sendDiagnosticsStatus;
            // The Sending state disables both commands, so they are refreshed together with
            // IsSendingDiagnostics.
            set
            {
                _sendDiagnosticsStatus = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsSendingDiagnostics));
                SendDiagnosticsCommand.RaiseCanExecuteChanged();
                ApplyChangesCommand.RaiseCanExecuteChanged();
            }
        }
        public bool IsSendingDiagnostics => SendDiagnosticsStatus == SendDiagnosticsStatus.Sending;
        #endregion

        #region Commands
        /// <summary>
        /// Sends diagnostics
        /// </summary>
        public RelayCommand SendDiagnosticsCommand
        {
            get
            {
                // Created lazily once. The command marks the status as Sending, makes sure a
                // session exists for the chosen PA environment, sends the diagnostics with the
                // dialog's token, and ends as Sent or ReadyToSend.
                return _sendDiagnosticsCommand ?? (_sendDiagnosticsCommand = new RelayCommand(async () =>
                {
                    try
                    {
                        SendDiagnosticsStatus = SendDiagnosticsStatus.Sending;
                        // A null result means the user dismissed the login window, so the status
                        // goes back to ReadyToSend without an error.
                        var env = await ConnectAndLoadProjects(SelectedPAEnvironment, _cancellationTokenSource.Token);
                        if (env == null)
                        {
                            SendDiagnosticsStatus = SendDiagnosticsStatus.ReadyToSend;
                            return;
                        }
                        await _sendDiagnosticsService.SendDiagnostics(env, _cancellationTokenSource.Token);
                        SendDiagnosticsStatus = SendDiagnosticsStatus.Sent;
                    }
                    catch (Exception e)
                    {
                        // Once the dialog is unregistered the token is cancelled, and resulting
                        // errors are not shown to the user.
                        if (_cancellationTokenSource.IsCancellationRequested == false)
                        {
                            MessageBoxHelpers.PopupErrorMessage(e, _constantService.SendDiagnosticsFailed, WindowId, MessengerInstance);
                        }
                        SendDiagnosticsStatus = SendDiagnosticsStatus.ReadyToSend;
                    }
                    finally
                    {
                        // Closes the session that ConnectAndLoadProjects opened just for this
                        // send. The close is started but not awaited.
                        if (_shouldCloseSession)
                        {
                            _restService.CloseSession(SelectedPAEnvironment.EnvironmentDTO).RunAsyncNoAwait();
                        }
                    }
                }, CanSendDiagnostics));
            }
        }

        /// <summary>
        /// Looks the environment up by UniqueId among all known environments. If that entry is
        /// connected, it is returned unchanged and no session will need closing. Otherwise,
        /// Standard authentication first asks for credentials through the connection window, and a
        /// null answer aborts with null. The environment is then copied as Disconnected and
        /// connected with the cancellation token, and unlike TestConnectionAndUpdatePAEnv this call
        /// is not run modally.
        /// </summary>
        private async Task<RestEnvironment> ConnectAndLoadProjects(RestEnvironment envToTest, CancellationToken cancellationToken)
        {
            IReadOnlyDictionary<string, IWorkstationEnvironment> allEnvs = await _environmentService.GetEnvironments(ConnectionStatus.Disconnected);
            var foundEnv = allEnvs.Values.FirstOrDefault(env => env.UniqueId == envToTest.UniqueId);
            if (foundEnv == null || foundEnv.Status != ConnectionStatus.Connected)
            {
                if (envToTest.EnvironmentDTO.AuthenticationMode == AuthenticationMode.Standard)
                {
                    var callBackTask = new TaskCompletionSource<RestEnvironment>();
                    CreatePAConnectionWindowMessage createPAConnWinMsg = new CreatePAConnectionWindowMessage(envToTest.EnvironmentDTO, (env) =>
                         {
                             callBackTask.TrySetResult(env);
                         }, true);
                    MessengerInstance.Send(createPAConnWinMsg);
                    envToTest = await callBackTask.Task;
                    if (envToTest == null) return null;
                }
                // Marks that the finally block of SendDiagnosticsCommand must close this freshly
                // opened session.
                _shouldCloseSession = true;
                var env = new RestEnvironment(new EnvironmentDTO(envToTest.EnvironmentDTO) { Status = ConnectionStatus.Disconnected });
                return await _environmentService.TestConnectionAndLoadProjects(env, WindowId, false, cancellationToken);
            }

            _shouldCloseSession = false;
            return envToTest;
        }

        /// <summary>
        /// Sending needs a chosen PA environment, and at most one send may run at a time.
        /// </summary>
        private bool CanSendDiagnostics()
        {
            return SelectedPAEnvironment != null && SendDiagnosticsStatus != SendDiagnosticsStatus.Sending;
        }

        /// <summary>
        /// The command to open external page
        /// </summary>
        public RelayCommand OpenLearnMoreLink
        {
            get
            {
                return _openLearnMoreLink ?? (_openLearnMoreLink = new RelayCommand(() =>
                {
                    // The fixed help address is adjusted to the current locale before it is
                    // opened.
                    string url = HelpMenuHelper.ApplyLocaleToGetHelpURL(ExternalUrls.SEND_DIAGNOSTICS_LEARN_MORE_URL, _globalizationService);
                    _openExternalWebBrowserService.OpenWebBrowser(url, false);
                }));
            }
        }

        /// <summary>
        /// Command to generate connection file.
        /// </summary>
        public RelayCommand GenerateConnectionFileCommand => _generateConnectionFileCommand ?? (_generateConnectionFileCommand = new RelayCommand(() =>
                                                                   {
                                                                       // The save dialog calls GenerateConnectionFile with
                                                                       // the chosen path. The environment name is the
                                                                       // default file name, and overwriting requires
                                                                       // confirmation.
                                                                       var createSaveFileDialogMessage = new CreateSystemSaveFileDialogMessage(GenerateConnectionFile)
                                                                       {
                                                                           OverwritePrompt = true,
                                                                           DefaultExt = "*.mstrc",
                                                                           Filter = "CallaVia Configuration|*.mstrc",
                                                                           ParentWindowId = WindowId,
                                                                           FileName = EnvironmentDTO?.EnvironmentName
                                                                       };
                                                                       MessengerInstance.Send(createSaveFileDialogMessage);

                                                                   }));


        /// <summary>
        /// A null path throws, and unlike the manifest writer nothing here catches it. The DTO is
        /// serialized with the FileEnvSerializationContract resolver and written to LocalPath,
        /// replacing any existing file.
        /// </summary>
        private void GenerateConnectionFile(Uri filePath)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath", "filePath cannot be null");
            }
            var serializationSettings = new JsonSerializerSettings { ContractResolver = new FileEnvSerializationContract() };
            var envDTOJsonStr = JsonConvert.SerializeObject(EnvironmentDTO, serializationSettings);
            File.WriteAllText(filePath.LocalPath, envDTOJsonStr);
        }

        /// <summary>
        /// Command to generate manifest file.
        /// </summary>
        public RelayCommand GenerateManifestFileCommand => _generateManifestFileCommand ?? (_generateManifestFileCommand = new RelayCommand(() =>
                                                                {
                                                                    // Same save-dialog flow as the connection file, with
                                                                    // GenerateManifestFile as the callback and the
                                                                    // constant manifest file name as the default.
                                                                    var createSaveFileDialogMessage = new CreateSystemSaveFileDialogMessage(GenerateManifestFile)
                                                                    {
                                                                        OverwritePrompt = true,
                                                                        DefaultExt = "*.xml",
                                                                        Filter = "XML Files|*.xml",
                                                                        ParentWindowId = WindowId,
                                                                        FileName = Constants.OfficeAddInManifestFileName
                                                                    };
                                                                    MessengerInstance.Send(createSaveFileDialogMessage);
                                                                }));
        /// <summary>
        /// Every failure, including a null path or a null DTO, is caught and shown as an error
        /// popup. A server URL that does not parse as a URI writes nothing and shows nothing.
        /// </summary>
        private void GenerateManifestFile(Uri filePath)
        {
            try
            {
                filePath.EnsureObjectNotNull("filePath");
                var baseUrl = EnvironmentDTO.DossierServerURL;
                Uri uri = null;
                if (Uri.TryCreate(baseUrl, UriKind.RelativeOrAbsolute, out uri))
                {
                    // The slash is added only to the template's EnvironmentUrl. The id hash uses
                    // the parsed URI, so the manifest id depends on the server URL.
                    baseUrl = baseUrl.AppendSlashIfNecessary();
                    var fillableManifest = new CreateManifestFileTemplate()
                    {
                        EnvironmentUrl = baseUrl,
                    };
                    var md5 = uri.ToString().ToGuidWithMd5Hash();
                    fillableManifest.IdTag = string.Format(Constants.OfficeAddInManifestIdTagFormat, md5);
                    var finalManifestText = fillableManifest.TransformText().RemoveExtraDoubleQuotes();
                    File.WriteAllText(filePath.LocalPath, finalManifestText);
                }
            }
            catch (Exception e)
            {
                var errorMessage = _constantService.ErrorGeneratingManifestFile;
                MessageBoxHelpers.PopupErrorMessage(errorMessage, WindowId, MessengerInstance, e.Message);
            }
        }

        /// <summary>
        /// Command to generate HyperOffice manifest file.
        /// </summary>
        public RelayCommand GenerateHyperOfficeManifestCommand => _generateHyperOfficeManifestCommand ?? (_generateHyperOfficeManifestCommand = new RelayCommand(
            () =>
            {
                // Opens the exporter for the REST source. The command is enabled through
                // CanExportHyperManifest.
                OpenHyperOfficeManifestExporter(SourceObject as RestEnvironment, WindowId, MessengerInstance, _constantService);
            },
            CanExportHyperManifest
            ));

        /// <summary>
        /// Unknown counts as exportable, because a missing ApiStatus gives no reason to block the
        /// export. NotApplicable, NotHttps and NotInstalled disable it.
        /// </summary>
        private bool CanExportHyperManifest()
        {
            return HyperOfficeSupportingStatus == HyperOfficeSupportStatus.Supported ||
                    HyperOfficeSupportingStatus == HyperOfficeSupportStatus.Unknown;
        }

        /// <summary>
        /// Called once from each Initialize, after SourceObject and EnvironmentDTO are set, so the
        /// button's enabled state matches the new status.
        /// </summary>
        private void ValidateExportHyperManifest()
        {
            HyperOfficeSupportingStatus = CheckHyperOfficeSupportingStatus(SourceObject as RestEnvironment);
            GenerateHyperOfficeManifestCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The checks run in order, and the first failing check decides the result. For example, a
        /// server URL with an http scheme returns NotHttps even when the version would support
        /// HyperOffice.
        /// </summary>
        private HyperOfficeSupportStatus CheckHyperOfficeSupportingStatus(RestEnvironment restEnv)
        {
            if (restEnv == null)
            {
                return HyperOfficeSupportStatus.NotApplicable;
            }

            // A case-insensitive prefix test, so "https" and "HTTPS" both pass.
            if (ServerURL.StartsWith("HTTPS", true, null) == false)
            {
                return HyperOfficeSupportStatus.NotHttps;
            }

            var apiStatus = restEnv.ApiStatus;
            if (apiStatus == null)
            {
                return HyperOfficeSupportStatus.Unknown;
            }

            if (apiStatus.IsHyperOfficeVersionSupported() == false)
            {
                return HyperOfficeSupportStatus.NotInstalled;
            }

            return HyperOfficeSupportStatus.Supported;
        }

        /// <summary>
        /// Indicates the plugin presence of the environment
        /// </summary>
        public HyperOfficeSupportStatus HyperOfficeSupportingStatus
        {
            // The setter raises a change on every assignment, with no equality check.
            get { return _hyperOfficeSupportingStatus; }
            set
            {
                _hyperOfficeSupportingStatus = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Shows the busy indicator on the parent window, then opens a modal plugin browser at a
        /// fixed local address. The callback hides the indicator when the browser reports an object
        /// change.
        /// </summary>
        private static void OpenHyperOfficeManifestExporter(RestEnvironment restEnv, string parentWindowId, IMessenger messengerInstance, ILocalizedConstantsService constantsService)
        {
            messengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.ShowBusy), parentWindowId);
            var objectChangeCallback = new Action<IWorkstationObject>(newObject =>
            {
                messengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.HideBusy), parentWindowId);
            });
            const string pluginAddress = "/local/Plugins/officemanifest/index.html";
            const string additionalJs = "Workstation.Assets.Embedded.JavaScript.Dist.ws-hypercard-win.js";
            var createPluginBrowser = new CreatePluginBrowserWindowMessage(null, objectChangeCallback)
            {
                InitialWidth = 640,
                InitialHeight = 400,
                WindowMinWidth = 640,
                WindowMinHeight = 372,
                SelectedObject = restEnv,
                AddressToOpen = new Uri(pluginAddress, UriKind.Relative),
                IsShowModal = true,
                HideMenus = true,
                BrowserTitle = constantsService.OfficeManifestExporterTitle,
                ParentWindowId = parentWindowId
            };
            // The embedded script is registered before the message is sent, so it is part of the
            // window request.
            createPluginBrowser.ScriptsToLoad.Add(additionalJs);
            messengerInstance.Send(createPluginBrowser);
        }

        /// <summary>
        /// Compares the server URL of the configured PA project with that of the current choice. No
        /// configuration and no choice gives null == null, meaning unchanged. No configuration and
        /// any chosen environment counts as a change.
        /// </summary>
        private bool _IsPAEnvironmentConfigChanged =>
                 _paManageService.GetPlatformAnalyticsConfigProject(SourceObject as RestEnvironment)?.EnvironmentDTO?.DossierServerURL != SelectedPAEnvironment?.EnvironmentDTO?.DossierServerURL;

        protected override bool ApplyNativeChangesCanExecute()
        {
            // Apply needs an actual change, the ConfigPA permission on the source, and no
            // diagnostics send running.
            return _IsPAEnvironmentConfigChanged && CanConfigPAEnvironment && SendDiagnosticsStatus != SendDiagnosticsStatus.Sending;
        }

        /// <summary>
        /// Returns true both after a successful update and when nothing changed. It returns false
        /// only after showing the error popup.
        /// </summary>
        protected override async Task<bool> ApplyChangesExecute()
        {
            try
            {
                if (_IsPAEnvironmentConfigChanged)
                {
                    RestProject localPAProject = null;
                    if (SelectedPAEnvironment != null)
                    {
                        _localPAProjectDictionary.TryGetValue(SelectedPAEnvironment.UniqueId, out localPAProject);
                    }
                    // The URL is sent empty when the choice is cleared or is the environment
                    // itself, and otherwise carries the chosen server URL. The project id is empty
                    // when no PA project is cached for the choice.
                    var envConfigDTO = new EnvironmentConfigDTO()
                    {
                        PAConfigEnvironmentUrl = SelectedPAEnvironment == null || SelectedPAEnvironment.UniqueId == SourceObject.UniqueId ? string.Empty : SelectedPAEnvironment.EnvironmentDTO.DossierServerURL,
                        PAConfigProjectId = localPAProject == null ? string.Empty : localPAProject.Id
                    };
                    await _apiServiceActions.UpdateEnvironmentConfiguration(EnvironmentDTO, envConfigDTO);
                    // Recorded locally only after the server update succeeds. If the update
                    // throws, the local configuration keeps its old value.
                    _paManageService.AddPlatformAnalyticsConfigProject(SourceObject as RestEnvironment, localPAProject);  
                }
                return true;
            }
            catch (Exception e)
            {
                MessageBoxHelpers.PopupErrorMessage(e, _constantService.UpdatePAConfigFailed, WindowId, MessengerInstance);
            }
            return false;
        }
        #endregion

        #region IDisposable Support
        /// <summary>
        /// Releases managed resources through Dispose(true). There is no finalizer to suppress.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        // This code added to correctly implement the disposable pattern.
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    // CancellationTokenSource.Cancel throws ObjectDisposedException after
                    // disposal, so OnViewModelUnregistered must run before this.
                    _cancellationTokenSource.Dispose();
                }
                _disposedValue = true;
            }
        }
        #endregion
    }
}
