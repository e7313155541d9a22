/*
 * Opens a data-import window for creating or editing a REST dataset, and relays the window's
 * requests to the live data import service. Both public Initialize overloads resolve a RestProject
 * and a parent container DTO. The private Initialize then gathers the available environments,
 * fetches session tokens, builds a JSON option string and asks the single-instance host to create
 * the window around a new WorkstationDatasetApi. Title and window geometry read through that API
 * once it exists and fall back to local defaults before then, but their setters need it. Property
 * changes on the API are re-raised from this view model.
 */
namespace Workstation.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.ComponentModel;

    using Workstation.Model.Enums;
    using Workstation.Model.DTO;
    using Workstation.Model.Domain;
    using Workstation.Model.Domain.Local;
    using Workstation.Model.Domain.RestServer;
    using Workstation.Model.Services;
    using Workstation.Model.Extensions;
    using Workstation.Model.DTO.Rest;

    using Workstation.Utils;

    using Workstation_Integration;
    using Common.Logging;
    using Newtonsoft.Json;
    using Workstation.ViewModel.Services;
    using Workstation.Model.Services.Rest;
    using System.Windows.Interop;
    using Workstation.ViewModel.Utils;
    using Workstation.ViewModel.Enums;
    using Workstation.ViewModel.Services.OneTierAPIs;

    public class DatasetEditorViewModel: WorkstationViewModelBase, IDatasetRestApi
    {
        readonly IRestService _restService;
        readonly ILiveDataImportAdaptService _liveDataImportAdaptService;
        readonly IAPIDataServiceActions _apiDataServiceActions;

        private IOnetierSingleInstance _onetierSingleInstance;
        private WorkstationDatasetApi _workstationDatasetApi;
        private IInfrastructureService _infrastructureService;
        private RestProject _restProject;
        private IDatasetEditor _editorAPI;

        /// <summary>
        /// CurrentEnvironments starts empty and is filled later by Initialize. The messenger is
        /// taken from the infrastructure service.
        /// </summary>
        public DatasetEditorViewModel(ILiveDataImportAdaptService liveDataImportAdaptService, IRestService restService, IOnetierSingleInstance onetierInstance, IInfrastructureService infrastructureService, IAPIDataServiceActions apiDataServiceActions)
        {
            _restService = restService;
            _onetierSingleInstance = onetierInstance;
            _liveDataImportAdaptService = liveDataImportAdaptService;
            _apiDataServiceActions = apiDataServiceActions;

            MessengerInstance = infrastructureService.Messenger;
            CurrentEnvironments = new List<IWorkstationEnvironment>();
            this._infrastructureService = infrastructureService;
        }

        /// <summary>
        /// Edit path. It rejects null and local file objects, asks the REST object for its parent
        /// DTO and hands over to the private Initialize with the dataset's own name.
        /// </summary>
        public async Task<IDatasetEditor> Initialize(string parentWindowId, IWorkstationObject editingObject, DatasetWindowType type)
        {
            if (editingObject == null)
            {
                throw new ArgumentNullException("editingObject");
            }

            if (editingObject is ILocalFileInfo)
            {
                throw new ArgumentException("Currently, we don't support editing local dataset");
            }

            // Setting EditingDataObject here also sets _datasetName. Its being non-null later
            // selects the edit branch in GenerateDataImportParameter.
            EditingDataObject = editingObject;
            var restDataset = editingObject as RestObject;
            var parentDTO = await restDataset.GetParentDTO(_apiDataServiceActions);

            return Initialize(parentWindowId, restDataset.Project, parentDTO, restDataset.Name, type);
        }

        /// <summary>
        /// Create path. The container must be present and not a LocalProject. The project's own DTO
        /// becomes the parent, so the container id sent for a new dataset is the project id.
        /// </summary>
        public IDatasetEditor Initialize(string parentWindowId, IWorkstationContainer parentContainer, string datasetName, DatasetWindowType type)
        {
            if (parentContainer == null || parentContainer is LocalProject)
            {
                throw new ArgumentException("Currently, we only support create rest dataset, so parent container should be available rest container");
            }

            var restProject = (parentContainer as IRestContainer).Project as RestProject;

            return this.Initialize(parentWindowId, restProject, (IContainerDTO)restProject.ProjectDTO, datasetName, type);
        }

        /// <summary>
        /// Shared setup. It must run before SendAsync and before any setter of Title, DatasetEditor
        /// or the window geometry, because those use _restProject or _workstationDatasetApi.
        /// </summary>
        private IDatasetEditor Initialize(string parentWindowId, RestProject restProject, IContainerDTO parentContainerDTO, string datasetName, DatasetWindowType type)
        {
            ParentWindowId = parentWindowId;
            _datasetName = datasetName;
            _restProject = restProject;
            var environmentDTO = _restProject.EnvironmentDTO;
            // Only a null result is rejected; an empty collection passes through.
            IEnumerable<IWorkstationEnvironment> availableEnvironments = RestObjectEditorHelpers.GetAvailableEnvironments(restProject, null);
            if (availableEnvironments == null)
            {
                throw new ArgumentException("restProject");
            }

            // Environments are appended, so a second Initialize on the same instance adds to the
            // list rather than replacing it.
            CurrentEnvironments.AddRange(availableEnvironments);

            var oauthTokens = _restService.GetSessionTokens(environmentDTO);

            // new Uri throws when DossierServerURL is null or not a valid absolute URI, before any
            // window is created.
            var dossierServerURL = new Uri(environmentDTO.DossierServerURL);

            var parameter = GenerateDataImportParameter(parentContainerDTO.Id, _datasetName, oauthTokens, dossierServerURL, restProject, type);

            // The event is subscribed before CreateDataImportWindow runs, so changes the API
            // raises while the window is being created already reach this view model's bindings.
            _workstationDatasetApi = new WorkstationDatasetApi(_apiDataServiceActions, _infrastructureService, this.WindowId, restProject);
            _workstationDatasetApi.PropertyChanged += this.HandleDatasetAPIPropertyChanged;
            // This instance is passed as the IDatasetRestApi, which gives the window a route back
            // into SendAsync.
            EditorAPI = _onetierSingleInstance.CreateDataImportWindow(_workstationDatasetApi as IWorkstationDatasetApi, this, parameter);

            return EditorAPI;
        }

        /// <summary>
        /// Forwards each property name unchanged, so bindings to this view model's properties of
        /// the same name read the API's new value.
        /// </summary>
        private void HandleDatasetAPIPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            this.RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Builds the JSON option string handed to the import window. Only the create branch uses
        /// the server URL, tokens, project and dataset name; the edit branch reads everything from
        /// EditingDataObject.
        /// </summary>
        private string GenerateDataImportParameter(string parentContainerId, string datasetName, RestSecurityTokens secTokens,
                                                 Uri dossierServerURL, RestProject restProject, DatasetWindowType type)
        {
            var restServerUrl = dossierServerURL.AbsoluteUri;
            //Data import editor application will fail when the fragment is part of rest server url.
            if (!string.IsNullOrEmpty(dossierServerURL.Fragment))
            {
                restServerUrl = dossierServerURL.AbsoluteUri.Replace(dossierServerURL.Fragment, string.Empty);
            }

            restServerUrl = restServerUrl.AppendSlashIfNecessary();

            var optionJson = string.Empty;
            // Edit versus create depends only on whether EditingDataObject was set, which only the
            // object-based Initialize does.
            var isEditDataset = this.EditingDataObject != null;
            if (isEditDataset)
            {
                //Already have this dataset, so indicate this is an edit task & cancel task
                var restObject = this.EditingDataObject as RestObject;
                // Edit options identify the existing dataset by id, name and description and carry
                // no server URL or bearer token.
                optionJson = JsonConvert.SerializeObject(new
                {
                    isEdit = isEditDataset,
                    isQuitTaskOnClose = true,
                    datasetWindowType = type,
                    datasetId = restObject.Id,
                    datasetName = restObject.Name,
                    datasetDescription = restObject.Description,
                    containerId = parentContainerId, //Hint: Here is folder id instead of project id
                    isEditFromWorkstation = true,
                });
            }
            else
            {
                // Create options use the same base URL for both the admin URL and the API URL,
                // pass the authentication token as bearer token, and fix datasetFolderName to
                // Shared Reports.
                optionJson = JsonConvert.SerializeObject(new
                {
                    isEdit = isEditDataset,
                    isQuitTaskOnClose = true,
                    restParameter = new
                    {
                        serverAdminUrl = restServerUrl,
                        baseRestApiUrl = restServerUrl,
                        bearerToken = secTokens.AuthenticationToken, //Hint: auth token
                        projectId = restProject.Id,
                        containerId = parentContainerId, //Hint: Here is project id instead of folder id
                        datasetName = datasetName,
                        datasetFolderName = "Shared Reports"
                    }
                });
            }

            return optionJson;
        }

        #region Override

        /// <summary>
        /// Only the single-instance reference is dropped; the dataset API and its PropertyChanged
        /// subscription remain.
        /// </summary>
        protected override void OnViewModelUnregistered(string windowId)
        {
            _onetierSingleInstance = null;
        }

        #endregion

        #region IDataSetRestAPI Property

        public IDatasetEditor EditorAPI
        {
            get
            {
                return _editorAPI;
            }

            set
            {
                _editorAPI = value;
            }
        }

        /// <summary>
        /// Reads null until Initialize has created the dataset API. The setter needs that API to
        /// exist.
        /// </summary>
        public IDossierEditor DatasetEditor
        {
            get
            {
                return this._workstationDatasetApi?.DatasetEditor;
            }

            set
            {
                this._workstationDatasetApi.DatasetEditor = value;
                this.RaisePropertyChanged("DatasetEditor");
            }
        }

        /// <summary>
        /// Filled by Initialize from the environments available to the project.
        /// </summary>
        public List<IWorkstationEnvironment> CurrentEnvironments { get; private set; }

        public string ParentWindowId { get; set; }

        private IWorkstationObject _editingDataObject;

        public IWorkstationObject EditingDataObject
        {
            get { return _editingDataObject; }
            // Also overwrites _datasetName with the object's name, or with null, and raises Title,
            // because Title falls back to that name until the API exists.
            private set
            {
                _editingDataObject = value;
                _datasetName = (value != null) ? value.Name : null;
                this.RaisePropertyChanged("Title");
            }
        }

        private string _datasetName = string.Empty;

        public string Title
        {
            // Falls back to the dataset name before Initialize, or while the API's Title is null.
            get { return _workstationDatasetApi?.Title ?? _datasetName; }
            set
            {
                this._workstationDatasetApi.Title = value;
                this.RaisePropertyChanged("Title");
            }
        }

        /// <summary>
        /// Default width used only until the dataset API exists; after that the API's value is
        /// returned.
        /// </summary>
        private double _width = 1010;

        public double WindowWidth
        {
            get { return _workstationDatasetApi?.WindowWidth ?? _width; }
            set
            {
                // Compares against the effective width, so assigning the current value changes
                // nothing and raises no event. Any different value needs the API to exist.
                if (WindowWidth == value)
                {
                    return;
                }

                this._workstationDatasetApi.WindowWidth = value;
                this.RaisePropertyChanged("WindowWidth");
            }
        }

        /// <summary>
        /// Default content height used only until the dataset API exists.
        /// </summary>
        private double _contentHeight = 554;

        public double WindowContentHeight
        {
            get { return _workstationDatasetApi?.WindowContentHeight ?? _contentHeight; }
            set
            {
                // Same equality short-circuit as WindowWidth.
                if (WindowContentHeight == value)
                {
                    return;
                }

                this._workstationDatasetApi.WindowContentHeight = value;
                this.RaisePropertyChanged("WindowContentHeight");
            }
        }

        /// <summary>
        /// The left and top setters have no equality check, so every assignment writes through to
        /// the API and raises a change.
        /// </summary>
        private double _left = 300;

        public double WindowLeft
        {
            get { return _workstationDatasetApi?.WindowLeft ?? _left; }
            set
            {
                this._workstationDatasetApi.WindowLeft = value;
                this.RaisePropertyChanged("WindowLeft");
            }
        }

        private double _top = 300;

        public double WindowTop
        {
            get { return _workstationDatasetApi?.WindowTop ?? _top; }
            set
            {
                this._workstationDatasetApi.WindowTop = value;
                this.RaisePropertyChanged("WindowTop");
            }
        }

        #endregion

        #region IDatasetEditor implementation

        /// <summary>
        /// Handles a request from the import window. The body is read as a string dictionary, its
        /// taskId selects the manipulation type, and the service runs that type against the
        /// project's environment and DTO. Any exception, including a missing taskId, is logged at
        /// debug level and returned as an error response rather than thrown.
        /// </summary>
        public async Task<WorkstationResponse> SendAsync(string requestBody, string taskId = null)
        {
            try
            {
                var dataDTO = new JsonDataDTO<Dictionary<string, string>>() { Data = requestBody };
                var messageDict = dataDTO.Instance;
                if (!messageDict.ContainsKey("taskId"))
                {
                    throw new ArgumentException("Task id is missed in request", "requestBody");
                }

                var manipulationType = _liveDataImportAdaptService.GetManipulationType(messageDict["taskId"]);
                var resultMessage = await _liveDataImportAdaptService.SendTask(manipulationType, _restProject.EnvironmentDTO, _restProject.ProjectDTO, dataDTO);

                return WorkstationResponseHelpers.CreateResponse(resultMessage);
            }
            catch (Exception e)
            {
                _logger.Debug(m => m("{0}, ex: {1}", Constants.DO_MANIPULATION_FAILED, e.Message));
                return WorkstationResponseHelpers.CreateResponse(e);
            }
        }

        #endregion
    }
}
