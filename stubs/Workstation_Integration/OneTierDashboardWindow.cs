// Stand-in for the companion editor component: its entry object, which creates the editor forms.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Workstation_Integration;

namespace OneTierClientApp
{
    public class OneTierDashboardWindow : IOnetierSingleInstance
    {
        private readonly int _displayLCID;
        private readonly int _numberLCID;
        private readonly WinApplicationMode _applicationMode;
        // Cover pages of local dossier files, by file path.
        private readonly ConcurrentDictionary<string, string> _localCoverPages = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public OneTierDashboardWindow(int displayLCID, int numberLCID, WinApplicationMode applicationMode)
        {
            _displayLCID = displayLCID;
            _numberLCID = numberLCID;
            _applicationMode = applicationMode;
        }

        public void PreInitOneTier()
        {
            System.Windows.Forms.Application.EnableVisualStyles();
        }

        // isServerDossier: the dossier data comes later through ReloadWindow; a local file is read from filePath.
        public IDossierEditor CreateDashboardWindow(IWorkstationDossierApi dossierApi, IDossierRestApi restApi, bool isServerDossier, DossierEditorStatus status, string filePath = null)
        {
            var editor = new DashboardWindow(dossierApi, status);
            if (!isServerDossier && filePath != null)
            {
                editor.LoadFile(filePath);
            }
            dossierApi.SetDesktopEditor(editor);
            return editor;
        }

        public IDossierEditor CreateLiveDossierWindow(IWorkstationDossierApi dossierApi, IDossierRestApi restApi, string dossierData, DossierEditorStatus status = DossierEditorStatus.Normal)
        {
            var editor = new DashboardWindow(dossierApi, status);
            if (!string.IsNullOrEmpty(dossierData))
            {
                editor.ReloadWindow(dossierData, true);
            }
            dossierApi.SetDesktopEditor(editor);
            return editor;
        }

        // The stand-in imports no data itself, so it sends no tasks through restApi.
        public IDatasetEditor CreateDataImportWindow(IWorkstationDatasetApi datasetApi, IDatasetRestApi restApi, string options)
        {
            return new DashboardWindow(datasetApi, options);
        }

        public IVisulizationEditor CreateVisBuilderWindow(IWorkstationApi api)
        {
            var editor = new DashboardWindow(api, DossierEditorStatus.Normal);
            api.SetDesktopEditor(editor);
            return editor;
        }

        public string GetLocalCoverPage(string filePath)
        {
            return _localCoverPages.TryGetValue(filePath, out var coverPage) ? coverPage : null;
        }

        public bool UpdateLocalCoverPage(string filePath, string coverPagePath, out string errorMessage)
        {
            if (!File.Exists(filePath))
            {
                errorMessage = string.Format("The dossier file {0} does not exist.", filePath);
                return false;
            }
            _localCoverPages[filePath] = coverPagePath;
            errorMessage = null;
            return true;
        }

        // The component's strings are its menu captions; the stand-in has them in one language only.
        public string GetMessageBundle(int displayLocaleId, int numberLocaleId)
        {
            return JsonConvert.SerializeObject(Enum.GetValues(typeof(DesktopMenus)).Cast<DesktopMenus>()
                .ToDictionary(m => m.ToString(), DesktopMenu.Caption));
        }

        public bool showVisBuilderMenu()
        {
            return _applicationMode == WinApplicationMode.Desktop;
        }
    }
}
