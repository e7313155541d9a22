/*
 * Translates between the workstation's own object and smart-folder enums and the plugin-facing
 * ones using three static dictionaries. Forward lookups use TryGetValue and fall back to a Default
 * member for anything not listed. Reverse lookups scan a dictionary's pairs and return the key of
 * the first pair whose value matches, or a fallback when none does. The smart-folder reverse
 * lookup reads the native-support map, not the full smart-folder map, so only types listed there
 * can round-trip.
 */
using System.Collections.Generic;
using Workstation.Model.Enums;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Enums.Plugin;

namespace Workstation.ViewModel.Utils.Plugin
{
    public static class PluginTypesHelper
    {
        /// <summary>
        /// Several client types share one plugin type: Grid and Chart both map to Report, and
        /// TrainingMetric and Metric both map to Metric. Converting such a plugin type back
        /// therefore yields a single client type, whichever matching pair the enumeration meets
        /// first.
        /// </summary>
        private static Dictionary<ClientObjectType, PluginObjectType> _clientTypeMap { get; } = new Dictionary<ClientObjectType, PluginObjectType>
        {
            {ClientObjectType.RestProject, PluginObjectType.Application},
            {ClientObjectType.Dossier, PluginObjectType.Dossier},
            {ClientObjectType.RestEnvironment, PluginObjectType.Environment},
            {ClientObjectType.Dataset, PluginObjectType.Dataset},
            {ClientObjectType.Cube, PluginObjectType.Cube},
            {ClientObjectType.Folder, PluginObjectType.Folder},
            {ClientObjectType.ReportServicesDocument, PluginObjectType.Document},
            {ClientObjectType.UserGroup, PluginObjectType.UserGroup},
            {ClientObjectType.User, PluginObjectType.User},
            {ClientObjectType.HyperCard, PluginObjectType.Card},
            {ClientObjectType.Grid, PluginObjectType.Report},
            {ClientObjectType.Chart, PluginObjectType.Report},
            {ClientObjectType.Template, PluginObjectType.Template},
            {ClientObjectType.DrillMap, PluginObjectType.DrillMap},

            {ClientObjectType.Consolidation, PluginObjectType.Consolidation},
            {ClientObjectType.ConsolidationElement, PluginObjectType.ConsolidationElement},

            {ClientObjectType.TrainingMetric, PluginObjectType.Metric},
            {ClientObjectType.Prompt, PluginObjectType.Prompt},
            {ClientObjectType.Subtotal, PluginObjectType.Subtotal},
            {ClientObjectType.Metric, PluginObjectType.Metric},
            {ClientObjectType.Attribute, PluginObjectType.Attribute},
            {ClientObjectType.CustomGroup, PluginObjectType.CustomGroup},
            {ClientObjectType.PythonScript, PluginObjectType.PythonScript},
            {ClientObjectType.JupyterNotebook, PluginObjectType.JupyterNotebook},
            {ClientObjectType.Fact, PluginObjectType.Fact},
            {ClientObjectType.Filter, PluginObjectType.Filter}
        };

        /// <summary>
        /// Holds only Documents, so GetPluginNativeTypeFromSmartFolder returns Default for every
        /// other folder and GetSmartFolderFromPluginType resolves only
        /// PluginSmartFolderType.Documents.
        /// </summary>
        private static Dictionary<SmartFolder, PluginSmartFolderType> _smartFolderNativeTypeSupportMap { get; } = new Dictionary<SmartFolder, PluginSmartFolderType>
        {
            {SmartFolder.Documents, PluginSmartFolderType.Documents},
        };

        /// <summary>
        /// Forward-only map used by GetPluginSmartFolderType; for example, SmartFolder.Folder
        /// becomes FolderBrowsing. No reverse lookup reads this map.
        /// </summary>
        private static Dictionary<SmartFolder, PluginSmartFolderType> _smartFolderMap { get; } = new Dictionary<SmartFolder, PluginSmartFolderType>
        {
            {SmartFolder.Applications, PluginSmartFolderType.Applications},
            {SmartFolder.Environments,PluginSmartFolderType.Environments},
            {SmartFolder.Dossiers, PluginSmartFolderType.Dossiers },
            {SmartFolder.Documents, PluginSmartFolderType.Documents},
            {SmartFolder.Reports, PluginSmartFolderType.Reports},
            {SmartFolder.Datasets, PluginSmartFolderType.Datasets},
            {SmartFolder.HyperCards, PluginSmartFolderType.HyperCards},
            {SmartFolder.Folder, PluginSmartFolderType.FolderBrowsing},
            {SmartFolder.PluginContent, PluginSmartFolderType.PluginContent},
        };

        /// <summary>
        /// Extension form; a client type missing from the map, for instance
        /// ClientObjectType.Default, maps to PluginObjectType.Default.
        /// </summary>
        public static PluginObjectType GetPluginObjectType(this ClientObjectType workstationObjectType)
        {
            if (_clientTypeMap.TryGetValue(workstationObjectType, out PluginObjectType pluginObjectType))
            {
                return pluginObjectType;
            }

            return PluginObjectType.Default;
        }

        public static ClientObjectType GetClientObjectType(PluginObjectType pluginObjectType)
        {
            return KeyByValue(pluginObjectType);
        }

        /// <summary>
        /// Linear scan over the map's pairs that breaks on the first match. A plugin type absent
        /// from the values, such as PluginObjectType.Default, yields ClientObjectType.Default, and
        /// PluginObjectType.Report yields either Grid or Chart.
        /// </summary>
        private static ClientObjectType KeyByValue(PluginObjectType pluginObjectType)
        {
            var key = ClientObjectType.Default;
            foreach (var pair in _clientTypeMap)
            {
                if (pair.Value == pluginObjectType)
                {
                    key = pair.Key;
                    break;
                }
            }

            return key;
        }

        /// <summary>
        /// Example: SmartFolder.Reports returns Default here, even though GetPluginSmartFolderType
        /// maps the same folder to Reports.
        /// </summary>
        public static PluginSmartFolderType GetPluginNativeTypeFromSmartFolder(SmartFolder smartFolder)
        {
            if (_smartFolderNativeTypeSupportMap.TryGetValue(smartFolder, out PluginSmartFolderType nativeSmartFolderPluginType))
            {
                return nativeSmartFolderPluginType;
            }
            return PluginSmartFolderType.Default;
        }

        public static SmartFolder GetSmartFolderFromPluginType(PluginSmartFolderType pluginSmartFolderType)
        {
            return SmartFolderKeyByValue(pluginSmartFolderType);
        }

        private static SmartFolder SmartFolderKeyByValue(PluginSmartFolderType pluginSmartFolderType)
        {
            // Reserved is the fallback, so PluginSmartFolderType.Reports gives
            // SmartFolder.Reserved rather than SmartFolder.Reports.
            var key = SmartFolder.Reserved;
            foreach (var pair in _smartFolderNativeTypeSupportMap)
            {
                if (pair.Value == pluginSmartFolderType)
                {
                    key = pair.Key;
                    break;
                }
            }

            return key;
        }

        public static PluginSmartFolderType GetPluginSmartFolderType(SmartFolder smartFolder)
        {
            if (_smartFolderMap.TryGetValue(smartFolder, out PluginSmartFolderType pluginSmartFolderType))
            {
                return pluginSmartFolderType;
            }

            return PluginSmartFolderType.Default;
        }
    }
}
