using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Workstation.Model.Services.Converters;

namespace Workstation.Model.DTO.Rest.LiveDossier
{
    /// <summary>
    /// DTO for Web task action object
    /// </summary>
    public class WebTaskActionDTO
    {
        /// <summary>
        /// Task action specific parameters
        /// </summary>
        private Dictionary<string, string> _actionParameters;

        /// <summary>
        /// Pause mode attribute
        /// </summary>
        private const string PAUSED_MODE_REQUEST_PARAMETER_TAG = "excludeData";
        
        /// <summary>
        /// Action specific parameters JSON format data storage
        /// </summary>
        [JsonExtensionData]
        private IDictionary<string, JToken> _additionalData;
        /// <summary>
        /// Task action specific parameters
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, string> ActionParameters
        {
            get
            {
                // Built lazily from extension data, so every unmapped JSON field becomes a string
                // parameter; nested objects become their JSON text.
                return _actionParameters ?? (_actionParameters = GenerateActionParameters(_additionalData));
            }
            set
            {
                _actionParameters = value;
            }
        }

        /// <summary>
        /// Id of web task, also equal instance Id
        /// </summary>
        [JsonProperty("mid")]
        public string NewInstanceId { get; set; }

        /// <summary>
        /// Define whether action is used for cloning with excludeDataFlag
        /// </summary>
        public bool IsPauseMode {
            get
            {
                string excludeFlag = null; 
                // A missing parameter means not paused.
                if (!ActionParameters.TryGetValue(PAUSED_MODE_REQUEST_PARAMETER_TAG, out excludeFlag)) {
                    return false;
                }
                // Only a case-insensitive "True" counts; JSON true is stored as text "True" and
                // matches too.
                return excludeFlag.Equals(bool.TrueString, System.StringComparison.OrdinalIgnoreCase);    
            }
        }

        /// <summary>
        /// Dossier data
        /// </summary>
        [JsonProperty("data")]
        [JsonConverter(typeof(StringSerializeConverter))]
        public string Data { get; set; }

        #region Json deserialize methods
        /// <summary>
        /// Generates Task action specific parameters dictionary 
        /// </summary>
        /// <returns>Dictionary object</returns>
        private static Dictionary<string, string> GenerateActionParameters(IDictionary<string, JToken> jsonTokenDict)
        {
            var actionParameters = new Dictionary<string, string>();
            if(jsonTokenDict !=  null)
            {
                foreach (var pair in jsonTokenDict)
                {
                    // Keys come from one JSON object, so Add does not meet duplicates here.
                    actionParameters.Add(pair.Key, pair.Value.ToString());
                }
            }
            return actionParameters;
        }

        /// <summary>
        /// Clear action parametes cash were generated from additional data.
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            // Drops any parameters built before deserialization so the next read reflects the
            // newly filled extension data.
            _actionParameters = null;
        }
        #endregion
    }
}
