/*
 * Sets up and coordinates a main window's child view models. When the window id is assigned, each
 * child is resolved from the service locator under that id and stamped with it, and one
 * application menu view model is shared among several of them. Initialize then copies the
 * environments, takes the given or default status, pushes it into every child and subscribes to
 * status messages scoped to this window. Constructor-registered messenger handlers keep the
 * environment dictionary, the online flag and the theme resources up to date. View mode and smart
 * folder are kept in step, and every change to either recomputes the window title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Workstation.Model.Domain;
using Workstation.Model.Enums;
using Workstation.Model.Services;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Messages;
using Workstation.ViewModel.Widgets;
using Workstation.ViewModel.Widgets.Menus;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace Workstation.ViewModel
{
    public class MainViewModel : WorkstationViewModelBase
    {
        #region Variables Declarations
        /// <summary>
        /// Supplies the default status, the display predicate for browsing and the title prefix
        /// used by UpdateTitle.
        /// </summary>
        private IDefaultMainViewModelStatusData _defaultMainViewModelStatusData;

        private ILocalizedConstantsService _localizedConstantsService;

        private const int insertEnvURLAtIndex = 0;
        private readonly IWorkstationServiceLocator _serviceLocator;
        /// <summary>
        /// Backing field of ViewMode; the SmartFolder setter also writes it directly so that the
        /// ViewMode setter's messaging is skipped.
        /// </summary>
        private ViewMode _viewMode;
        /// <summary>
        /// Last smart folder other than Folder; it is kept while in folder mode so that switching
        /// back to smart mode can restore it.
        /// </summary>
        private SmartFolder _smartFolder;
        /// <summary>
        /// Only ever moves from false to true; see the HasConnected setter.
        /// </summary>
        private bool _hasConnected = false;
        private IWorkstationObject _parentBrowsingNode;
        /// <summary>
        /// Static, so the setting is read once and then shared by every instance in the process.
        /// </summary>
        private static bool? _isDeveloperMode;
        #endregion

        #region Properties
        /// <summary>
        /// Keyed by environment key; Initialize fills it and ChangeEnvironmentMessage handling
        /// adds, replaces or removes entries.
        /// </summary>
        public Dictionary<string, IWorkstationEnvironment> AvailableEnvironments { get; } = new Dictionary<string, IWorkstationEnvironment>();

        public ISmartFolderCtrlViewModel SmartModeCtrlViewModel { get; private set; }

        public IArrangeByCtrlViewModel ArrangeByCtrlViewModel { get; private set; }

        public ISortByCtrlViewModel SortByCtrlViewModel { get; private set; }

        public IViewStyleCtrlViewModel ViewStyleCtrlViewModel { get; private set; }

        public INavigationCtrlViewModel NavigationCtrlViewModel { get; private set; }

        public ISearchCtrlViewModel SearchCtrlViewModel { get; private set; }

        public IObjectsBrowsingViewModel ObjectsBrowsingViewModel { get; private set; }

        public IApplicationMenuItemViewModel MenuItemViewModel { get; private set; }

        public IPathCtrlViewModel PathCtrlViewModel { get; private set; }

        public IPluginSmartFoldersViewModel PluginSmartFoldersVM { get; private set; }

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        /// <param name="availableEnvironments">The environments available at start.</param>
        /// <param name="initialStatus">The initial status. If null, the default status is used.</param>
        public void Initialize(IReadOnlyDictionary<string, IWorkstationEnvironment> availableEnvironments, MainViewModelStatus initialStatus = null)
        {
            // Dictionary.Add throws ArgumentException on a key that is already present, so calling
            // Initialize twice with overlapping keys fails here.
            availableEnvironments.ForEach(e => AvailableEnvironments.Add(e.Key, e.Value));

            if (initialStatus == null)
            {
                initialStatus = GetDefaultInitialStatus();
            }

            // Goes through the one-way setter, so a false status cannot reset a connection already
            // recorded as true.
            this.HasConnected = initialStatus.HasConnected;

            // Children exist only after OnWindowIdSet has run; before that, the whole child setup
            // is skipped while the message registration below still happens.
            if (ObjectsBrowsingViewModel != null)
            {
                var envs = AvailableEnvironments.Values.ToList();

                MenuItemViewModel.Initialize(initialStatus);

                // Assigned before SetInitialStatus starts, so the browsing load already sees this
                // predicate.
                this.ObjectsBrowsingViewModel.CanBeDisplayedPredicate = this._defaultMainViewModelStatusData.CanBeDisplayedPredicate;

                // Not awaited: Initialize carries on with the remaining children while the
                // browsing view is still loading.
                ObjectsBrowsingViewModel.SetInitialStatus(envs, initialStatus, OperationAuthorization.Default).RunAsyncNoAwait();

                ArrangeByCtrlViewModel.Initialize(initialStatus);
                SortByCtrlViewModel.Initialize(initialStatus);
                NavigationCtrlViewModel.Initialize(initialStatus);

                // Must run before the next line, which reads the BrowseObjectList this call
                // prepares.
                SmartModeCtrlViewModel.Initialize(initialStatus.BrowseObjectKey, initialStatus.HasConnected);
                PluginSmartFoldersVM.Initialize(SmartModeCtrlViewModel.BrowseObjectList);
                ViewStyleCtrlViewModel.Initialize(initialStatus);
                SearchCtrlViewModel.Initialize(initialStatus);
                PathCtrlViewModel.Initialize(initialStatus);

                // Set through the property so that view mode and title follow; a Folder key puts
                // the window into folder mode.
                this.SmartFolder = initialStatus.BrowseObjectKey;
            }

            // Removing any earlier registration first keeps a repeated Initialize from attaching
            // the handler twice.
            this.MessengerInstance.Unregister<MainViewModelStatusChangedMsg>(this);
            // The WindowId token limits delivery to status messages sent for this window.
            this.MessengerInstance.Register<MainViewModelStatusChangedMsg>(this, this.WindowId, (msg) => this.HandleUIChangedMsg(msg));
        }
        #endregion

       

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="MainViewModel"/> class.
        /// </summary>
        /// <param name="defaultMainViewModelStatusData">The default status data of the main view.</param>
        /// <param name="localizedConstantsService">A service providing localized texts.</param>
        /// <param name="messenger">An messaging interface to communicate to other viewmodels.</param>
        /// <param name="serviceLocator">An instance of an implemenation of IServiceLocator.</param>
        public MainViewModel(IDefaultMainViewModelStatusData defaultMainViewModelStatusData, ILocalizedConstantsService localizedConstantsService, IMessenger messenger, IWorkstationServiceLocator serviceLocator)
        {
            _defaultMainViewModelStatusData = defaultMainViewModelStatusData;
            _localizedConstantsService = localizedConstantsService;

            this.MessengerInstance = messenger;
            this._serviceLocator = serviceLocator;

            // These registrations carry no token, so messages from any window on this messenger
            // reach every instance.
            this.MessengerInstance.Register<ChangeEnvironmentMessage>(this, (msg) => UpdateEnvironments(msg));

            this.MessengerInstance.Register<OnlineStatusChangeMsg>(this, (msg) => UpdateOnline(msg));

            this.MessengerInstance.Register<UpdateThemeService>(this, (updateThemeService) => UpdateTheme(updateThemeService));
        }
        #endregion

        #region Methods
        private MainViewModelStatus GetDefaultInitialStatus()
        {
            return new MainViewModelStatus(_defaultMainViewModelStatusData);
        }

        /// <summary>
        /// Ignores messages without environments. Add, Update, Connect, Disconnect and
        /// ChangeProjectSelection upsert through the indexer, so existing keys are overwritten
        /// instead of throwing; Delete removes by key and silently skips absent keys; any other
        /// action changes nothing.
        /// </summary>
        private void UpdateEnvironments(ChangeEnvironmentMessage envChangingMsg)
        {
            if (envChangingMsg.WorkstationEnvironments == null)
            {
                return;
            }

            switch (envChangingMsg.ChangeType)
            {
                case EnvironmentAction.Add:
                case EnvironmentAction.Update:
                case EnvironmentAction.Connect:
                case EnvironmentAction.Disconnect:
                case EnvironmentAction.ChangeProjectSelection:
                    foreach (var environment in envChangingMsg.WorkstationEnvironments)
                    {
                        AvailableEnvironments[environment.Key] = environment.Value;
                    }
                    break;
                case EnvironmentAction.Delete:
                    foreach (var environment in envChangingMsg.WorkstationEnvironments)
                    {
                        AvailableEnvironments.Remove(environment.Key);
                    }
                    break;
                default:
                    break;
            }
        }

        private void UpdateOnline(OnlineStatusChangeMsg onlineStatusMsg)
        {
            // Because of the one-way setter, an offline message after a connection leaves
            // HasConnected true.
            this.HasConnected = onlineStatusMsg.IsOnline;
        }

        private void UpdateTheme(UpdateThemeService updateThemeService)
        {
            // Replaces all application-level merged dictionaries wholesale, not only theme ones,
            // and affects every window.
            Application.Current.Resources.MergedDictionaries.Clear();
            updateThemeService.GetLastestThemes().ForEach(res => Application.Current.Resources.MergedDictionaries.Add(res));
        }

        /// <summary>
        /// Each child is detached from the messenger and then released. Afterwards Initialize skips
        /// its child setup, and NewApplicationCommand and SearchBoxFocusCommand return null.
        /// </summary>
        protected override void OnViewModelUnregistered(string windowId)
        {
            this.NavigationCtrlViewModel.Unregister<INavigationCtrlViewModel>();
            SmartModeCtrlViewModel.Unregister<ISmartFolderCtrlViewModel>();
            this.ObjectsBrowsingViewModel.Unregister<IObjectsBrowsingViewModel>();
            this.SortByCtrlViewModel.Unregister<ISortByCtrlViewModel>();
            this.ArrangeByCtrlViewModel.Unregister<IArrangeByCtrlViewModel>();
            this.ViewStyleCtrlViewModel.Unregister<IViewStyleCtrlViewModel>();
            this.SearchCtrlViewModel.Unregister<ISearchCtrlViewModel>();
            this.MenuItemViewModel.Unregister<IApplicationMenuItemViewModel>();
            this.PathCtrlViewModel.Unregister<IPathCtrlViewModel>();
            this.PluginSmartFoldersVM.Unregister<IPluginSmartFoldersViewModel>();

            this.NavigationCtrlViewModel = null;
            SmartModeCtrlViewModel = null;
            this.ObjectsBrowsingViewModel = null;
            this.SortByCtrlViewModel = null;
            this.ArrangeByCtrlViewModel = null;
            this.ViewStyleCtrlViewModel = null;
            this.SearchCtrlViewModel = null;
            this.MenuItemViewModel = null;
            this.PathCtrlViewModel = null;
            this.PluginSmartFoldersVM = null;
        }

        protected override void OnWindowIdSet()
        {
            base.OnWindowIdSet();

            // Children are created only once a window id exists, since every lookup below is keyed
            // by it.
            this.InitChildViewModels();
        }

        /// <summary>
        /// Each child is requested with this window's id and then given that id. One
        /// IApplicationMenuItemViewModel instance serves as context menu for browsing, user
        /// management and topology, as MenuItemViewModel and as the smart folder control's menu, so
        /// state set on it is seen by all of them.
        /// </summary>
        private void InitChildViewModels()
        {
            this.NavigationCtrlViewModel = _serviceLocator.GetInstance<INavigationCtrlViewModel>(this.WindowId);
            this.NavigationCtrlViewModel.WindowId = this.WindowId;

            this.ObjectsBrowsingViewModel = _serviceLocator.GetInstance<IObjectsBrowsingViewModel>(this.WindowId);
            this.ObjectsBrowsingViewModel.WindowId = this.WindowId;

            var sharedApplicationMenuVM = _serviceLocator.GetInstance<IApplicationMenuItemViewModel>(this.WindowId);
            this.ObjectsBrowsingViewModel.ContextMenuViewModel = sharedApplicationMenuVM;
            this.ObjectsBrowsingViewModel.ContextMenuViewModel.WindowId = this.WindowId;

            // The user management child gets the shared menu and the window id before it is
            // attached to the browsing view model.
            var usersCtrlViewModel = _serviceLocator.GetInstance<UserManagementCtrlViewModel>(this.WindowId);
            usersCtrlViewModel.ContextMenuViewModel = sharedApplicationMenuVM;
            usersCtrlViewModel.ContextMenuViewModel.WindowId = this.WindowId;
            usersCtrlViewModel.WindowId = this.WindowId;
            this.ObjectsBrowsingViewModel.UserManagementCtrlViewModel = usersCtrlViewModel;
            this.ObjectsBrowsingViewModel.UserManagementCtrlViewModel.WindowId = this.WindowId;

            ObjectsBrowsingViewModel.TopologyVM = _serviceLocator.GetInstance<TopologyViewModel>(WindowId);
            ObjectsBrowsingViewModel.TopologyVM.ContextMenuViewModel = sharedApplicationMenuVM;
            ObjectsBrowsingViewModel.TopologyVM.WindowId = this.WindowId;

            this.ObjectsBrowsingViewModel.CertificatesVM = _serviceLocator.GetInstance<CertificatesViewModel>(WindowId);
            this.ObjectsBrowsingViewModel.CertificatesVM.WindowId = this.WindowId;

            this.ObjectsBrowsingViewModel.LicenseVM = _serviceLocator.GetInstance<LicenseViewModel>(WindowId);
            this.ObjectsBrowsingViewModel.LicenseVM.WindowId = this.WindowId;

            MenuItemViewModel = sharedApplicationMenuVM;
            MenuItemViewModel.WindowId = this.WindowId;

            this.ArrangeByCtrlViewModel = _serviceLocator.GetInstance<IArrangeByCtrlViewModel>(this.WindowId);
            this.ArrangeByCtrlViewModel.WindowId = this.WindowId;

            this.SortByCtrlViewModel = _serviceLocator.GetInstance<ISortByCtrlViewModel>(this.WindowId);
            this.SortByCtrlViewModel.WindowId = this.WindowId;

            this.ViewStyleCtrlViewModel = _serviceLocator.GetInstance<IViewStyleCtrlViewModel>(this.WindowId);
            this.ViewStyleCtrlViewModel.WindowId = this.WindowId;

            this.SearchCtrlViewModel = _serviceLocator.GetInstance<ISearchCtrlViewModel>(this.WindowId);
            this.SearchCtrlViewModel.WindowId = this.WindowId;

            this.PathCtrlViewModel = _serviceLocator.GetInstance<IPathCtrlViewModel>(this.WindowId);
            this.PathCtrlViewModel.WindowId = this.WindowId;

            SmartModeCtrlViewModel = _serviceLocator.GetInstance<ISmartFolderCtrlViewModel>(this.WindowId);
            SmartModeCtrlViewModel.WindowId = this.WindowId;

            // Hands the smart folder control the same shared menu instance.
            SmartModeCtrlViewModel.MenuItemViewModel = MenuItemViewModel;

            PluginSmartFoldersVM = _serviceLocator.GetInstance<IPluginSmartFoldersViewModel>(this.WindowId);
            PluginSmartFoldersVM.WindowId = this.WindowId;
        }

        /// <summary>
        /// Handels the UI changed messages.
        /// </summary>
        /// <param name="msg">The messages contains information about the UI element that changes.</param>
        private void HandleUIChangedMsg(MainViewModelStatusChangedMsg msg)
        {
            // Messages sent by this instance, such as those from the ViewMode setter, are dropped
            // so that it does not apply its own change again.
            if (msg == null || msg.Sender == this)
            {
                return;
            }

            switch (msg.ChangedUIElement)
            {

                case ChangedStatusElement.SmartFolder:
                    // Direct cast: it throws if NewValue is null or is not a SmartFolder.
                    this.SmartFolder = (SmartFolder)msg.NewValue;
                    break;
                case ChangedStatusElement.ParentBrowsingNode:
                    // With 'as', a value of any other type clears the node instead of throwing.
                    this.ParentBrowsingNode = msg.NewValue as IWorkstationObject;
                    break;
                case ChangedStatusElement.MultipleUI:

                    var status = msg.NewValue as MainViewModelStatus;

                    if (status != null)
                    {
                        // Writes the field, bypassing the ParentBrowsingNode setter; the title is
                        // still recomputed by the SmartFolder setter on the next line.
                        _parentBrowsingNode = status.ParentBrowsingNode;
                        SmartFolder = status.BrowseObjectKey;
                    }
                    break;

                // StatusInfo and SearchBy are accepted without effect, and any element without a
                // case, such as Refresh, is ignored too.
                case ChangedStatusElement.StatusInfo:

                    break;

                case ChangedStatusElement.SearchBy:

                    break;
            }
        }


        #endregion



        #region Observable Properties

        /// <summary>
        /// Gets or sets the view mode.
        /// </summary>
        /// <value>
        /// The view mode.
        /// </value>
        public int ViewMode
        {
            // Exposed as an int; the setter casts any incoming int to ViewMode unchecked.
            get
            {
                return (int)_viewMode;
            }
            set
            {
                ViewMode currentViewMode = (ViewMode)value;

                // Setting the current mode sends no message and leaves the title as it is.
                if (_viewMode == currentViewMode)
                {
                    return;
                }
                else if (currentViewMode == ViewModel.Enums.ViewMode.FolderMode)
                {
                    // Save current 
                    MessengerInstance.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.SmartFolder, this.SmartFolder, ViewModel.Enums.SmartFolder.Folder) { Sender = this }, this.WindowId);
                }
                else
                {
                    // Entering folder mode announces a change from the remembered smart folder to
                    // Folder; any other mode announces the reverse. Other listeners react, while
                    // this instance ignores its own message.
                    MessengerInstance.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.SmartFolder, ViewModel.Enums.SmartFolder.Folder, this.SmartFolder) { Sender = this }, this.WindowId);
                }

                // Set directly rather than through SmartFolder, so _smartFolder keeps the
                // remembered folder.
                this._viewMode = currentViewMode;
                RaisePropertyChanged(() => ViewMode);

                this.UpdateTitle();
            }
        }

        /// <summary>
        /// Gets or sets the smart folder.
        /// </summary>
        /// <value>
        /// The smart foler.
        /// </value>
        private SmartFolder SmartFolder
        {
            get
            {
                return _smartFolder;
            }
            set
            {
                // Folder selects folder mode and leaves _smartFolder untouched; any other value is
                // stored and selects smart mode. Example: in smart mode on Dossiers, receiving
                // Folder switches to folder mode with _smartFolder still Dossiers, so switching
                // ViewMode back announces Dossiers.
                var viewMode = ViewModel.Enums.ViewMode.SmartMode;

                if (value == ViewModel.Enums.SmartFolder.Folder)
                {
                    viewMode = ViewModel.Enums.ViewMode.FolderMode;
                }
                else
                {
                    this._smartFolder = value;
                }

                // Refresh availability depends on the smart folder, so it is re-evaluated on every
                // assignment.
                this.RefreshCommand.RaiseCanExecuteChanged();

                // Notifies only on a real change and writes the field directly, so no status
                // message is sent from here.
                if (_viewMode != viewMode)
                {
                    this._viewMode = viewMode;
                    RaisePropertyChanged(() => ViewMode);
                }

                // The title is recomputed even when neither value changed.
                this.UpdateTitle();
            }
        }

        /// <summary>
        /// Stays empty until the first call to UpdateTitle.
        /// </summary>
        private string _title = string.Empty;
        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title
        {
            get { return this._title; }
            set
            {
                if (this._title == value)
                {
                    return;
                }

                this._title = value;
                this.RaisePropertyChanged(() => Title);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has an Online connection.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has an Online connection; otherwise, <c>false</c>.
        /// </value>
        public bool HasConnected
        {
            get
            {
                return this._hasConnected;
            }

            private set
            {
                // Once true, any later value is ignored: true followed by false leaves true and
                // raises nothing.
                if (this._hasConnected == value || this._hasConnected)
                {
                    return;
                }

                this._hasConnected = value;
                this.RaisePropertyChanged(() => HasConnected);
            }
        }


        public IWorkstationObject ParentBrowsingNode
        {
            get
            {
                return this._parentBrowsingNode;
            }
            set
            {
                // Operator == on an interface type compares references, so an equal but distinct
                // object still counts as a change.
                if (this._parentBrowsingNode == value)
                {
                    return;
                }

                this._parentBrowsingNode = value;
                // Only the title is refreshed; no change notification is raised for this property
                // itself.
                this.UpdateTitle();
            }
        }

        private void UpdateTitle()
        {
            // Three outcomes: folder mode with a node gives the default title plus the truncated
            // node name; smart mode gives the default title plus the folder's localized name;
            // folder mode without a node gives the bare default title.
            if (_viewMode == ViewModel.Enums.ViewMode.FolderMode && this.ParentBrowsingNode != null)
            {
                this.Title = $"{this._defaultMainViewModelStatusData.Title} - {this.ParentBrowsingNode.Name.TruncateString()}";
            }
            else if (_viewMode != ViewModel.Enums.ViewMode.FolderMode)
            {
                // Dossiers uses its own trademark title, and every other folder uses its localized
                // enum description.
                string smartFolder = _smartFolder.Equals(ViewModel.Enums.SmartFolder.Dossiers) ? _localizedConstantsService.DossierTrademarkTitle : _localizedConstantsService.GetLocalizedEnumDescription(_smartFolder);
                this.Title = $"{this._defaultMainViewModelStatusData.Title} - {smartFolder}";
            }
            else
            {
                this.Title = this._defaultMainViewModelStatusData.Title;
            }
        }

        public bool IsDeveloperMode
        {
            get
            {
                // The settings are looked up only on the first read; later instances reuse that
                // cached value, even with a different locator.
                _isDeveloperMode ??= _serviceLocator.GetInstance<ISettings>().IsDeveloperMode;
                return _isDeveloperMode.Value;
            }
        }

        #endregion

        /// <summary>
        /// Null until the children are created, and again after the view model is unregistered.
        /// </summary>
        public RelayCommand NewApplicationCommand => MenuItemViewModel?.NewApplicationCommand;

        public RelayCommand SearchBoxFocusCommand => this.SearchCtrlViewModel?.FocusCommand;

        /// <summary>
        /// Created lazily on first access. It sends a Refresh status message for this window
        /// carrying the current smart folder as both old and new value, and it can run only when
        /// CanExecuteRefresh allows.
        /// </summary>
        public RelayCommand RefreshCommand => _refreshCommand ??= new RelayCommand(() => MessengerInstance.Send(
        new MainViewModelStatusChangedMsg(ChangedStatusElement.Refresh, this.SmartFolder, this.SmartFolder) { Sender = this }, WindowId), CanExecuteRefresh);

        private bool CanExecuteRefresh()
        {
            // In folder mode this reads the remembered smart folder, so refresh stays disabled
            // while that folder is GettingStarted.
            return this.SmartFolder != ViewModel.Enums.SmartFolder.GettingStarted;
        }

        #region PrivateVar
        private RelayCommand _refreshCommand;
        #endregion
    }
}
