/*
 * Backs a browser-hosted editor for VLDB property sets. Initiate stores the property sets and the
 * lookup table, and GenerateParameters serializes them for the page. The page returns its edits as
 * JSON through SaveConfiguration, and CloseWindow sends a close message addressed to this window's
 * id.
 */
namespace Workstation.ViewModel.Widgets
{
    using GalaSoft.MvvmLight.Messaging;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using View.Services;
    using WebBrowserBridges;
    using Workstation.Model.DTO.Rest.Vldb;
    using Workstation.ViewModel;

    /// <summary>
    /// Window VLDB Editor View Model.
    /// </summary>
    public class VLDBEditorViewModel : BrowserViewModel, IVLDBEditorServiceProvider
    {
        private List<VLDBPropertySetDTO> _apiData;

        public string SelectedPropertyKey { get; set; }

        public List<VLDBPropertySetDTO> PutDataList { get; private set; }

        public Dictionary<string, object> LookUpTable { get; private set; }

        public VLDBEditorViewModel(IMessenger messenger)
        {
            this.MessengerInstance = messenger;
        }

        public void Initiate(List<VLDBPropertySetDTO> apiData, Dictionary<string, object> lookUptable)
        {
            this._apiData = apiData;
            this.LookUpTable = lookUptable;
        }

        public bool CloseWindow()
        {
            var message = new GenericMessage<WindowActions>(WindowActions.Close);
            MessengerInstance.Send(message, WindowId);
            return true;
        }

        /// <summary>
        /// Overwrites LookUpTable and sets PutDataList from the page's JSON; the property sets
        /// given to Initiate stay unchanged.
        /// </summary>
        public bool SaveConfiguration(string lookUpTable, string putDataList)
        {
            LookUpTable = JsonConvert.DeserializeObject<Dictionary<string, object>>(lookUpTable);
            PutDataList = JsonConvert.DeserializeObject<List<VLDBPropertySetDTO>>(putDataList);
            return true;
        }

        public string GenerateParameters()
        {
            // Each part is serialized to a JSON string first, so the outer object holds two string
            // fields that the page must parse again.
            var returnedData = new
            {
                Data = JsonConvert.SerializeObject(_apiData),
                LookUptable = JsonConvert.SerializeObject(LookUpTable)
            };

            return JsonConvert.SerializeObject(returnedData);
        }
    }
}
