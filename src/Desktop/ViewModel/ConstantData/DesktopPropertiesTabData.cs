/*
 * Fixed lists of properties-dialog tabs for the desktop client, one per kind of properties window:
 * environment, project, object, user, user group and security role. Each entry puts a tab view
 * model, chosen by its TabControlSelection, in the Default group. Objects get property,
 * related-content and security tabs. Security roles get only a general tab, and all others get
 * only a property tab.
 */
using System.Collections.Generic;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Enums.Plugin;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.PropertiesViewModels;

namespace Workstation.Desktop.ViewModel.ConstantData
{
	public class DesktopPropertiesTabData : IPropertiesTabData
	{
		/// <summary>
		/// Each list is built once per instance, so every read returns the same list and the same
		/// tab view models, and changes to them persist for that instance.
		/// </summary>
		public List<WidgetCollectionDataItem<IPropertiesTabViewModel>> EnvironmentPropertiesTabs { get; } =
		new List<WidgetCollectionDataItem<IPropertiesTabViewModel>>
		{
			new WidgetCollectionDataItem<IPropertiesTabViewModel>
			{
				// Group names are the enum member's string form, for example "Default".
				GroupName = PropertiesTabsSection.Default.ToString(),
				DataItem = new PropertiesTabViewModel(TabControlSelection.PropertyTab)
			}
		};

		public List<WidgetCollectionDataItem<IPropertiesTabViewModel>> ProjectPropertiesTabs { get; } =
		new List<WidgetCollectionDataItem<IPropertiesTabViewModel>>
		{
			new WidgetCollectionDataItem<IPropertiesTabViewModel>
			{
				GroupName = PropertiesTabsSection.Default.ToString(),
				DataItem = new PropertiesTabViewModel(TabControlSelection.PropertyTab)
			}
		};

		/// <summary>
		/// The only list with more than one entry. All three entries share the Default group and
		/// differ only by tab selection.
		/// </summary>
		public List<WidgetCollectionDataItem<IPropertiesTabViewModel>> ObjectPropertiesTabs { get; } =
		new List<WidgetCollectionDataItem<IPropertiesTabViewModel>>
		{
			new WidgetCollectionDataItem<IPropertiesTabViewModel>
			{
				GroupName = PropertiesTabsSection.Default.ToString(),
				DataItem = new PropertiesTabViewModel(TabControlSelection.PropertyTab)
			},
			new WidgetCollectionDataItem<IPropertiesTabViewModel>
			{
				GroupName = PropertiesTabsSection.Default.ToString(),
				DataItem = new PropertiesTabViewModel(TabControlSelection.RelatedContentTab)
			},
			new WidgetCollectionDataItem<IPropertiesTabViewModel>
			{
				GroupName = PropertiesTabsSection.Default.ToString(),
				DataItem = new PropertiesTabViewModel(TabControlSelection.SecurityTab)
			}

		};

		public List<WidgetCollectionDataItem<IPropertiesTabViewModel>> UserPropertiesTabs { get; } =
		new List<WidgetCollectionDataItem<IPropertiesTabViewModel>>
		{
			new WidgetCollectionDataItem<IPropertiesTabViewModel>
			{
				GroupName = PropertiesTabsSection.Default.ToString(),
				DataItem = new PropertiesTabViewModel(TabControlSelection.PropertyTab)
			}
		};

		public List<WidgetCollectionDataItem<IPropertiesTabViewModel>> UserGroupPropertiesTabs { get; } =
		new List<WidgetCollectionDataItem<IPropertiesTabViewModel>>
		{
			new WidgetCollectionDataItem<IPropertiesTabViewModel>
			{
				GroupName = PropertiesTabsSection.Default.ToString(),
				DataItem = new PropertiesTabViewModel(TabControlSelection.PropertyTab)
			}
		};

		/// <summary>
		/// Uses GeneralTab where every other list uses PropertyTab.
		/// </summary>
		public List<WidgetCollectionDataItem<IPropertiesTabViewModel>> SecurityRolePropertiesTabs { get; } =
		new List<WidgetCollectionDataItem<IPropertiesTabViewModel>>
		{
			new WidgetCollectionDataItem<IPropertiesTabViewModel>
			{
				GroupName = PropertiesTabsSection.Default.ToString(),
				DataItem = new PropertiesTabViewModel(TabControlSelection.GeneralTab)
			}
		};
	}
}
