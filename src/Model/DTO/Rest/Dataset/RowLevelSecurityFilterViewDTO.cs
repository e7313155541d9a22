using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Workstation.Model.DTO.Rest.Dataset
{
    /// <summary>
    /// DTO representing a map of security filters, grouped by users.
    /// 
    /// This map is contained as an additional data in another object.
    /// User locale DTO contains view filters map.
    /// </summary>
    public class RowLevelSecurityFilterViewDTO
    { 
        /// <summary>
        /// Anonymous JSON data retrieved from REST pool request.
        /// </summary>
        [JsonExtensionData]
        private IDictionary<string, JToken> _additionalData;

        /// <summary>
        /// Filters keyed by the names under securityFilterViews; null when the payload has no such
        /// section.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, RowLevelFilterDTO> Views { get; set; }

        /// <summary>
        /// Fills additional data the JSON source doesn't provide.
        /// </summary>
        /// <param name="context">JSON source context.</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Without the section, Views stays null rather than empty.
            if (_additionalData != null && _additionalData.ContainsKey("securityFilterViews"))
            {
                var views = _additionalData["securityFilterViews"]
                    .ToObject<Dictionary<string, JToken>>();
                
                this.Views = new Dictionary<string, RowLevelFilterDTO>();

                foreach (var pair in views)
                {
                    var v = pair.Value.ToObject<RowLevelFilterDTO>();
                    // Each filter keeps its raw JSON text as Data, which its own deserialization
                    // ignores.
                    v.Data = pair.Value.ToString();

                    // Keys come from one JSON object, so Add meets no duplicates; a null entry
                    // value would fail on the line setting Data.
                    this.Views.Add(pair.Key, v);
                }
            }
        }
    }
}
