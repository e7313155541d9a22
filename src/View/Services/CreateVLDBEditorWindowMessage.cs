/*
 * Message for a VLDB editor page holding the API property sets, a lookup table and the selected
 * property key; the edited results come back through Execute.
 */
using System;
using System.Collections.Generic;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO.Rest.Vldb;
using Workstation.Utils;

namespace Workstation.View.Services
{
    public class CreateVLDBEditorWindowMessage : WindowMessageCallBackBase
    {
        /// <summary>
        /// The address is built from Constants.TOOLS_CODE_URL, so changing that constant moves
        /// every instance, while the fragment after # stays fixed.
        /// </summary>
        public Uri AddressToOpen { get; } = new Uri($"{Constants.TOOLS_CODE_URL}/index.html#/vldb/editor");

        public CreateVLDBEditorWindowMessage(List<VLDBPropertySetDTO> apiData, Dictionary<string, object> lookupTable, string selectedPropKey, Action<Dictionary<string, object>, List<VLDBPropertySetDTO>> callback) : base(callback)
        {
            ApiData = apiData;
            LookUpTable = lookupTable;
            SelectedPropertyKey = selectedPropKey;
        }

        public string SelectedPropertyKey { get;set; }

        public List<VLDBPropertySetDTO> ApiData { get; set; }

        public Dictionary<string, object> LookUpTable { get; set; }

        public string ParentWindowId { get; set; }      

        /// <summary>
        /// Arguments go in the callback's order, lookup table first and then the list; swapping
        /// them would no longer match the parameter types of the Action.
        /// </summary>
        public void Execute(Dictionary<string, object> lookUpTable, List<VLDBPropertySetDTO> putDataList)
        {
            Execute(new object[] { lookUpTable, putDataList });
        }
    }
}
