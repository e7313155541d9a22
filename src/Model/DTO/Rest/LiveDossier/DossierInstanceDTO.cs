/*
 * A dossier instance bound from short JSON keys. Both "oid" and "id" feed ObjectId, and the
 * current page key falls back to the one in the table of contents. MergeData fills only empty
 * fields from another instance.
 */
using Newtonsoft.Json;

namespace Workstation.Model.DTO.Rest.LiveDossier
{
    public class DossierInstanceDTO : IDTO
    {
        [JsonProperty("mid")]
        public string Id { get; set; }

        /// <summary>
        /// This is a private write-only property that Json.NET sets because of the attribute. If
        /// both "id" and "oid" are present, whichever comes later in the JSON wins.
        /// </summary>
        [JsonProperty("id")]
        private string _id { set { ObjectId = value; } }
        
        [JsonProperty("oid")]
        public string ObjectId { get; set; }

        [JsonProperty("pid")]
        public string ProjectId { get; set; }

        [JsonProperty("n")]
        public string Name { get; set; }

        [JsonProperty("cpk")]
        private string _currentPageKey { get; set; }

        public string CurrentPageKey
        {
            get {
                // An explicit "cpk" wins, and otherwise the key from "toc" is used, or null if
                // there is none.
                return _currentPageKey ?? this.InstanceTOC?.CurrentPageKey;
            }
            set {
                _currentPageKey = value;
            }
        }

        [JsonProperty("toc")]
        private DossierTOCDTO InstanceTOC { get; set; }

        /// <summary>
        /// Merge definition instance properties to this DossierInstanceDTO properties
        /// </summary>
        /// <param name="newInstanceDTO">dossier instance DTO to merge</param>
        public void MergeData(DossierInstanceDTO newInstanceDTO)
        {
            if (newInstanceDTO == null)
            {
                return;
            }

            // Only null or empty values are replaced, e.g. an empty Id and another Id of "m1" give
            // "m1".
            Id = string.IsNullOrEmpty(Id) ? newInstanceDTO.Id : Id;
            ObjectId = string.IsNullOrEmpty(ObjectId) ? newInstanceDTO.ObjectId : ObjectId;
            ProjectId = string.IsNullOrEmpty(ProjectId) ? newInstanceDTO.ProjectId : ProjectId;
            // The read includes the table-of-contents fallback, so a key from there counts as set
            // and blocks the merge.
            CurrentPageKey = string.IsNullOrEmpty(CurrentPageKey) ? newInstanceDTO.CurrentPageKey : CurrentPageKey;
            Name = string.IsNullOrEmpty(Name) ? newInstanceDTO.Name : Name;
        }
    }
}
