/*
 * Plugin smart folder kinds; unlike PluginSmartFolderSection, no JSON converter attribute; Default
 * is zero.
 */
namespace Workstation.ViewModel.Enums.Plugin
{
    public enum PluginSmartFolderType
    {
        Default,

        Applications,

        Environments,

        Dossiers,

        Documents,

        Reports,

        Datasets,

        HyperCards,

        FolderBrowsing,

        PluginContent
    }
}
