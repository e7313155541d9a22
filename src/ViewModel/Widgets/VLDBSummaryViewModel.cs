namespace Workstation.ViewModel.Widgets
{
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Messaging;
    using Model;
    using Model.Domain.RestServer;
    using Model.DTO;
    using Model.DTO.Rest.Vldb;
    using Model.Enums;
    using Model.Extensions;
    using Model.Services;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Threading.Tasks;
    using Utils;
    using View.Services;
    using WebBrowserBridges;
    using Workstation.ViewModel;
    using Workstation.ViewModel.Services;
    using Workstation.Utils;

    /// <summary>
    /// Window VLDB Summary View Model.
    /// </summary>
    public class VLDBSummaryViewModel : BrowserViewModel, IVLDBSummaryServiceProvider
    {
        private List<VLDBPropertySetDTO> _vldbPropertySetList;
        private Dictionary<string, object> _lookUpTable;
        private readonly IAPIDataServiceActions _apiDataServiceActions;
        private bool _isVLDBModified;
        private static ILocalizedConstantsService _constantsService;
        private string _fileName;
        private RestObject _restObject;

        /// <summary>
        /// Editing is allowed only when an object is set and grants EditVLDB. Before Initiate, or
        /// with no object, this is false.
        /// </summary>
        public bool CanEditVLDBProperty => _restObject?.CanPerformAction(PermissibleActions.EditVLDB) == true;

        public Dictionary<string, object> LookUpTable
        {
            get
            {
                return this._lookUpTable;
            }

            private set
            {
                if (!ReferenceEquals(this._lookUpTable, value))
                {
                    this._lookUpTable = value;
                    this.RaisePropertyChanged("LookUpTable");
                }
            }
        }

        /// <summary>
        /// Gets the VLDB Put Data
        /// </summary>
        public List<VLDBPropertySetDTO> VLDBPutDataList
        {
            get; private set;
        }


        /// <summary>
        /// Gets the VLDB Modified Signal
        /// </summary>
        public bool IsVLDBModified
        {
            get
            {
                return this._isVLDBModified;
            }

            set
            {
                if (this._isVLDBModified != value)
                {
                    this._isVLDBModified = value;
                    this.RaisePropertyChanged("IsVLDBModified");
                }
            }
        }

        public VLDBSummaryViewModel(IMessenger messenger,
            IAPIDataServiceActions apiDataServiceActions,
            ILocalizedConstantsService constantsService)
        {
            this.MessengerInstance = messenger;
            this._apiDataServiceActions = apiDataServiceActions;
            this.Address = new Uri($"{Constants.TOOLS_CODE_URL}/index.html#/vldb/summary");
            // The table starts with a single "unchanged" entry, so ShouldResetProperties is false
            // until the editor hands back an empty table.
            this._lookUpTable = new Dictionary<string, object>()
            {
                {"unchanged", true}
            };
            // The service is kept in a static field, so the instance created last supplies texts
            // to every instance.
            _constantsService = constantsService;
        }

        /// <summary>
        /// Initiate the VLDB View Model.
        /// </summary>
        /// <param name="restObject">Selected report or doc</param>
        /// <returns>A bool object indicates the result of Initiate VLDB View Model.</returns>
        public async Task Initiate(RestObject restObject)
        {
            if (restObject == null)
            {
                _logger.Error("Initiate VLDBSummaryViewModel failed, because RestObject is NULL as unexpected.");
                return;
            }

            this._restObject = restObject;

            var environmentDTO = restObject.Project?.EnvironmentDTO;
            var projectDTO = restObject.Project?.ProjectDTO;
            var reportOrDocId = restObject.Id;
            var reportOrDocType = restObject.EVRELORObjectDTO?.Type;
            var reportOrDocName = restObject.Name;
            // With no name, the export file name is just the localized setting text. Otherwise it
            // is "name-setting text".
            this._fileName = string.IsNullOrEmpty(reportOrDocName)
                ? _constantsService.VLDBSettingText
                : $"{reportOrDocName}-{_constantsService.VLDBSettingText}";

            try
            {
                // Only report and document definitions are accepted. A null type also fails this
                // test, so .Value below is never read when it is null.
                if (reportOrDocType != ObjectType.ReportDefinition && reportOrDocType != ObjectType.DocumentDefinition)
                    throw new ArgumentException(
                        "vldb configuration is only supported by report,cube,document and dossier");
                
                this._vldbPropertySetList = await this._apiDataServiceActions.GetObjectVLDBPropertySets(
                    environmentDTO, projectDTO,
                    reportOrDocId, reportOrDocType.Value);
            }
            catch (Exception ex)
            {
                // On failure the list stays as it was, and null on first use, and an error box is
                // shown instead of the exception being thrown.
                MessageBoxHelpers.PopupErrorMessage(ex, _constantsService.VLDBInitializeFailed, WindowId,
                    MessengerInstance);
            }
        }


        /// <summary>
        /// Open the VLDB Edit Window.
        /// </summary>
        /// <param name="windowId">Current Summary window ID</param>
        /// <param name="selectedPropKey">Selected property key</param>
        public void OpenEditWindow(string windowId, string selectedPropKey)
        {
            // UpdateLookUpTable is passed as the callback, so the editor's result flows back into
            // this summary.
            var msg = new CreateVLDBEditorWindowMessage(this._vldbPropertySetList, this._lookUpTable, selectedPropKey, UpdateLookUpTable)
            {
                ParentWindowId = windowId
            };

            this.MessengerInstance.Send(msg);
        }

        /// <summary>
        ///  Generate parameter for window to call.
        /// </summary>
        /// <returns></returns>
        public string GenerateParameters()
        {
            var returnedData = new
            {
                vldbpropertysetlist = this._vldbPropertySetList,
                lookuptable = this._lookUpTable
            };

            return JsonConvert.SerializeObject(returnedData);
        }

        /// <summary>
        /// Update the VLDB list with the put data
        /// </summary>
        /// <param name="lookUpTable"> the lookup table</param>
        /// <param name="putDataList">new put data</param>
        public void UpdateLookUpTable(Dictionary<string, object> lookUpTable, List<VLDBPropertySetDTO> putDataList)
        {
            // Update the lookup table first, these 2 param can be either both null or both not null.
            // Therefore, only update lookup table in the if clause.
            if (lookUpTable == null || putDataList == null)
                return;

            this.LookUpTable = lookUpTable;
            // An empty put list clears the flag but keeps the previous VLDBPutDataList.
            if (putDataList.Count > 0)
            {
                // update the modified flag, used to enable the update button
                this.IsVLDBModified = true;

                // update the vldb put list for later update.
                this.VLDBPutDataList = putDataList;
            }
            else
            {
                // when we update the the putdata list to empty, IsVLDBModified needs to be reset.
                this.IsVLDBModified = false;
            }
        }

        /// <summary>
        /// Export csv file according to the header and value.
        /// </summary>
        /// <param name="content">File content</param>
        /// <returns>the statues of the export CSV file result. Success == true.</returns>
        public bool ExportCSVFile(string content)
        {
            var msg = new CreateSystemSaveFileDialogMessage(async (uri) =>
            {
                try
                {
                    // UnicodeEncoding writes UTF-16 little-endian without a byte order mark,
                    // because GetBytes does not add a preamble.
                    var contentBytes = new UnicodeEncoding().GetBytes(content);

                    // The path is unescaped because the dialog returns a URI, so a space would
                    // otherwise stay as %20.
                    using (var sourceStream = File.Open(Uri.UnescapeDataString(uri.AbsolutePath), FileMode.Create))
                    {
                        // With FileMode.Create the stream is already empty, so seeking to the end
                        // writes from position 0.
                        sourceStream.Seek(0, SeekOrigin.End);
                        await sourceStream.WriteAsync(contentBytes, 0, contentBytes.Length);
                    }
                }
                catch (Exception ex)
                {
                    MessageBoxHelpers.PopupErrorMessage(ex, _constantsService.VLDBExportFailed, WindowId, this.MessengerInstance);
                }
            })
            {
                DefaultExt = "*.csv",
                FileName = this._fileName ?? string.Empty,
                Filter = "Text file (*.csv)|*.csv"
            };

            this.MessengerInstance.Send(msg);

            // This returns true as soon as the dialog is requested. The write happens later, and
            // its failure is reported only through the error box.
            return true;
        }

        public bool ShouldResetProperties()
        {
            // A null table gives null == 0, which is false, so only an empty table asks for a
            // reset.
            return _lookUpTable?.Count == 0;
        }

        public bool ShouldUpdatePropertiesValue()
        {
            return IsVLDBModified && !VLDBPutDataList.IsEmpty();
        }
    }
}
