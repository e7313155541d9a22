/*
 * Reads a service's tags: its typeId, the "start" and "stop" keys turned into actions, and every
 * other key kept as extension data. These remaining keys are exposed lazily as a string dictionary
 * that is rebuilt from the latest extension data after each deserialization.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Workstation.Model.Enums;
using System.Runtime.Serialization;

namespace Workstation.Model.DTO.Consul
{
    public class TopologyTagsDTO
    {
        [JsonProperty("typeId")]
        public int TypeId { get; set; }

        private List<ServiceAction> _actions;
        public List<ServiceAction> Actions
        {
            get => _actions ?? (_actions = new List<ServiceAction>());
            set => _actions = value;
        }

#pragma warning disable 169 // used in deserialization
        /// <summary>
        /// The value is ignored; the key's presence alone adds the action.
        /// </summary>
        [JsonProperty("start")]
        private string Start { set => Actions.Add(ServiceAction.Start); }
        [JsonProperty("stop")]
        private string Stop { set => Actions.Add(ServiceAction.Stop); }
#pragma warning restore 169

        [JsonExtensionData]
        private IDictionary<string, JToken> _additionalData;

        private Dictionary<string, string> _tags;

        [JsonIgnore]
        public Dictionary<string, string> Tags
        {
            // Built from the extension data on the first read and then cached; assigning replaces
            // the cache.
            get => _tags ?? (_tags = GenerateTags(_additionalData));
            set => _tags = value;
        }

        /// <summary>
        /// Clears the cache so the next read of Tags reflects the newly deserialized extension
        /// data.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context) => _tags = null;

        private static Dictionary<string, string> GenerateTags(IDictionary<string, JToken> jsonTokenDict)
        {
            var tags = new Dictionary<string, string>();
            // With no extra keys the extension data can be null, giving an empty dictionary.
            if (jsonTokenDict != null)
            {
                foreach (var jsonToken in jsonTokenDict)
                {
                    // Values go through JToken.ToString, so a nested object or array becomes its
                    // JSON text.
                    tags.Add(jsonToken.Key, jsonToken.Value.ToString());
                }
            }

            return tags;
        }
    }
}
