/*
 * Describes a service and the certificates attached to it. After deserialization it reads the
 * first entry of the serviceTags value, which no property maps, and copies that entry's typeId
 * into ServiceTypeId. The JSON never sets ServiceTypeId directly.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Workstation.Utils;
using Workstation.ViewModel.Enums;

namespace Workstation.Model.DTO
{
    public class CertificateServiceDTO
    {
        private const string SERVICE_TAGS_KEY = "serviceTags";
        private const string TYPEID_KEY = "typeId";

        /// <summary>
        /// Json.NET puts every incoming property without a matching member here, which is how
        /// serviceTags reaches OnDeserialized.
        /// </summary>
        [JsonExtensionData]
        private IDictionary<string, JToken> _additionalData;

        public string UniqueServiceId { get; set; }

        public string Id { get; set; }
        
        public string ServiceName { get; set; }

        public DateTime LastUpdate { get; set; }

        public string IpAddress { get; set; }

        public int IpPort { get; set; }

        public string ServiceID { get; set; }

        public CertificateDiscoveryState DiscoveryState { get; set; }

        [JsonProperty("node")]
        public string NodeName { get; set; }

        public List<CertificateDTO> Certificates { get; set; }

        // fields not part of API response
        [JsonIgnore]
        public int ServiceTypeId { get; set; }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // When serviceTags is absent, or IsEmpty reports it empty, ServiceTypeId keeps its
            // default of 0.
            if (_additionalData != null && _additionalData.ContainsKey(SERVICE_TAGS_KEY) && !_additionalData[SERVICE_TAGS_KEY].IsEmpty())
            {
                // Assuming serviceTags will have only one value for now

                var serviceTagsEntryObj = JsonConvert.DeserializeObject<JObject>(_additionalData[SERVICE_TAGS_KEY].First.ToString());
                // Only the first serviceTags entry is re-parsed as an object; a missing entry or
                // missing typeId leaves ServiceTypeId at 0.
                var typeIdToken = serviceTagsEntryObj?[TYPEID_KEY];
                if (typeIdToken != null)
                {
                    ServiceTypeId = typeIdToken.Value<int>();
                }
            }
        }
    }
}
