/*
 * Plugin selector kinds: Default (0) or Application (1).
 */
namespace Workstation.ViewModel.Enums.Plugin
{
    public enum PluginSelectorType
    {
        Default,

        Application
    }
}
