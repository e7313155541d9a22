/*
 * Reads the JSON "type" array into a list of UserOrGroupSourceType values.
 */
using Newtonsoft.Json;
using Workstation.ViewModel.Enums;
using System.Collections.Generic;
using Workstation.Utils;

namespace Workstation.Model.DTO.UserManagement
{
    public class UserOrGroupSourceDTO
    {
        [JsonProperty("type")]
        public List<UserOrGroupSourceType> Types { get; set; }
    }
}
