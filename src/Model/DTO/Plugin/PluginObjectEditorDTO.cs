/*
 * Binds a plugin item to one object type; PackageId is set in code and is never read from or
 * written to JSON.
 */
using Newtonsoft.Json;
using Workstation.ViewModel.Enums.Plugin;

namespace Workstation.Model.DTO.Plugin
{
    public class PluginObjectEditorDTO
    {
        public PluginObjectType ObjectType { get; set; }

        public string Item { get; set; }

        [JsonIgnore]
        public string PackageId { get; set; }
    }
}
