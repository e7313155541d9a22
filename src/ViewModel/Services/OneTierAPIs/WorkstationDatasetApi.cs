using System;
using System.Threading.Tasks;
using Common.Logging;
using Workstation.Model.Common;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO.Rest;
using Workstation.Model.Enums;
using Workstation.Model.Exceptions;
using Workstation.Model.Services;
using Workstation.ViewModel.Utils;
using Workstation_Integration;

namespace Workstation.ViewModel.Services.OneTierAPIs
{
    /// <summary>
    /// What the editor component's dataset (data import) window calls back into: it reports its
    /// window title, size, position and dossier through the properties, which the hosting view
    /// model re-raises to the window, and asks for project data, answered through the REST data
    /// services for the one project the dataset lives in.
    /// </summary>
    public class WorkstationDatasetApi : NotifyPropertyChangedBase, IWorkstationDatasetApi
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(WorkstationDatasetApi).FullName);

        private readonly IAPIDataServiceActions _apiServiceActions;
        private readonly string _windowId;
        private readonly RestProject _restProject;

        private IDossierEditor _datasetEditor;
        private string _title;
        private double _windowWidth = 1010;
        private double _windowContentHeight = 554;
        private double _windowLeft = 300;
        private double _windowTop = 300;

        public WorkstationDatasetApi(IAPIDataServiceActions apiServiceActions, IInfrastructureService infrastructureService, string windowId, RestProject restProject)
        {
            _apiServiceActions = apiServiceActions;
            _windowId = windowId;
            _restProject = restProject;
        }

        public IDossierEditor DatasetEditor
        {
            get { return _datasetEditor; }
            set { _datasetEditor = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// Null until the component names the window; the host then shows the dataset name.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { _title = value; RaisePropertyChanged(); }
        }

        public double WindowWidth
        {
            get { return _windowWidth; }
            set { _windowWidth = value; RaisePropertyChanged(); }
        }

        public double WindowContentHeight
        {
            get { return _windowContentHeight; }
            set { _windowContentHeight = value; RaisePropertyChanged(); }
        }

        public double WindowLeft
        {
            get { return _windowLeft; }
            set { _windowLeft = value; RaisePropertyChanged(); }
        }

        public double WindowTop
        {
            get { return _windowTop; }
            set { _windowTop = value; RaisePropertyChanged(); }
        }

        public Task<WorkstationResponse> GetProjectAccessToken(string projectId)
        {
            return Answer(projectId, "get project access token", async () => await _apiServiceActions.GetOnetierAccessToken(_restProject.EnvironmentDTO, _restProject.ProjectDTO));
        }

        public Task<WorkstationResponse> GetOnetierProjectInfo(string projectId)
        {
            return Answer(projectId, "get project info", async () => await _apiServiceActions.GetOnetierProjectInfo(_restProject.EnvironmentDTO, _restProject.ProjectDTO));
        }

        public Task<WorkstationResponse> GetSecurityFilter(string projectId, string options)
        {
            return Answer(projectId, "get security filter", async () => await _apiServiceActions.GetSecurityFilter(_restProject.EnvironmentDTO, _restProject.ProjectDTO, options));
        }

        public Task<WorkstationResponse> GetDFCSchema(string projectId)
        {
            return Answer(projectId, "get DFC schema", async () => await _apiServiceActions.GetDFCSchema(_restProject.EnvironmentDTO, _restProject.ProjectDTO));
        }

        public Task<WorkstationResponse> ExecuteDataset(string projectId, string base64EncodedData)
        {
            return Answer(projectId, "execute dataset", async () =>
            {
                if (string.IsNullOrEmpty(base64EncodedData))
                {
                    throw new ArgumentNullException("base64EncodedData");
                }
                return await _apiServiceActions.ExecuteOnetierDataset(_restProject.EnvironmentDTO, _restProject.ProjectDTO, base64EncodedData);
            });
        }

        /// <summary>
        /// Only the dataset's own project is served (another one is answered ProjectNotFound, as the
        /// dossier editor does). Failures go back inside the response rather than being thrown, so
        /// the component always gets a reply.
        /// </summary>
        private async Task<WorkstationResponse> Answer(string projectId, string action, Func<Task<JsonDataDTO>> request)
        {
            try
            {
                if (projectId != _restProject.Id)
                {
                    throw new InvalidDossierOperationException(DossierErrorCode.ProjectNotFound);
                }
                var data = await request();
                return WorkstationResponseHelpers.CreateResponse(data.Data);
            }
            catch (Exception ex)
            {
                _logger.Error(m => m("Try to {0} for dataset window {1} failed, ex: {2}", action, _windowId, ex.Message));
                return WorkstationResponseHelpers.CreateResponse(ex);
            }
        }
    }
}
