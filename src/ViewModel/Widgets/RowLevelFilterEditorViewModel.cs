using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Rest.Dataset;
using Workstation.Model.Domain.RestServer;
using Workstation.View.Services;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Utils;
using Workstation.ViewModel.WebBrowserBridges;
using IWorkstationObject = Workstation.Model.Domain.IWorkstationObject;
using Workstation.Model.Services;

namespace Workstation.ViewModel.Widgets
{
    /// <summary>
    /// Backs the row-level filter page. It serves the filter's parameters and element searches, and
    /// holds the edited expression until the caller reads it.
    /// </summary>
    public class RowLevelFilterEditorViewModel : BrowserViewModel, IRowLevelFilterEditorServiceProvider
    {
        private RowLevelFilterDTO _rowLevelFilterDTO;
        private string _reportDefinition;
        private RestDataset _targetDataset;
        private ProjectDTO _projectDTO;
        private EnvironmentDTO _environmentDTO;
        private readonly IGlobalizationService _globalizationService;
        private readonly IOpenExternalWebBrowserService _openExternalWebBrowserService;
        private readonly IAPIDataServiceActions _apiDataServiceActions;
        private DatasetInstanceRestDTO _datasetRestInstance;
        private string _newFilterExpression;

        public RowLevelFilterEditorViewModel(
            IMessenger messenger,
            IAPIDataServiceActions apiDataServiceActions,
            IOpenExternalWebBrowserService openExternalWebBrowserService,
            IGlobalizationService globalizationService)
        {
            this._apiDataServiceActions = apiDataServiceActions;
            this.MessengerInstance = messenger;
            this._openExternalWebBrowserService = openExternalWebBrowserService;
            this._globalizationService = globalizationService;
        }

        /// <summary>
        /// Initiate properties for filter setup window.
        /// </summary>
        public void Initiate(RowLevelFilterDTO rowLevelFilterDTO, string reportDefinition, RestDataset targetDataset)
        {
            this._rowLevelFilterDTO = rowLevelFilterDTO;
            this._reportDefinition = reportDefinition;
            this._targetDataset = targetDataset;
            var project = targetDataset?.Project;
            if (project == null)
            {
                // With no project, the environment and project stay null, yet later searches still
                // use them.
                _logger.Fatal("The target is not valid to fetch row level filter's attribute list. It should never happen.");
                return;
            }

            this._environmentDTO = project.EnvironmentDTO;
            this._projectDTO = project.ProjectDTO;
        }

        /// <summary>
        /// Get the parameter for the http host.
        /// </summary>
        /// <returns>The parameter for the http host.</returns>
        public string GetParameters()
        {
            // JRaw inserts the definition and expression verbatim as JSON, so both must already be
            // valid JSON text. Null Data or a null definition would not produce a valid value.
            var returnedData = new
            {
                reportDefinition = new JRaw(this._reportDefinition),
                filterExpression = new JRaw(this._rowLevelFilterDTO.Data)
            };

            return JsonConvert.SerializeObject(returnedData);
        }

        /// <summary>
        /// This method is called by the filter setup page to search the atttribute forms with the search criteria.
        /// <para>
        /// The CSView on the filter setup page will make a request to <see cref="HttpHost"/> which will notify host to call this method.
        /// </para>
        /// </summary>
        /// <param name="searchOption">The search option, contains search criteria.</param>
        /// <returns>The search result.</returns>
        public async Task<string> SearchAttributeElements(FilterSearchOptionDTO searchOption)
        {
            if (searchOption == null)
                throw new ArgumentNullException(nameof(searchOption));

            var instance = await GetRestInstance();
            // When REST can be used, a plain paged search is done. Otherwise the recursive search
            // also uses the expression XML and the browse flags, with the adjusted offset in place
            // of the offset.
            if (searchOption.CanUseRESTAPI)
            {
                var tempResult = await _apiDataServiceActions.GetAttributeElements(
                            _environmentDTO,
                            _projectDTO,
                            instance,
                            searchOption.AttributeId,
                            searchOption.SearchPattern,
                            searchOption.Offset,
                            searchOption.Limit);
                return JsonConvert.SerializeObject(tempResult);
            }
            else
            {
                var tempResult = await _apiDataServiceActions.GetRecursiveAttributeElements(
                    _environmentDTO,
                    _projectDTO,
                    instance,
                    searchOption.AttributeId,
                    searchOption.ExpressionXML,
                    searchOption.SearchPattern,
                    searchOption.BrowseFlags,
                    searchOption.AdjustedOffset,
                    searchOption.Limit);
                // The recursive result is already a string and is returned as is. The REST result
                // is serialized here.
                return tempResult.Data;
            }
        }

        private async Task<DatasetInstanceRestDTO> GetRestInstance()
        {
            // The dataset instance is fetched once and reused for every later search in this
            // window.
            if (_datasetRestInstance == null)
            {
                _datasetRestInstance = await this._apiDataServiceActions.GetDatasetRestInstance(
                    this._environmentDTO,
                    this._projectDTO,
                    this._targetDataset.Id);
            }
            return _datasetRestInstance;
        }

        /// <summary>
        /// Called by the ok and run button to save the new filter changes.
        /// </summary>
        /// <param name="changesJson">The new filter changes.</param>
        /// <returns>A bool indicating if the new value has been successfully saved.</returns>
        public bool SaveChanges(string changesJson)
        {
            _newFilterExpression = changesJson;
            return true;
        }

        /// <summary>
        /// Any saved JSON, even one equal to the original, counts as a change. Only never saving
        /// leaves it unchanged.
        /// </summary>
        public bool IsFilterChanged()
        {
            return _newFilterExpression != null;
        }

        public string NewFilterExpression
        {
            get
            {
                return _newFilterExpression;
            }
        }

        /// <summary>
        /// Close the browser window.
        /// </summary>
        /// <returns>A bool indicating if the window is closed.</returns>
        public bool CloseWindow()
        {
            var message = new GenericMessage<WindowActions>(WindowActions.Close);
            MessengerInstance.Send(message, this.WindowId);

            return true;
        }

        /// <summary>
        /// Open help panel of filter setup.
        /// </summary>
        /// <returns>A bool indicating if the window is open succeed or not.</returns>
        public bool ShowHelpPage(string topic)
        {
            // The topic is appended directly after the localized help base URL, so it must already
            // be in URL form.
            this._openExternalWebBrowserService.OpenWebBrowser(HelpMenuHelper.ApplyLocaleToGetHelpURL(ExternalUrls.HELP_BASE_TOPIC, this._globalizationService) + topic);
            return true;
        }
    }
}
