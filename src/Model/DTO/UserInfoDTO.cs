/*
 * Profile of a user read from JSON, covering locale, search and working-set limits, timeout,
 * metadata flag, full name, profile image and initials. It is exposed as an IOwner through Id and
 * Name.
 */
using Newtonsoft.Json;
using Workstation.Model.Services.Converters;

namespace Workstation.Model.DTO
{
    public class UserInfoDTO : IOwner
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        private string UserName { set { Name = value; } }

        public string Name { get; set; }

        [JsonProperty("locale")]
        public int Locale { get; set; }

        [JsonProperty("maxSearch")]
        public int MaxSearch { get; set; }

        [JsonProperty("workingSet")]
        public int WorkingSet { get; set; }

        [JsonProperty("timeout")]
        public int Timeout { get; set; }

        [JsonProperty("metadataUser")]
        public bool MetadataUser { get; set; }

        [JsonProperty("fullName")]
        public string FullName { get; set; }

        [JsonProperty("profileImage")]
        public string ProfileImage { get; set; }
        
        [JsonProperty("initials")]
        public string Initials { get; set; }
    }
}
