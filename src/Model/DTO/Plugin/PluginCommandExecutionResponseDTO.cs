using Newtonsoft.Json;

namespace Workstation.Model.DTO.Plugin
{
    /// <summary>
    /// Represents the result of the execution of a script / function for the CanExecute,
    /// IsVisible and Enabled
    /// </summary>
    public class PluginCommandExecutionResponseDTO
    {
        /// <summary>
        /// The script function's result may also carry a URL, which is read from "url".
        /// </summary>
        [JsonProperty("url")]
        public string Url { get; set; }

        /// <summary>
        /// The result of the execution of a script/function
        /// </summary>
        [JsonProperty("responseValue")]
        public bool ResponseValue { get; set; }

        /// <summary>
        /// An optional error message
        /// </summary>
        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
