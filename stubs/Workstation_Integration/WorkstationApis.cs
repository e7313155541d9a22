// Stand-in for the companion editor component: the callback interfaces the program implements for it.
using System.Threading.Tasks;

namespace Workstation_Integration
{
    public interface IWorkstationApi
    {
        IDossierEditor EditorAPI { get; set; }

        string Title { get; }

        bool IsLoadingDesktopEditor { get; set; }

        void SetDesktopEditor(IDossierEditor editorApi);

        void UpdateBrowserStatus(bool isLoading = true);

        void SetDossierEditorStatus(DossierEditorStatus newStatus);

        void ShowBusy(bool isBusy);

        bool IsDeveloperMode();

        Task<WorkstationResponse> OpenSelectDatasetWindow();

        IWorkstationDatasetApi GetDatasetApi();

        Task<WorkstationResponse> GetColorPaletteList();
    }

    public interface IWorkstationDossierApi : IWorkstationApi
    {
        Task<bool> Save();

        Task<bool> SaveAs(string suggestName = "");

        bool AnyEnvironmentConnected();

        void SetIsConfigMode(bool isConfigMode);

        void InsertDatasetsToLiveDossier();

        void CloseWindow(bool shouldForceClose = true);

        int GetACG();

        string GetServerVersion();
    }

    public interface IDossierRestApi
    {
        DossierEditorStatus DossierEditorStatus { get; }

        Task<WorkstationResponse> SendAsync(string requestBody, string taskId);

        Task<WorkstationResponse> GetPdfBinary(string nodeKey, string options);

        Task<WorkstationResponse> GetCSVBinary(string nodeKey, string options);

        string GetDossierServerURL();

        Task<WorkstationResponse> GetDossierCustomVisList();

        Task<WorkstationResponse> GetColorPaletteList();

        Task<WorkstationResponse> GetProjectAccessToken(string projectId);

        Task<WorkstationResponse> GetOnetierProjectInfo(string projectId);

        Task<WorkstationResponse> GetSecurityFilter(string projectId, string options);

        Task<WorkstationResponse> GetDFCSchema(string projectId);

        Task<WorkstationResponse> ExecuteDataSet(string projectId, string base64EncodedData);

        Task<WorkstationResponse> ExecuteDataset(string projectId, string base64EncodedData);

        Task<WorkstationResponse> OpenDossier(string dossierId, bool isDossierLink, string requestBody);
    }

    public interface IDatasetRestApi
    {
        IDatasetEditor EditorAPI { get; set; }

        IDossierEditor DatasetEditor { get; set; }

        string ParentWindowId { get; set; }

        string Title { get; set; }

        double WindowWidth { get; set; }

        double WindowContentHeight { get; set; }

        double WindowLeft { get; set; }

        double WindowTop { get; set; }

        Task<WorkstationResponse> SendAsync(string requestBody, string taskId = null);
    }

    public interface IWorkstationDatasetApi
    {
        IDossierEditor DatasetEditor { get; set; }

        // The data import window's project-data requests, answered for the dataset's project.
        Task<WorkstationResponse> GetProjectAccessToken(string projectId);

        Task<WorkstationResponse> GetOnetierProjectInfo(string projectId);

        Task<WorkstationResponse> GetSecurityFilter(string projectId, string options);

        Task<WorkstationResponse> GetDFCSchema(string projectId);

        Task<WorkstationResponse> ExecuteDataset(string projectId, string base64EncodedData);

        string Title { get; set; }

        double WindowWidth { get; set; }

        double WindowContentHeight { get; set; }

        double WindowLeft { get; set; }

        double WindowTop { get; set; }
    }
}
