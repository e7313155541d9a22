/*
 * Object kinds a plugin can target, serialized by Newtonsoft through EnumSerializeConverter.
 * Values are implicit, from Default at 0 to Filter at 24, so reordering renumbers later members.
 */
using System;
using Workstation.Model.Services.Converters;
using Newtonsoft.Json;

namespace Workstation.ViewModel.Enums.Plugin
{
    [JsonConverter(typeof(EnumSerializeConverter), true)]
    public enum PluginObjectType
    {
        Default,

        Folder,

        Dossier,

        Dataset,

        Document,

        Application,

        Environment,

        UserGroup,

        User,

        Card,

        Cube,

        Report,

        Metric,

        Attribute,

        CustomGroup,

        Template,

        DrillMap,

        Consolidation,

        ConsolidationElement,

        Prompt,

        Subtotal,

        PythonScript,

        JupyterNotebook,

        Fact,

        Filter
    }
}
