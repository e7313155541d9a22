using Newtonsoft.Json;
using Workstation.Model.Domain;
using Workstation.Utils.Extensions;

namespace Workstation.Model.DTO.Plugin
{
    /// <summary>
    /// Represents the parameters of the plugin (project)
    /// that are sent along with the Javascript function
    /// </summary>
    public class PluginProjectInfoDTO
    {
        /// <summary>
        /// Class Constructor
        /// </summary>
        public PluginProjectInfoDTO() { }

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="proj">The IWorkstationProject object</param>
        public PluginProjectInfoDTO(IWorkstationProject proj)
        {
            // A null project throws here, before any field is read.
            proj.EnsureObjectNotNull(nameof(proj));
            // Only the id and the name reach the script function.
            Id   = proj.Id;
            Name = proj.Name;
        }

        /// <summary>
        /// The project's ID
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// The project's name
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
