/*
 * Deserializes a wrapper holding ACL and ancestor arrays. JSON members that match no property go
 * into an extension dictionary, and after deserialization those leftovers are turned into
 * Instance.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Workstation.Model.Services.Converters;

namespace Workstation.Model.DTO
{
    public class FullObjectInfo<DTOObject>
    {
        /// <summary>
        /// Receives every JSON member not matched by Instance, ACL or Ancestors.
        /// </summary>
        [JsonExtensionData]
        private IDictionary<string, JToken> _additionalData;

        public DTOObject Instance { get; set; }

        public AccessControlListDTO[] ACL { get; set; }

        public AncestorDTO[] Ancestors { get; set; }

        /// <summary>
        /// Called after deserialization is completed
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            if (_additionalData != null)
            {
                // The leftover members are re-serialized and read back as DTOObject with
                // EVRELORObjectConverter, which replaces any Instance read directly.
                Instance = JsonConvert.DeserializeObject<DTOObject>(JsonConvert.SerializeObject(_additionalData), new EVRELORObjectConverter());
            }
        }
    }
}
