/*
 * Partial update options, with object ids taken from the "objects" entries.
 */
using Newtonsoft.Json;
using System.Linq;

namespace Workstation.Model.DTO.Rest.LiveDossier
{
    public class PartialUpdateDTO
    {
        public string[] Nodes { get; set; }

        public string[] Selectors { get; set; }

        public string[] ObjectIds {
            get {
                 // Null when "objects" is absent; otherwise the ids in the same order.
                 return _partialUpdateObjects?.Select(o => o.Id)?.ToArray();
            }
        }

        [JsonProperty("objects")]
        private PartialUpdateObjectsDTO[] _partialUpdateObjects { get; set; }
    }
}
