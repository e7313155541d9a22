/*
 * Wraps a smart folder value, PluginContent unless another is given, and carries the plugin
 * folder's details alongside it.
 */
using Workstation.Model.Domain.Plugin;
using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel.Classes
{
    public class PluginSmartFolderWidgetCollectionDataItem : WidgetCollectionDataItem<SmartFolder>
    {
        public PluginSmartFolderWidgetCollectionDataItem(SmartFolder smartfolder = SmartFolder.PluginContent) : base(smartfolder)
        {
        }

        public PluginSmartFolder SmartFolderInfo { get; set; }
    }
}
