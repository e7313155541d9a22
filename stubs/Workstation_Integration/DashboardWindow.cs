// Stand-in for the companion editor component: the editor form it hosts in the program's windows.
// It renders no dossier; it keeps the content, status, menus and changed flag the program sets and reads,
// and calls back through the program's APIs as the component does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Workstation_Integration;

namespace OneTierClientApp
{
    public class DashboardWindow : Form, IDossierEditor, IDatasetEditor, IVisulizationEditor
    {
        private static readonly DesktopMenus[] Themes =
        {
            DesktopMenus.MainDossierDelivery_LightDossierTheme,
            DesktopMenus.MainDossierDelivery_DefaultDossierTheme,
            DesktopMenus.MainDossierDelivery_DarkDossierTheme
        };

        private readonly IWorkstationApi _api;
        private readonly IWorkstationDossierApi _dossierApi;
        private readonly DossierEditorStatus _openStatus;
        private readonly Dictionary<DesktopMenus, DesktopMenu> _menus = new Dictionary<DesktopMenus, DesktopMenu>();
        private readonly Label _contentLabel = new Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter };
        private readonly ToolTip _addDataTip = new ToolTip();
        private readonly List<KeyValuePair<int, string>> _inserted = new List<KeyValuePair<int, string>>();
        private string _content = string.Empty;
        private bool _isJsonData;
        private bool _isChanged;
        private int _busyCount;

        public DashboardWindow(IWorkstationApi api, DossierEditorStatus status)
        {
            _api = api;
            _dossierApi = api as IWorkstationDossierApi;
            _openStatus = status;
            Status = status;
            foreach (DesktopMenus id in Enum.GetValues(typeof(DesktopMenus)))
            {
                _menus[id] = new DesktopMenu(DesktopMenu.Caption(id), () => OnMenuClick(id));
            }
            foreach (var shown in _menus.Where(m => IsPanel(m.Key) || m.Key == DesktopMenus.MainDossierDelivery_DefaultDossierTheme))
            {
                shown.Value.Checked = true;
            }
            Controls.Add(_contentLabel);
            _addDataTip.SetToolTip(_contentLabel, "Add data");
            ShowContent();
        }

        public DashboardWindow(IWorkstationDatasetApi datasetApi, string options) : this(null, DossierEditorStatus.Normal)
        {
            var option = string.IsNullOrEmpty(options) ? new JObject() : JObject.Parse(options);
            Text = (string)(option["datasetName"] ?? option["restParameter"]?["datasetName"]) ?? string.Empty;
            datasetApi.Title = Text;
            _content = options ?? string.Empty;
            _isJsonData = true;
            ShowContent();
        }

        public DossierEditorStatus Status { get; private set; }

        public Form GetForm() => this;

        public void ShowForm()
        {
            Show();
            // The form is ready: tells the program so it hands over the dossier data.
            _api?.UpdateBrowserStatus(false);
        }

        public void ReloadWindow(string data, bool isJsonData)
        {
            SetStatus(DossierEditorStatus.RenderingStarting);
            _content = data ?? string.Empty;
            _isJsonData = isJsonData;
            _inserted.Clear();
            _isChanged = false;
            SetStatus(_openStatus);
            ShowContent();
        }

        public void LoadFile(string filePath)
        {
            ReloadWindow(Convert.ToBase64String(File.ReadAllBytes(filePath)), false);
        }

        public void InsertDossier(Dictionary<string, int> objects)
        {
            foreach (var obj in objects)
            {
                _inserted.Add(new KeyValuePair<int, string>(obj.Value, obj.Key));
            }
            MarkChanged();
        }

        public void InsertDossier(int objectType, string binary)
        {
            _inserted.Add(new KeyValuePair<int, string>(objectType, binary));
            MarkChanged();
        }

        public string GetDossierBinary(string name, bool isForServer)
        {
            return _isJsonData ? Convert.ToBase64String(Encoding.UTF8.GetBytes(_content)) : _content;
        }

        public bool SaveDossier(string fileName, bool isForServer)
        {
            File.WriteAllBytes(fileName, Convert.FromBase64String(GetDossierBinary(fileName, isForServer)));
            _isChanged = false;
            return true;
        }

        public async void DoSaveLogic(bool isSaveAs, bool closeAfterSave)
        {
            SetStatus(DossierEditorStatus.Saving);
            bool isSaved;
            try
            {
                isSaved = isSaveAs ? await _dossierApi.SaveAs() : await _dossierApi.Save();
            }
            finally
            {
                SetStatus(_openStatus);
            }
            if (isSaved)
            {
                RecordSaveStatus();
                if (closeAfterSave)
                {
                    _dossierApi.CloseWindow(true);
                }
            }
        }

        public void RecordSaveStatus()
        {
            _isChanged = false;
        }

        public bool IsDossierChanged() => _isChanged;

        public bool GetDossierStatusBeforeSaveAs() => _isChanged;

        // The stand-in renders no dossier, so it shows neither prompts nor recursive attributes.
        public bool HasPrompt() => false;

        public bool IsDatasetHasRecursiveAttribute() => false;

        public void ShowBusy(bool isBusy)
        {
            _busyCount = Math.Max(0, _busyCount + (isBusy ? 1 : -1));
            OnUi(() => UseWaitCursor = _busyCount > 0);
        }

        public void ShowImportDataWindow()
        {
            var datasetApi = _api?.GetDatasetApi();
            if (datasetApi != null)
            {
                datasetApi.DatasetEditor = this;
                new DashboardWindow(datasetApi, null).Show();
            }
        }

        public void AddDatasetMenuItemAction()
        {
            if (_dossierApi?.AnyEnvironmentConnected() == true)
            {
                _dossierApi.InsertDatasetsToLiveDossier();
            }
        }

        public async void ShowReportEditor()
        {
            var response = await _api.OpenSelectDatasetWindow();
            if (response.IsSuccess)
            {
                InsertDossier(new Dictionary<string, int> { { response.Response, 3 } });
            }
        }

        public void HideAddDataTooltip()
        {
            OnUi(() => _addDataTip.RemoveAll());
        }

        public IDesktopMenu GetMenuItem(DesktopMenus menu) => _menus[menu];

        public IEnumerable<IDesktopMenu> GetMenuItems(DesktopMenus menu) => _menus[menu].Items;

        private void OnMenuClick(DesktopMenus id)
        {
            var menu = _menus[id];
            if (id == DesktopMenus.MainLibraryProject_Save || id == DesktopMenus.MainLibraryProject_SaveAs)
            {
                DoSaveLogic(id == DesktopMenus.MainLibraryProject_SaveAs, false);
            }
            else if (Themes.Contains(id))
            {
                foreach (var theme in Themes)
                {
                    _menus[theme].Checked = theme == id;
                }
                MarkChanged();
            }
            else if (IsPanel(id) || id == DesktopMenus.MainDossierDelivery_EditPresentationMode)
            {
                menu.Checked = !menu.Checked;
            }
        }

        private static bool IsPanel(DesktopMenus id) => id.ToString().Contains("_View");

        private void SetStatus(DossierEditorStatus status)
        {
            Status = status;
            _api?.SetDossierEditorStatus(status);
        }

        private void MarkChanged()
        {
            _isChanged = true;
            ShowContent();
        }

        private void ShowContent()
        {
            var text = string.Format("{0} ({1} characters of {2} data, {3} inserted object(s){4})", Status, _content.Length,
                _isJsonData ? "JSON" : "binary", _inserted.Count, _isChanged ? ", changed" : string.Empty);
            OnUi(() => _contentLabel.Text = text);
        }

        private void OnUi(Action action)
        {
            if (InvokeRequired)
            {
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }
    }

    public class DesktopMenu : IDesktopMenu
    {
        private readonly Action _click;

        public DesktopMenu(string text, Action click)
        {
            Text = text;
            _click = click;
        }

        public static string Caption(DesktopMenus id)
        {
            return Regex.Replace(id.ToString().Split('_').Last(), "(?<=[a-z])(?=[A-Z])", " ");
        }

        public string Text { get; set; }

        public bool Enabled { get; set; } = true;

        public bool Checked { get; set; }

        public bool Visible { get; set; } = true;

        public string ColorRGB { get; set; }

        public List<IDesktopMenu> Items { get; } = new List<IDesktopMenu>();

        public void PerformClick()
        {
            _click?.Invoke();
        }
    }
}
