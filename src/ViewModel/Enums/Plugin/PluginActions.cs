/*
 * Plugin action kinds, serialized through EnumSerializeConverter; NotSet is the zero default.
 */
using Newtonsoft.Json;
using Workstation.Model.Services.Converters;

namespace Workstation.ViewModel.Enums.Plugin
{
    [JsonConverter(typeof(EnumSerializeConverter), true)]
    public enum PluginActions
    {
        NotSet,

        EditCard,

        NewCard
    }
}
