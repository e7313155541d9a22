/*
 * Plugin menu entry; JSON maps Item and Location to the lowercase keys item and location, while
 * PackageId carries no JsonProperty attribute.
 */
namespace Workstation.Model.DTO.Plugin
{
    using Newtonsoft.Json;
    using Workstation.ViewModel.Enums;
    public interface IPluginMenuItem
    {
        string PackageId { get; set; }
        [JsonProperty("item")]
        string Item { get; set; }
        [JsonProperty("location")]
        PluginLocationDTO<MenuSectionType> Location { get; set; }
    }
}
