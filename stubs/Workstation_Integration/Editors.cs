// Stand-in for the companion editor component: the editors, menus and the factory the program uses.
using System.Collections.Generic;
using System.Windows.Forms;

namespace Workstation_Integration
{
    public interface IOnetierEditor
    {
        Form GetForm();

        void ShowForm();
    }

    public interface IDatasetEditor : IOnetierEditor
    {
    }

    public interface IVisulizationEditor : IOnetierEditor
    {
    }

    public interface IDossierEditor : IOnetierEditor
    {
        void ReloadWindow(string data, bool isJsonData);

        void InsertDossier(Dictionary<string, int> objects);

        void InsertDossier(int objectType, string binary);

        string GetDossierBinary(string name, bool isForServer);

        bool SaveDossier(string fileName, bool isForServer);

        void DoSaveLogic(bool isSaveAs, bool closeAfterSave);

        void RecordSaveStatus();

        bool IsDossierChanged();

        bool GetDossierStatusBeforeSaveAs();

        bool HasPrompt();

        bool IsDatasetHasRecursiveAttribute();

        void ShowBusy(bool isBusy);

        void ShowImportDataWindow();

        void AddDatasetMenuItemAction();

        void ShowReportEditor();

        void HideAddDataTooltip();

        IDesktopMenu GetMenuItem(DesktopMenus menu);

        IEnumerable<IDesktopMenu> GetMenuItems(DesktopMenus menu);
    }

    public interface IDesktopMenu
    {
        string Text { get; }

        bool Enabled { get; }

        bool Checked { get; }

        bool Visible { get; }

        string ColorRGB { get; }

        void PerformClick();
    }

    public interface IOnetierSingleInstance
    {
        void PreInitOneTier();

        IDossierEditor CreateDashboardWindow(IWorkstationDossierApi dossierApi, IDossierRestApi restApi, bool isServerDossier, DossierEditorStatus status, string filePath = null);

        IDossierEditor CreateLiveDossierWindow(IWorkstationDossierApi dossierApi, IDossierRestApi restApi, string dossierData, DossierEditorStatus status = DossierEditorStatus.Normal);

        IDatasetEditor CreateDataImportWindow(IWorkstationDatasetApi datasetApi, IDatasetRestApi restApi, string options);

        IVisulizationEditor CreateVisBuilderWindow(IWorkstationApi api);

        string GetLocalCoverPage(string filePath);

        bool UpdateLocalCoverPage(string filePath, string coverPagePath, out string errorMessage);

        string GetMessageBundle(int displayLocaleId, int numberLocaleId);

        bool showVisBuilderMenu();
    }
}
