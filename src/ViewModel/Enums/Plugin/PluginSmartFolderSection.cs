/*
 * Section a plugin smart folder is listed under, serialized through EnumSerializeConverter;
 * Library is zero.
 */
using Newtonsoft.Json;
using Workstation.Model.Services.Converters;

namespace Workstation.ViewModel.Enums.Plugin
{
    [JsonConverter(typeof(EnumSerializeConverter), true)]
    public enum PluginSmartFolderSection
    {
        Library,

        Documents,

        Manage,

        Resources,

        Other
    }
}
