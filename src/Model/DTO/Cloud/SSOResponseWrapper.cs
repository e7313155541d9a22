using Newtonsoft.Json;
using Workstation.Model.Enums;

namespace Workstation.Model.DTO.Cloud
{
    /// <summary>
    /// Data Transfer Object(DTO) class to hold response from SSO
    /// </summary>
    public class SSOResponseWrapper
    {
        /// <summary>
        /// SSO response code [myAccount SSO API]
        /// </summary>
        [JsonProperty(PropertyName = "ResponseCode")]
        public SSOCode Code { get; set; }

        /// <summary>
        /// SSO response message [myAccount SSO API]
        /// </summary>
        [JsonProperty(PropertyName = "ResponseBody")]
        public string Message { get; set; }

        /// <summary>
        /// User DTO
        /// </summary>
        [JsonProperty(PropertyName = "Person")]
        public SSOUserDTO User { get; set; }
    }
}
