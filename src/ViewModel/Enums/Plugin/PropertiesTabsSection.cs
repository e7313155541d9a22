/*
 * Where a plugin properties tab is placed, serialized through EnumSerializeConverter; Default is
 * zero.
 */
using Newtonsoft.Json;
using Workstation.Model.Services.Converters;

namespace Workstation.ViewModel.Enums.Plugin
{
    [JsonConverter(typeof(EnumSerializeConverter), true)]
    public enum PropertiesTabsSection
    {
        Default,

        General,

        Plugin
    }
}
