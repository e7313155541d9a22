/*
 * Supplies one list of properties tab view models for each kind of item: environment, project,
 * object, user group, user and security role. Each entry is wrapped in a WidgetCollectionDataItem.
 * The element type matches the default tabs that IPluginManager.GetPropertiesTabs accepts.
 */
using System.Collections.Generic;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.PropertiesViewModels;

namespace Workstation.ViewModel.Interfaces
{
    public interface IPropertiesTabData
    {
        List<WidgetCollectionDataItem<IPropertiesTabViewModel>> EnvironmentPropertiesTabs { get; }
        List<WidgetCollectionDataItem<IPropertiesTabViewModel>> ProjectPropertiesTabs { get; }
        List<WidgetCollectionDataItem<IPropertiesTabViewModel>> ObjectPropertiesTabs { get; }
        List<WidgetCollectionDataItem<IPropertiesTabViewModel>> UserGroupPropertiesTabs { get; }
        List<WidgetCollectionDataItem<IPropertiesTabViewModel>> UserPropertiesTabs { get; }
        List<WidgetCollectionDataItem<IPropertiesTabViewModel>> SecurityRolePropertiesTabs { get; }
    }
}
