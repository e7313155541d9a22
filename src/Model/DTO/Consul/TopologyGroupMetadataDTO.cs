/*
 * After deserialization, collects into Children the typeId of each "children" entry whose "type"
 * is "service". Entries of any other type, or without a typeId, are skipped. The children array
 * itself reaches the object only as extension data, since no property maps it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Workstation.Utils;

namespace Workstation.Model.DTO.Consul
{
    public class TopologyGroupMetadataDTO : IDTO
    {
        private const string CHILDREN_KEY = "children";
        private const string CHILDREN_TYPE_SERVICE = "service";
        private const string TYPE_KEY = "type";
        private const string TYPEID_KEY = "typeId";

        [JsonProperty("groupId")]
        public int Id { get; set; }

        public string Name { get; set; }

        [JsonIgnore]
        public List<int> Children { get; set; }

        /// <summary>
        /// Catches every JSON key that no property maps, including "children".
        /// </summary>
        [JsonExtensionData]
        private IDictionary<string, JToken> _additionalData;

        #region [Deserialization]

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Reset on every deserialization, so Children is an empty list, never null, when the
            // JSON has no "children" key.
            Children = new List<int>();
            if (_additionalData?.ContainsKey(CHILDREN_KEY) ?? false)
            {
                _additionalData[CHILDREN_KEY].ForEach(element =>
                {
                    // For example, children
                    // [{"type":"service","typeId":3},{"type":"group","typeId":5}] yield Children
                    // [3].
                    if (element[TYPE_KEY] != null && element[TYPE_KEY].ToString() == CHILDREN_TYPE_SERVICE &&
                        element[TYPEID_KEY] != null)
                    {
                        Children.Add(element[TYPEID_KEY].ToObject<int>());
                    }
                });
            }
        }

        #endregion
    }
}
