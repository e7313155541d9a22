/*
 * Reply to a password reset request. JSON IsAvailable maps to IsSuccess, and ReturnInformation
 * maps to Message.
 */
using Newtonsoft.Json;

namespace Workstation.Model.DTO.Cloud
{
    public class ResetPasswordResponse
    {
        [JsonProperty(PropertyName ="IsAvailable")]
        public bool IsSuccess { get; set; }

        public string SecurityQuestion { get; set; }

        [JsonProperty(PropertyName = "ReturnInformation")]
        public string Message { get; set; }
    }
}
