/*
 * Builds the lists of properties tabs offered for environments, projects, general objects, user
 * groups, users and security roles. Each entry pairs a group name with a newly constructed
 * PropertiesTabViewModel for one TabControlSelection value. The lists are created once, when an
 * instance is constructed. Every getter returns that same mutable list, so items added or removed
 * through one read persist for the life of the instance.
 */
using System.Collections.Generic;

using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums.Plugin;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.PropertiesViewModels;

namespace Workstation.ViewModel.ConstantData
{
    /// <summary>
    /// Every list except the security role one starts with PropertyTab. Entries keep their
    /// declaration order, which is the order seen by anything enumerating a list.
    /// </summary>
    public class PropertiesTabData : IPropertiesTabData
    {
        #region Public Properties

        /// <summary>
        /// Three entries: the property, add-in and platform analytics tabs.
        /// </summary>
        public List<WidgetCollectionDataItem<IPropertiesTabViewModel>> EnvironmentPropertiesTabs { get; } = new List<WidgetCollectionDataItem<IPropertiesTabViewModel>>()
        {
            new WidgetCollectionDataItem<IPropertiesTabViewModel>
            {
                // Enum ToString yields the member name "Default", so the group key is that text.
                // Every entry in this class uses it, which puts all tabs in one group.
                GroupName = PropertiesTabsSection.Default.ToString(),
                DataItem = new PropertiesTabViewModel(Enums.TabControlSelection.PropertyTab)
            },
            new WidgetCollectionDataItem<IPropertiesTabViewModel>
            {
                GroupName = PropertiesTabsSection.Default.ToString(),
                DataItem = new PropertiesTabViewModel(Enums.TabControlSelection.AddinTab)
            },
            new WidgetCollectionDataItem<IPropertiesTabViewModel>
            {
                GroupName = PropertiesTabsSection.Default.ToString(),
                DataItem = new PropertiesTabViewModel(Enums.TabControlSelection.PlatformAnalyticsTab)
            }
        };

        /// <summary>
        /// Five entries. Each entry constructs its own view model, so this list's PropertyTab is a
        /// different object from the PropertyTab in the environment or object lists. State held by
        /// one does not appear in the others.
        /// </summary>
        public List<WidgetCollectionDataItem<IPropertiesTabViewModel>> ProjectPropertiesTabs { get; } = new List<WidgetCollectionDataItem<IPropertiesTabViewModel>>()
        {
            new WidgetCollectionDataItem<IPropertiesTabViewModel>
            {
                GroupName = PropertiesTabsSection.Default.ToString(),
                DataItem = new PropertiesTabViewModel(Enums.TabControlSelection.PropertyTab)
            },
            new WidgetCollectionDataItem<IPropertiesTabViewModel>
            {
                GroupName = PropertiesTabsSection.Default.ToString(),
                DataItem = new PropertiesTabViewModel(Enums.TabControlSelection.ActivityTab)
            },
            new WidgetCollectionDataItem<IPropertiesTabViewModel>
            {
                GroupName = PropertiesTabsSection.Default.ToString(),
                DataItem = new PropertiesTabViewModel(Enums.TabControlSelection.ApplicationAccessAndRolesTab)
            },
            new WidgetCollectionDataItem<IPropertiesTabViewModel>
            {
                GroupName = PropertiesTabsSection.Default.ToString(),
                DataItem = new PropertiesTabViewModel(Enums.TabControlSelection.CacheManagementTab)
            },
            new WidgetCollectionDataItem<IPropertiesTabViewModel>
            {
                GroupName = PropertiesTabsSection.Default.ToString(),
                DataItem = new PropertiesTabViewModel(Enums.TabControlSelection.DatasetStorageQuotaTab)
            }
        };

        /// <summary>
        /// Shares PropertyTab and ActivityTab with the project list. It then adds related content,
        /// security and VLDB tabs, for five entries in all.
        /// </summary>
        public List<WidgetCollectionDataItem<IPropertiesTabViewModel>> ObjectPropertiesTabs { get; } = new List<WidgetCollectionDataItem<IPropertiesTabViewModel>>()
        {
            new WidgetCollectionDataItem<IPropertiesTabViewModel>
            {
                GroupName = PropertiesTabsSection.Default.ToString(),
                DataItem = new PropertiesTabViewModel(Enums.TabControlSelection.PropertyTab)
            },
            new WidgetCollectionDataItem<IPropertiesTabViewModel>
            {
                GroupName = PropertiesTabsSection.Default.ToString(),
                DataItem = new PropertiesTabViewModel(Enums.TabControlSelection.ActivityTab)
            },
            new WidgetCollectionDataItem<IPropertiesTabViewModel>
            {
                GroupName = PropertiesTabsSection.Default.ToString(),
                DataItem = new PropertiesTabViewModel(Enums.TabControlSelection.RelatedContentTab)
            },
            new WidgetCollectionDataItem<IPropertiesTabViewModel>
            {
                GroupName = PropertiesTabsSection.Default.ToString(),
                DataItem = new PropertiesTabViewModel(Enums.TabControlSelection.SecurityTab)
            },
            new WidgetCollectionDataItem<IPropertiesTabViewModel>
            {
                GroupName = PropertiesTabsSection.Default.ToString(),
                DataItem = new PropertiesTabViewModel(Enums.TabControlSelection.VLDBTab)
            }
        };

        /// <summary>
        /// A single entry, so user groups get only the property tab.
        /// </summary>
        public List<WidgetCollectionDataItem<IPropertiesTabViewModel>> UserGroupPropertiesTabs { get; } = new List<WidgetCollectionDataItem<IPropertiesTabViewModel>>()
        {
            new WidgetCollectionDataItem<IPropertiesTabViewModel>
            {
                GroupName = PropertiesTabsSection.Default.ToString(),
                DataItem = new PropertiesTabViewModel(Enums.TabControlSelection.PropertyTab)
            }
        };
        
        /// <summary>
        /// Pairs the property tab with UserActivityTab, which is a different selection from the
        /// ActivityTab used in the project and object lists.
        /// </summary>
        public List<WidgetCollectionDataItem<IPropertiesTabViewModel>> UserPropertiesTabs { get; } = new List<WidgetCollectionDataItem<IPropertiesTabViewModel>>()
        {
            new WidgetCollectionDataItem<IPropertiesTabViewModel>
            {
                GroupName = PropertiesTabsSection.Default.ToString(),
                DataItem = new PropertiesTabViewModel(Enums.TabControlSelection.PropertyTab)
            },
            new WidgetCollectionDataItem<IPropertiesTabViewModel>
            {
                GroupName = PropertiesTabsSection.Default.ToString(),
                DataItem = new PropertiesTabViewModel(Enums.TabControlSelection.UserActivityTab)
            }
        };
                
        /// <summary>
        /// Uses GeneralTab and PrivilegesTab and, unlike every other list here, has no PropertyTab.
        /// </summary>
        public List<WidgetCollectionDataItem<IPropertiesTabViewModel>> SecurityRolePropertiesTabs { get; } = new List<WidgetCollectionDataItem<IPropertiesTabViewModel>>()
        {
            new WidgetCollectionDataItem<IPropertiesTabViewModel>
            {
                GroupName = PropertiesTabsSection.Default.ToString(),
                DataItem = new PropertiesTabViewModel(Enums.TabControlSelection.GeneralTab)
            },
            new WidgetCollectionDataItem<IPropertiesTabViewModel>
            {
                GroupName = PropertiesTabsSection.Default.ToString(),
                DataItem = new PropertiesTabViewModel(Enums.TabControlSelection.PrivilegesTab)
            }
        };

        #endregion
    }
}
