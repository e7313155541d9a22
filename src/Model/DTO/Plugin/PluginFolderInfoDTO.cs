using Newtonsoft.Json;
using Workstation.Model.Domain;
using Workstation.Utils.Extensions;

namespace Workstation.Model.DTO.Plugin
{
    /// <summary>
    /// Represents the parameters of the plugin (folder)
    /// that are sent along with the Javascript function
    /// </summary>
    public class PluginFolderInfoDTO
    {
        /// <summary>
        /// Class Constructor
        /// </summary>
        public PluginFolderInfoDTO() { }

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="folder">The IWorkstationContainer object</param>
        public PluginFolderInfoDTO(IWorkstationContainer folder)
        {
            // A null folder throws here, before any field is read.
            folder.EnsureObjectNotNull(nameof(folder));
            // Only the id and the name reach the script function.
            Id = folder.Id;
            Name = folder.Name;
        }

        /// <summary>
        /// The folder's ID
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// The folder's name
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
