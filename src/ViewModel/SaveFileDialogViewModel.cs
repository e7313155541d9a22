using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Workstation.Utils;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Local;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Model.Services;
using Workstation.Model.Services.Local;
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
using ViewMode = Workstation.ViewModel.Enums.ViewMode;
using System.IO;

namespace Workstation.ViewModel
{
	/// <summary>
	/// Save file command view model class.
	/// </summary>
	public class SaveFileDialogViewModel : WorkstationViewModelBase, IInsertDialogViewModel, ISaveDialogViewModel
	{
        #region Fields

        protected IWorkstationServiceLocator _locator;

	    private Enums.ViewMode _viewMode;
	    private Enums.SmartFolder _smartFolder;

	    private readonly IDefaultFolderPathSetting _defaultFolderPathService;
        private readonly ISaveFileDialogSetting _saveFileDialogSetting;
        private readonly IDefaultSaveFileDialogStatusData _defaultSaveFileDialogStatusData;
        private ILocalizedConstantsService _localizedConstantsService;
	    private IBrowsingRestObjectService _browsingRestObjectService;

		private List<IWorkstationEnvironment> _environments = new List<IWorkstationEnvironment>();
		private RestProject _project;

        private string _title;
        private IWorkstationObject _parentBrowsingNode;
        private List<IWorkstationObject> _selectedObjects;
        private string fileName;
        private bool _isLiveDossierModified;
        private bool _canSaveToLocal = true;
        private bool _canInsertFromLocal;
        private bool _isSmartModeVisible;
        private bool _isShowFileName = true;
        private bool _isCertifyVisible;
        private bool _isCertifyEnabled;
        private bool _willBeCertified;
        private string _customizeButtonCaption;
        private string _customBottomPanelText;
        private MainViewModelStatus _dialogWindowStatus;
        private RelayCommand _saveToLocalCommand;
        private RelayCommand _insertFromLocalCommand;
        private RelayCommand _cancelCommand;
        private RelayCommand _closeDialogCommand;
        private Func<IWorkstationContainer, IEnumerable<IWorkstationObject>, bool> _okButtonEnablerFunc;
        private bool _overwritePrompt;
        private ClientObjectType _originalClientObjectType;
        private Predicate<IWorkstationObject> _canBeDisplayedPredicate;

        #endregion

        #region ChildViewModels

		/// <summary>
		/// Gets the smart mode control view model.
		/// </summary>
		/// <value>The smart mode control view model.</value>
		public ISmartFolderCtrlViewModel SmartModeCtrlViewModel { get; private set; }

		/// <summary>
		/// Gets the arrange by control view model.
		/// </summary>
		/// <value>The arrange by control view model.</value>
		public IArrangeByCtrlViewModel ArrangeByCtrlViewModel { get; private set; }

		/// <summary>
		/// Gets the sort by control view model.
		/// </summary>
		/// <value>The sort by control view model.</value>
		public ISortByCtrlViewModel SortByCtrlViewModel { get; private set; }

		/// <summary>
		/// Gets the view style control view model.
		/// </summary>
		/// <value>The view style control view model.</value>
		public IViewStyleCtrlViewModel ViewStyleCtrlViewModel { get; private set; }

		/// <summary>
		/// Gets the navigation control view model.
		/// </summary>
		/// <value>The navigation control view model.</value>
		public INavigationCtrlViewModel NavigationCtrlViewModel { get; private set; }

		/// <summary>
		/// Gets the search control view model.
		/// </summary>
		/// <value>The search control view model.</value>
		public ISearchCtrlViewModel SearchCtrlViewModel { get; private set; }

		/// <summary>
		/// Gets the objects browsing view model.
		/// </summary>
		/// <value>The objects browsing view model.</value>
		public IObjectsBrowsingViewModel ObjectsBrowsingViewModel { get; private set; }

		/// <summary>
		/// Gets the path control view model.
		/// </summary>
		/// <value>The path control view model.</value>
		public IPathCtrlViewModel PathCtrlViewModel { get; private set; }

		#endregion

		#region Overrided Base virtual methods

		protected override void OnViewModelUnregistered(string windowId)
		{
			if (NavigationCtrlViewModel != null)
			{
				NavigationCtrlViewModel.Unregister<INavigationCtrlViewModel>();
			}
			
			if (SmartModeCtrlViewModel != null)
			{
				SmartModeCtrlViewModel.Unregister<ISmartFolderCtrlViewModel>();
			}
			
			if (ObjectsBrowsingViewModel != null)
			{
				ObjectsBrowsingViewModel.Unregister<IObjectsBrowsingViewModel>();
			}
			
			if (SortByCtrlViewModel != null)
			{
				SortByCtrlViewModel.Unregister<ISortByCtrlViewModel>();
			}
			
			if (ArrangeByCtrlViewModel != null)
			{
				ArrangeByCtrlViewModel.Unregister<IArrangeByCtrlViewModel>();
			}
			
			if (ViewStyleCtrlViewModel != null)
			{
				ViewStyleCtrlViewModel.Unregister<IViewStyleCtrlViewModel>();
			}

			if (SearchCtrlViewModel != null)
			{
				SearchCtrlViewModel.Unregister<ISearchCtrlViewModel>();
			}
			
			// The context menu belongs to the browser, so it is unregistered here before the
			// browser reference is cleared below.
			if (ObjectsBrowsingViewModel != null)
			{
				if (ObjectsBrowsingViewModel.ContextMenuViewModel != null)
				{
					ObjectsBrowsingViewModel.ContextMenuViewModel.Unregister<IApplicationMenuItemViewModel>();
				}
			}

			if (PathCtrlViewModel != null)
			{
				PathCtrlViewModel.Unregister<IPathCtrlViewModel>();
			}

			NavigationCtrlViewModel = null;
			SmartModeCtrlViewModel = null;
			
			if (ObjectsBrowsingViewModel != null)
			{
				ObjectsBrowsingViewModel.ContextMenuViewModel = null;
				ObjectsBrowsingViewModel = null;
			}
			
			SortByCtrlViewModel = null;
			ArrangeByCtrlViewModel = null;
			ViewStyleCtrlViewModel = null;
			SearchCtrlViewModel = null;
			PathCtrlViewModel = null;
		}

		protected override void OnWindowIdSet()
		{
			base.OnWindowIdSet();
		}

		#endregion

		#region Initialization

		/// <summary>
		/// Populates the child view models.
		/// </summary>
		private void PopulateChildViewModels()
		{
			// Without an injected locator, the application-wide one is used.
			if (_locator == null)
			{
				_locator = ViewModelLocator.WorkstationServiceLocator;
			}

			NavigationCtrlViewModel = _locator.GetInstance<INavigationCtrlViewModel>(WindowId);
			NavigationCtrlViewModel.WindowId = WindowId;
			
			ObjectsBrowsingViewModel = _locator.GetInstance<IObjectsBrowsingViewModel>(WindowId);
			ObjectsBrowsingViewModel.WindowId = WindowId;
			// initialize menu and close button in OpenFile-Window
			ObjectsBrowsingViewModel.ContextMenuViewModel = _locator.GetInstance<IApplicationMenuItemViewModel>(WindowId);
			ObjectsBrowsingViewModel.ContextMenuViewModel.WindowId = WindowId;
			// The browser uses the same command as the dialog, so closing from the browser
			// observes CanCloseDialog.
			ObjectsBrowsingViewModel.CloseDialogCommand = CloseDialogCommand;
			ArrangeByCtrlViewModel = _locator.GetInstance<IArrangeByCtrlViewModel>(WindowId);
			ArrangeByCtrlViewModel.WindowId = WindowId;
			
			SortByCtrlViewModel = _locator.GetInstance<ISortByCtrlViewModel>(WindowId);
			SortByCtrlViewModel.WindowId = WindowId;
			
			ViewStyleCtrlViewModel = _locator.GetInstance<IViewStyleCtrlViewModel>(WindowId);
			ViewStyleCtrlViewModel.WindowId = WindowId;
			
			SearchCtrlViewModel = _locator.GetInstance<ISearchCtrlViewModel>(WindowId);
			SearchCtrlViewModel.WindowId = WindowId;
			
			SmartModeCtrlViewModel = _locator.GetInstance<ISmartFolderCtrlViewModel>(WindowId);
			SmartModeCtrlViewModel.WindowId = WindowId;
			
			PathCtrlViewModel = _locator.GetInstance<IPathCtrlViewModel>(WindowId);
			PathCtrlViewModel.WindowId = WindowId;
			// The window's DataContext is set before Initialize, so its bindings are told that
			// the child view models now exist.
			RaisePropertyChanged(string.Empty);
		}

        #endregion

        #region Messaging

        private void HandleUIChangedMsg(MainViewModelStatusChangedMsg msg)
        {
            // This runs before the sender check, so the OK button is re-evaluated even for
            // messages this instance sent itself.
            CloseDialogCommand.RaiseCanExecuteChanged();
            
            if ((msg == null) || (msg.Sender == this))
            {
                return;
            }
            switch (msg.ChangedUIElement)
            {
                case ChangedStatusElement.SmartFolder:
                    // A smart-folder change from another view model moves the dialog between
                    // folder and smart mode through the private setter, which raises ViewMode but
                    // sends nothing back.
                    SmartFolder = (Enums.SmartFolder)msg.NewValue;
                    break;
                case ChangedStatusElement.ParentBrowsingNode:
                    ParentBrowsingNode = msg.NewValue as IWorkstationObject;
                    IsCertifyEnabled = ShouldEnableCertify(ParentBrowsingNode);
                    break;
                case ChangedStatusElement.MultipleUI:
                    var newValue = msg.NewValue as MainViewModelStatus;
                    if (newValue != null)
                    {
                        // The field is written directly instead of through ParentBrowsingNode, so
                        // a bulk status change does not start a child fetch or a second command
                        // refresh here.
                        _parentBrowsingNode = newValue.ParentBrowsingNode;
                        SmartFolder = newValue.BrowseObjectKey;
                        IsCertifyEnabled = ShouldEnableCertify(ParentBrowsingNode);
                    }
                    break;
            }
        }

        private static bool ShouldEnableCertify(IWorkstationObject parentBrowsingNode)
        {
            // Environments and projects are browsing roots and are never certifiable targets.
            // Turning certify off here also clears WillBeCertified.
            if (parentBrowsingNode is RestEnvironment || parentBrowsingNode is RestProject)
            {
                return false;
            }


            return UpdateBasedOnPermissibleAction(parentBrowsingNode, PermissibleActions.Certify); ;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the view mode.
        /// </summary>
        /// <value>
        /// The view mode.
        /// </value>
        public int ViewMode
	    {
            get { return (int) _viewMode; }
            set { 
                var newValue = (Enums.ViewMode) value;
                if (_viewMode == newValue)
                {
                    return;
                }
                // The message carries old and new values. Entering folder mode reports the current
                // smart folder as the old value. Leaving folder mode reports the remembered smart
                // folder as the new one, so the previous smart view comes back.
                if (newValue == Enums.ViewMode.FolderMode)
                {
                    Messenger.Default.Send(
                        new MainViewModelStatusChangedMsg(ChangedStatusElement.SmartFolder, SmartFolder, Enums.SmartFolder.Folder) { Sender = this }, WindowId);
                }
                else
                {
                    Messenger.Default.Send(
                        new MainViewModelStatusChangedMsg(ChangedStatusElement.SmartFolder, Enums.SmartFolder.Folder, SmartFolder) { Sender = this }, WindowId);
                }
                _viewMode = newValue;
                RaisePropertyChanged("ViewMode");
            }
	    }

        /// <summary>
        /// Gets or sets the browse object key.
        /// </summary>
        /// <value>The browse object key.</value>
	    private Enums.SmartFolder SmartFolder
	    {
            get { return _smartFolder; }
            set
            {
                // Folder is a mode marker rather than a smart folder, so it switches to folder
                // mode and is not stored.
                var mode = Enums.ViewMode.SmartMode;
                if (value == Enums.SmartFolder.Folder)
                {
                    mode = Enums.ViewMode.FolderMode;
                }
                else
                {
                    _smartFolder = value;
                }
                // Entering folder mode resets the stored smart folder to Dossiers, the one the
                // ViewMode setter reports when it leaves folder mode; a smart folder assigned above
                // is kept.
                if (_viewMode != mode)
                {
                    if (mode == Enums.ViewMode.FolderMode)
                    {
                        _smartFolder = Enums.SmartFolder.Dossiers;
                    }
                    _viewMode = mode;
                    RaisePropertyChanged("ViewMode");
                }
            }
	    }

	    public IReadOnlyList<IWorkstationEnvironment> Environments
	    {
            get { return _environments; }
	    }

        /// <summary>
        /// Gets or sets the Project.
        /// </summary>
	    public RestProject Project
	    {
            get { return _project; }
            private set
            {
                _project = value;
            }
	    }

        /// <summary>
        /// Gets or sets the Title.
        /// </summary>
        /// <value>The Title.</value>
	    public string Title
	    {
	        get { return _title; }
	        set
	        {
                _title = value;
                RaisePropertyChanged("Title");
	        }
	    }

        /// <summary>
        /// Gets or sets the parent browsing node.
        /// </summary>
        /// <value>
        /// The parent browsing node.
        /// </value>
        public IWorkstationObject ParentBrowsingNode
	    {
            // Before the first change message, the node comes from the browsing view model. After
            // one, the cached field wins even if the browser moves on.
            get { return _parentBrowsingNode ?? ObjectsBrowsingViewModel?.ParentBrowsingNode; }
            private set
            {
                _parentBrowsingNode = value;
                // The fetch is fire-and-forget, so the setter returns before the children arrive.
                LoadChildren(_parentBrowsingNode).RunAsyncNoAwait();
                CloseDialogCommand.RaiseCanExecuteChanged();
            }
	    }

        /// <summary>
        /// Loads the children of the given container when they have not been fetched yet.
        /// </summary>
        /// <param name="parentBrowsingNode">The parent browsing node.</param>
        private async Task LoadChildren(IWorkstationObject parentBrowsingNode)
        {
            var restParent = parentBrowsingNode as IRestContainer;
            // Children are fetched only for an empty rest container, so already populated
            // containers are not re-queried. On failure the error is logged and the children stay
            // empty.
            if (restParent != null && restParent.Children.IsEmpty())
            {
                try
                {
                    restParent.Children = await _browsingRestObjectService.FetchContentOfRestContainer(restParent);
                }
                catch (Exception ex)
                {
                    _logger.ErrorFormat("Error while trying to get the child objects from parent {0} container.", ex, parentBrowsingNode?.Name);
                }
            }
        }

	    public List<IWorkstationObject> SelectedObjects
	    {
            // After GenerateResultFromSubViewModel or a local insert, the cached list is returned,
            // so later browser selection changes are not reflected.
            get { return _selectedObjects ?? ObjectsBrowsingViewModel?.SelectedObjects?.Select(p => p.DataItem).ToList(); }
	    }

        /// <summary>
        /// Gets or sets the file name.
        /// </summary>
        /// <value>The file name.</value>
	    public string FileName
	    {
            get { return fileName; }
            set
            {
                fileName = value;
                RaisePropertyChanged("FileName");
            }
	    }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can save to local.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can save to local; otherwise, <c>false</c>.
        /// </value>
	    public bool CanSaveToLocal
	    {
            get
            {
                return _canSaveToLocal;
            }
            set
            {
                _canSaveToLocal = value;
                RaisePropertyChanged("CanSaveToLocal");
            }
	    }

        /// <summary>
        /// Gets or sets a value indicating whether it is live dossier modified.
        /// </summary>
        /// <value>
        /// <c>true</c> if it is live dossier modified; otherwise, <c>false</c>.
        /// </value>
	    public bool IsLiveDossierModified
	    {
		    get { return _isLiveDossierModified; }
		    set {
			    _isLiveDossierModified = value;
                RaisePropertyChanged("IsLiveDossierModified");
		    }
	    }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can insert from local.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can insert from local; otherwise, <c>false</c>.
        /// </value>
	    public bool CanInsertFromLocal
	    {
            get
            {
                return _canInsertFromLocal;
            }
            set
            {
                _canInsertFromLocal = value;
                RaisePropertyChanged("CanInsertFromLocal");
            }
	    }

        /// <summary>
        /// Gets or sets a value indicating whether this instance smart mode is visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance smart mode is visible; otherwise, <c>false</c>.
        /// </value>
	    public bool IsSmartModeVisible
	    {
            get
            {
                return _isSmartModeVisible;
            }
            set
            {
                _isSmartModeVisible = value;
                RaisePropertyChanged("IsSmartModeVisible");
            }
	    }

        /// <summary>
        /// Gets or sets the type of the file dialog.
        /// </summary>
        /// <value>
        /// The type of the file dialog.
        /// </value>
        public FileDialogType FileDialogType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the file name is shown.
        /// </summary>
        /// <value>
        /// <c>true</c> if the file name is shown; otherwise, <c>false</c>.
        /// </value>
	    public bool IsShowFileName
	    {
            get { return _isShowFileName; }
            set {
                _isShowFileName = value;
                RaisePropertyChanged("IsShowFileName");
            }
        }

	    public bool IsCertifyVisible
	    {
            get { return _isCertifyVisible; }
            set {
                _isCertifyVisible = value;
                RaisePropertyChanged("IsCertifyVisible");
            }
        }

        public bool IsCertifyEnabled
        {
            get { return _isCertifyEnabled; }
            set
            {
                _isCertifyEnabled = value;
                // Disabling certification always drops a pending certify choice, so a stale true
                // cannot survive a move to a folder that does not allow it.
                if (!_isCertifyEnabled)
                {
                    WillBeCertified = false;
                }
                RaisePropertyChanged("IsCertifyEnabled");
            }
        }

        public bool WillBeCertified
        {
            get { return _willBeCertified; }
            set
            {
                _willBeCertified = value;
                RaisePropertyChanged("WillBeCertified");
            }
        }

        public string CustomizeButtonCaption
        {
            get { return _customizeButtonCaption; }
            set
            {
                // Blank captions are ignored, so the default save text set in the constructor
                // stays.
                if (String.IsNullOrWhiteSpace(value))
                {
                    return;
                }
                _customizeButtonCaption = value;
                RaisePropertyChanged("CustomizeButtonCaption");
            }
        } 

        public string CustomBottomPanelText
        {
            get { return _customBottomPanelText; }
            set
            {
                // Blank text is ignored, keeping the previous panel text.
                if (String.IsNullOrWhiteSpace(value))
                {
                    return;
                }
                _customBottomPanelText = value;
                RaisePropertyChanged("CustomBottomPanelText");
            }
        }

	    public MainViewModelStatus DialogWindowStatus
	    {
            get
            {
                // The status is created once with folder browsing arranged by environment. Every
                // later read reapplies the saved sort, arrange and last-container settings on top
                // of it.
                if (_dialogWindowStatus == null)
                {
                    _dialogWindowStatus = new MainViewModelStatus
                    {
                        BrowseObjectKey = Enums.SmartFolder.Folder,
                        ArrangeBy = ArrangeBy.ByEnvironment
                    };
                }
                if (_saveFileDialogSetting?.IsInitialized == true)
                {
                    _dialogWindowStatus.SortBy = _saveFileDialogSetting.SortBy.Sort;
                    _dialogWindowStatus.IsAscending = _saveFileDialogSetting.SortBy.IsAscending;
                    _dialogWindowStatus.ArrangeBy = _saveFileDialogSetting.ArrangeBy;
                    // The last container is remembered per project id. With no Project, the lookup
                    // key is null.
                    var lastContainer = _saveFileDialogSetting.GetInitialDictionary(Project?.UniqueId);
                    var lastProject = lastContainer?.Project;
                    // A remembered container is restored only when it has no project, belongs to
                    // the local project, or its project is a child of one of the listed rest
                    // environments. Otherwise the dialog would open inside a project that is not
                    // shown.
                    if (lastProject == null || lastProject is LocalProject
                        || Environments.Any(e => (e as RestEnvironment)?.Children?.Exists(p => p.UniqueId == lastProject?.UniqueId) == true))
                    {
                        _dialogWindowStatus.ParentBrowsingNode = lastContainer;
                    }
                }
                return _dialogWindowStatus;
            }
            set
            {
                // Assignments are ignored unless a settings object exists and is not yet
                // initialized, because the getter would overwrite them from settings anyway. A
                // null settings object also makes this false.
                if (_saveFileDialogSetting?.IsInitialized == false)
                {
                    // The change is broadcast as transient only when it replaces an existing
                    // status. The first assignment just stores it.
                    if (_dialogWindowStatus != null && value != null)
                    {
                        Messenger.Default.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.MultipleUI, null, value) { IsTransient = true }, WindowId);
                    }
                    _dialogWindowStatus = value;
                }
            }
	    }

        /// <summary>
        /// Gets a value indicating whether any rest environment available.
        /// </summary>
        /// <value>
        /// <c>true</c> if any rest environment available; otherwise, <c>false</c>.
        /// </value>
	    public bool AnyRestEnvironmentAvailable
	    {
            get { return _environments.Any(e => ((e as RestEnvironment)?.Status == ConnectionStatus.Connected)); }
	    }

        /// <summary>
        /// Determines whether [is insert option visible].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is insert option visible]; otherwise, <c>false</c>.
        /// </value>
        public bool IsPromptOptionVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [should update environments].
        /// </summary>
        /// <value>
        /// <c>true</c> if [should update environments]; otherwise, <c>false</c>.
        /// </value>
        public bool ShouldUpdateEnvironments { get; set; } = true;

        /// <summary>
        /// Gets the insert option.
        /// </summary>
        /// <value>
        /// The insert option.
        /// </value>
        public PromptOption PromptOption
        {
            get
            {
                // A hidden prompt option always yields show-and-discard. The two flags below only
                // matter when the option is visible.
                if (!IsPromptOptionVisible)
                {
                    return PromptOption.ShowPromptAndDiscardCurrentAnswers;
                }
                if (ShouldDisplayPrompt)
                {
                    return !ShouldUseCurrentAnswers
                        ? PromptOption.ShowPromptAndDiscardCurrentAnswers
                        : PromptOption.ShowPromptAndUseCurrentAnswers;
                }
                // Example: visible, ShouldDisplayPrompt false gives HidePromptAndUseCurrentAnswers
                // regardless of ShouldUseCurrentAnswers.
                return PromptOption.HidePromptAndUseCurrentAnswers;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the prompt should be displayed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance should to prompt; otherwise, <c>false</c>.
        /// </value>
        public bool ShouldDisplayPrompt { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether the current answers should be used.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the current answers should be used; otherwise, <c>false</c>.
        /// </value>
        public bool ShouldUseCurrentAnswers { get; set; } = true;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Workstation.ViewModel.SaveFileDialogViewModel" /> class.
        /// </summary>
	    public SaveFileDialogViewModel(IDefaultFolderPathSetting defaultFolderPathService, ISaveFileDialogSetting saveFileDialogSetting, IDefaultSaveFileDialogStatusData defaultSaveFileDialogStatusData, ILocalizedConstantsService localizedConstantsService, IBrowsingRestObjectService browsingRestObjectService)
        {
            _defaultFolderPathService = defaultFolderPathService;
            _saveFileDialogSetting = saveFileDialogSetting;
            _defaultSaveFileDialogStatusData = defaultSaveFileDialogStatusData;
            _localizedConstantsService = localizedConstantsService;
	        _customizeButtonCaption = _localizedConstantsService.SaveText;
            _browsingRestObjectService = browsingRestObjectService;
        }

        #endregion

        #region Content Generation

        public async Task Initialize(IReadOnlyList<IWorkstationEnvironment> environments, IWorkstationObject originalObject, OperationAuthorization operationAuthorization = OperationAuthorization.SaveFileDialogAuthorization )
        {
            // populate child view models for initialization
            PopulateChildViewModels();
            PopulateAvailableEnvironmentsForObject(environments, originalObject, operationAuthorization);
            // With nothing saved yet, the current sort, arrange and container go into settings
            // before the initial status is read; saved ones are kept for the getter to read.
            if (_saveFileDialogSetting?.IsInitialized != true)
            {
                SaveSettings();
            }
            MainViewModelStatus newStatus = await GetInitialMainViewModelStatus(originalObject, operationAuthorization);
            // initialize child view models
            await InitializeChildViewModels(operationAuthorization, newStatus);
            // Unregistering first keeps a repeated Initialize from attaching the handler twice.
            // Registering only after the child view models are set up means their initial status
            // messages do not reach this handler.
            Messenger.Default.Unregister<MainViewModelStatusChangedMsg>(this);
            Messenger.Default.Register<MainViewModelStatusChangedMsg>(this, WindowId, HandleUIChangedMsg);
            Messenger.Default.Register<BrowsingSelectionChangedMsg>(this, WindowId, msg => UpdateSelectionInfo(msg.SelectedObject));
        }

        /// <summary>
        /// Populates the available environments for object.
        /// </summary>
        /// <param name="environments">The environments.</param>
        /// <param name="originalObject">The original object.</param>
        private void PopulateAvailableEnvironmentsForObject(IReadOnlyList<IWorkstationEnvironment> environments, IWorkstationObject originalObject, OperationAuthorization operationAuthorization)
        {
			RestObject restObject = originalObject as RestObject;
			// An existing project as the original object limits browsing to a fresh environment
			// holding only that project.
			if (originalObject is RestProject)
			{
				Project = originalObject as RestProject;
				RestEnvironment environment = new RestEnvironment(Project.Environment.EnvironmentDTO);
				environment.Children.Add(Project);
				_environments.Add(environment);
                return;
			}
            if (restObject == null)
            {
                if (environments != null)
                {
                    // Local environments are listed only for insert. Saving goes to the server or
                    // through SaveToLocalCommand.
                    if (operationAuthorization == OperationAuthorization.InsertFileDialogAuthorization)
                    {
                        _environments.AddRange(environments);
                    }
                    else
                    {
                        _environments.AddRange(environments.Where(p => !(p is LocalEnvironment)));
                    }
                }
            }
            else
            {
                // A rest object likewise restricts the tree to its own project inside a new
                // environment wrapper.
                RestProject project = restObject.Project;
                Project = project;
                RestEnvironment environment = new RestEnvironment(Project.EnvironmentDTO);
                environment.Children.Add(project);
                _environments.Add(environment);
            }
        }

        /// <summary>
        /// init the new window status
        /// </summary>
        private async Task<MainViewModelStatus> GetInitialMainViewModelStatus(IWorkstationObject wsObject, OperationAuthorization operationAuthorization)
        {
            // This is the shared DialogWindowStatus instance, so the changes below also change
            // what the property returns.
            MainViewModelStatus newStatus = DialogWindowStatus;
            newStatus.WindowContext = operationAuthorization;
            if (wsObject is RestObject)
            {
                var restObject = wsObject as RestObject;
                try
                {
                    // The parent lookup runs only when ancestors are known. A failed lookup is
                    // logged and the saved container is kept.
                    if (restObject.DecodedAncestors != null)
                    {
                        IRestContainer restObjectParent = await _browsingRestObjectService.FindParentContainer(restObject);
                        if (restObjectParent != null)
                        {
                            newStatus.ParentBrowsingNode = restObjectParent;
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error($"Try to get parent containers for {restObject.Name} but failed.", ex);
                }
            }
            return newStatus;
        }

        /// <summary>
        /// Populate the content and set initial value for child view model
        /// </summary>
        /// <param name="operationAuthorization">OperationAuthorization</param>
        /// <param name="status">MainViewModelStatus</param>
        private async Task InitializeChildViewModels(OperationAuthorization operationAuthorization, MainViewModelStatus status)
        {
            if (ObjectsBrowsingViewModel != null)
            {
                // An explicit predicate takes priority over the default one from the status data.
                ObjectsBrowsingViewModel.CanBeDisplayedPredicate = CanBeDisplayedPredicate ?? _defaultSaveFileDialogStatusData?.CanBeDisplayedPredicate;
                // With a fixed project, the environment list must not be refreshed, or the
                // single-project tree would be replaced.
                if (Project != null)
                {
                    ShouldUpdateEnvironments = false;
                }
                this.ObjectsBrowsingViewModel.ShouldUpdateEnvironments = ShouldUpdateEnvironments;

                // The browser status is awaited first so the other controls initialise against the
                // loaded environments.
                await ObjectsBrowsingViewModel.SetInitialStatus(Environments, status, operationAuthorization);
                ArrangeByCtrlViewModel.Initialize(status);
                SortByCtrlViewModel.Initialize(status);
                SmartModeCtrlViewModel.Initialize(status.BrowseObjectKey, false, FileDialogType);
                ObjectsBrowsingViewModel.ContextMenuViewModel.Initialize(status);
                NavigationCtrlViewModel.Initialize(status);
                ViewStyleCtrlViewModel.Initialize(status);
                SearchCtrlViewModel.Initialize(status);
                PathCtrlViewModel.Initialize(status, FileDialogType);
                // The mode is applied after the smart-mode control is initialised with the same
                // key, keeping both in step.
                SmartFolder = status.BrowseObjectKey;
				IsCertifyEnabled = ShouldEnableCertify(ParentBrowsingNode);
			}
        }

        #endregion

        #region Internal Methods

        public void GenerateResultFromSubViewModel()
        {
            // The folder and selection are frozen here. Values already set, for example by a local
            // file callback, are kept.
            _parentBrowsingNode = _parentBrowsingNode ?? ObjectsBrowsingViewModel?.ParentBrowsingNode;// Get the selected folder
            _selectedObjects = _selectedObjects ?? ObjectsBrowsingViewModel?.SelectedObjects.Select(p => p.DataItem).ToList();
            SaveSettings();
		}

        /// <summary>
        /// Saves the settings.
        /// </summary>
	    private void SaveSettings()
        {
            if (_saveFileDialogSetting != null && SortByCtrlViewModel != null && ArrangeByCtrlViewModel != null)
            {
                _saveFileDialogSetting.SortBy = new SortByOrder(SortByCtrlViewModel.SortBy, SortByCtrlViewModel.IsAscending);
                _saveFileDialogSetting.ArrangeBy = ArrangeByCtrlViewModel.ArrangeBy;
                var projectId = Project?.UniqueId;
                // Without a project, the id and Project come from the chosen folder's project. For
                // a folder outside any rest project, Project becomes null.
                if (string.IsNullOrEmpty(projectId))
                {
                    projectId = _parentBrowsingNode?.Project?.UniqueId;
                    Project = _parentBrowsingNode?.Project as RestProject;
                }
                _saveFileDialogSetting.SetInitialDictionary(projectId, _parentBrowsingNode as IWorkstationContainer);
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Update selection information
        /// </summary>
        /// <param name="selectedObject">The selected object.</param>
        private void UpdateSelectionInfo(IWorkstationObject selectedObject)
        {
            if (selectedObject == null && !IsShowFileName)
            {
                FileName = null;
            }
            else if (selectedObject != null && !(selectedObject is RestEnvironment) && !(selectedObject is RestProject) && !(selectedObject is RestFolder))
            {
                FileName = selectedObject.Name;
            }
            CloseDialogCommand.RaiseCanExecuteChanged();
        }

	    /// <summary>
        /// Gets the focus on SearchBox Command.
        /// </summary>
        /// <value>The SearchBox focus Command.</value>
        public RelayCommand SearchBoxFocusCommand
	    {
	        get
	        {
                return SearchCtrlViewModel?.FocusCommand;
	        }
	    }

        /// <summary>
        /// Gets the save to local command.
        /// </summary>
        /// <value>The save to local command.</value>
		public RelayCommand SaveToLocalCommand
		{
			get
			{
				return _saveToLocalCommand ?? (_saveToLocalCommand = new RelayCommand(() =>
				{
					// The path is joined with '/'. A null FileName leaves just the folder followed
					// by a trailing slash.
					string defaultSaveFileName = string.Format("{0}/{1}", _defaultFolderPathService.GetDefaultDocumentFolder(), FileName);
					NotificationMessageAction<Uri> msg = new NotificationMessageAction<Uri>(this, DialogType.SaveDialog, defaultSaveFileName, SaveToLocalCallback);
					MessengerInstance.Send(msg, WindowId);
				}
					, () => CanSaveToLocal));
			}
		}

        /// <summary>
        /// Gets the insert from local command.
        /// </summary>
        /// <value>The insert from local command.</value>
		public RelayCommand InsertFromLocalCommand
		{
			get
			{
				return _insertFromLocalCommand ?? (_insertFromLocalCommand = new RelayCommand(() =>
				{
					string defaultSaveFileName = string.Format("{0}/{1}", _defaultFolderPathService.GetDefaultDocumentFolder(), FileName);
					NotificationMessageAction<Uri> msg = new NotificationMessageAction<Uri>(this, DialogType.InsertDialog, defaultSaveFileName, InsertFromLocalCallback);
					MessengerInstance.Send(msg, WindowId);
				}
					, () => CanInsertFromLocal));
			}
		}

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>The cancel command.</value>
		public RelayCommand CancelCommand
		{
			get
			{
				return _cancelCommand ?? (_cancelCommand = new RelayCommand(() =>
				{
					MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Cancel), WindowId);
				}));
			}
		}

        /// <summary>
        /// Gets the close dialog command.
        /// </summary>
        /// <value>The close dialog command.</value>
        public RelayCommand CloseDialogCommand
	    {
	        get
	        {
	            return _closeDialogCommand ?? (_closeDialogCommand = new RelayCommand(() =>
	            {
	                MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Close), WindowId);
                }, CanCloseDialog));
	        }
	    }

        /// <summary>
        /// Determines whether this instance is close dialog.
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance is close dialog; otherwise, <c>false</c>.
        /// </returns>
        private bool CanCloseDialog()
        {
            // Folder mode needs a real folder. No node or an environment root keeps OK disabled.
            if (ViewMode == (int)Enums.ViewMode.FolderMode)
            {
                if (ParentBrowsingNode == null || ParentBrowsingNode is IWorkstationEnvironment)
                {
                    return false;
                }
            }

            // we need to be able to insert into Dossier from the root of project
            if (FileDialogType != FileDialogType.InsertObject
                && FileDialogType != FileDialogType.InsertDataset
                && ParentBrowsingNode is IWorkstationProject)
            {
                return false;
            }

            // A caller-supplied rule gets the final veto and sees the current container and
            // selection.
            if (OKButtonEnablerFunc != null && !OKButtonEnablerFunc(ParentBrowsingNode as IWorkstationContainer, SelectedObjects))
            {
                return false;
            }
            return true;
        }

		public void SaveToLocalCallback(Uri obj)
		{
			FileName = obj.LocalPath;
		    // The parent switches to the local project, which also refreshes the OK button through
		    // the setter.
		    ParentBrowsingNode = LocalDataObjectHelper.GetLocalProject();
            // Remembering the chosen directory makes it the default for the next local dialog.
            _defaultFolderPathService.SaveDefaultFolderSettings(Path.GetDirectoryName(FileName));
        }
        #endregion

        #region Insert file methods

        public void InsertFromLocalCallback(Uri obj)
        {
            FileName = obj.LocalPath;
            LocalFileInfo localFileInfo = new LocalFileInfo(LocalDataObjectHelper.GetLocalProject(), obj.LocalPath);
            // An existing selection takes priority, so the local file is used only when nothing
            // was selected.
            _selectedObjects = _selectedObjects ?? new List<IWorkstationObject>() { localFileInfo };
            _defaultFolderPathService.SaveDefaultFolderSettings(Path.GetDirectoryName(FileName));
        }

        public Func<IWorkstationContainer, IEnumerable<IWorkstationObject>, bool> OKButtonEnablerFunc
        {
            get
            {
                return _okButtonEnablerFunc;
            }
            set
            {
                if (value == _okButtonEnablerFunc)
                {
                    return;
                }
                _okButtonEnablerFunc = value;
            }
        }

        public bool OverwritePrompt
        {
            get
            {
                return _overwritePrompt;
            }
            set
            {
                _overwritePrompt = value;
            }
        }

        public ClientObjectType OriginalClientObjectType
        {
            get
            {
                return _originalClientObjectType;
            }
            set
            {
                _originalClientObjectType = value;
            }
        }

        public Predicate<IWorkstationObject> CanBeDisplayedPredicate
        {
            get { return _canBeDisplayedPredicate; }
            set
            {
                _canBeDisplayedPredicate = value; 
                // The predicate is forwarded immediately once the browser exists. Before that,
                // InitializeChildViewModels picks it up.
                if (ObjectsBrowsingViewModel != null)
                {
                    ObjectsBrowsingViewModel.CanBeDisplayedPredicate = value;
                }
            }
        }

        public bool CanOverwrite { get; set; }

        public bool IsUniqueName(out bool shouldPromptToOverwrite)
        {
            shouldPromptToOverwrite = false;
            var selectedContainer = (IWorkstationContainer)ParentBrowsingNode;
            if (selectedContainer != null)
            {
                // Name matches are looked up across related types, so a clash with another type
                // still counts as a duplicate.
                var child = selectedContainer.GetChildByNameAndType(FileName, GetRelatedClientTypes(OriginalClientObjectType));
                if (child != null)
                {
                    // An overwrite prompt is offered only when the clashing item has exactly the
                    // original type. Example: saving a Dataset over a Cube of the same name is not
                    // unique and gives no prompt.
                    shouldPromptToOverwrite = child.WorkstationObjectType == OriginalClientObjectType;
                }
                return child == null;
            }
            // With no container chosen, the name is treated as unique.
            return true;
        }

        private List<ClientObjectType> GetRelatedClientTypes(ClientObjectType clientObjectType)
        {
            var types = new List<ClientObjectType>();
            // Dataset and Cube share one namespace, so each checks against both.
            if (clientObjectType == ClientObjectType.Dataset || clientObjectType == ClientObjectType.Cube)
            {
                // There Dataset and Cube are defined as the same type so need to check both of them when importing like when exporting
                types.Add(ClientObjectType.Dataset);
                types.Add(ClientObjectType.Cube);
            }
            else
            {
                types.Add(clientObjectType);
            }
            return types;
        }

        private static bool UpdateBasedOnPermissibleAction(IWorkstationObject selectedObject, PermissibleActions action)
        {
            return selectedObject.CanPerformAction(action);
        }

        #endregion
    }
}
