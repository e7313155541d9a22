/*
 * Decides which application menu entries are shown and fills their sub-menus and labels. It works
 * from an IApplicationMenuItemViewModel's view mode, smart folder, parent browsing node and
 * selected objects. The arrange-by and sort-by sub-menus are built from the injected services:
 * each service first says whether the menu is enabled for the smart folder, then yields the
 * entries, and a Reserved value becomes a separator. The Is...Visible helpers are plain
 * predicates. The Update... helpers rewrite the Text of an existing MenuDataItem from localized
 * format strings, based on how many objects are selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Local;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Widgets.Menus;

namespace Workstation.ViewModel.Services.Menu.MenuFactories
{
  /// <summary>
  /// Base for menu factories; adds the arrange-by and sort-by services to what MenuFactoryBase
  /// already holds.
  /// </summary>
  public class ApplicationMenuFactoryBase : MenuFactoryBase
  {
    #region "Variables"

    /// <summary>
    /// Supplies the enabled state and ordered entries for the Arrange By sub-menu.
    /// </summary>
    private IArrangeByService _arrangeByService;
    /// <summary>
    /// Supplies the enabled state and per-entry data, including each entry's own enabled flag, for
    /// the Sort By sub-menu.
    /// </summary>
    private ISortByService _sortByService;

    #endregion "Variables"

    #region "Constructor"

     public ApplicationMenuFactoryBase(ILocalizedConstantsService localizedConstantsService, IWindowService windowService, IArrangeByService arrangeByService,
                                       ISortByService sortByService, IMessenger messenger, IPluginManager pluginManager)
      : base(localizedConstantsService, windowService, messenger, pluginManager)
    {
      this._arrangeByService = arrangeByService;
      this._sortByService = sortByService;
    }

    #endregion "Constructor"

    #region "Helpers"

    /// <summary>
    /// Folder mode shows the view menus whatever the smart folder is. Otherwise the listed smart
    /// folders hide them and any other, for example Dossiers, shows them.
    /// </summary>
    protected bool AreViewMenusVisible(ViewMode viewMode, SmartFolder smartFolder)
    {
      if (viewMode == Workstation.ViewModel.Enums.ViewMode.FolderMode)
        return true;
      switch (smartFolder)
      {
        case SmartFolder.MyLibrary:
        case SmartFolder.GettingStarted:
        case SmartFolder.UserManagement:
        case SmartFolder.Community:
        case SmartFolder.Topology:
        case SmartFolder.Certificates:
        case SmartFolder.License:
        case SmartFolder.PluginContent:
          return false;
      }
      return true;
    }

    /// <summary>
    /// When the service reports the smart folder as disabled, Children is set to null instead of an
    /// empty list. Otherwise the children are rebuilt from scratch in the order the service returns
    /// them.
    /// </summary>
    protected void PopulateArrangeBySubMenus(
      MenuDataItem arrangeByMenu,
      SmartFolder browsingObjectKey,
      IWorkstationObject parentBrowsingNode,
      GalaSoft.MvvmLight.Command.RelayCommand<MenuDataItem> arrangeByCommand,
      ArrangeBy arrangeBy,
      Func<MenuDataItem> separator)
    {
      bool flag = this._arrangeByService.IsEnabled(browsingObjectKey);
      arrangeByMenu.IsEnabled = flag;
      if (!flag)
      {
        arrangeByMenu.Children = null;
      }
      else
      {
        List<MenuDataItem> menuDataItemList = new List<MenuDataItem>();
        foreach (ArrangeBy datum in this._arrangeByService.GetData(browsingObjectKey, parentBrowsingNode))
        {
          // Reserved is not a real arrangement; the caller's separator factory is invoked once for
          // each Reserved entry.
          if (datum == ArrangeBy.Reserved)
          {
            menuDataItemList.Add(separator());
          }
          else
          {
            // Every entry is enabled. arrangeBy == datum is passed so the current arrangement's
            // entry is flagged apart from the rest, and the enum name is passed along with the
            // localized text.
            MenuDataItem menuDataItem = new MenuDataItem(MenuItems.ViewArrangeBy, this._localizedConstantsService.GetLocalizedEnumDescription((Enum) datum), arrangeByCommand, Visibility.Visible, datum.ToString(), true, true, arrangeBy == datum, null, null, MenuIcon.Unset, null);
            menuDataItemList.Add(menuDataItem);
          }
        }
        arrangeByMenu.Children = menuDataItemList;
      }
    }

    /// <summary>
    /// Works like PopulateArrangeBySubMenus, but each entry's enabled state comes from the
    /// service's item. The direction entries are also flagged from isAscending instead of from
    /// sortBy.
    /// </summary>
    protected void PopulateSortBySubMenus(
      MenuDataItem sortByMenu,
      SmartFolder browsingObjectKey,
      IWorkstationObject parentBrowsingNode,
      GalaSoft.MvvmLight.Command.RelayCommand<MenuDataItem> sortByCommand,
      SortBy sortBy,
      bool isAscending,
      Func<MenuDataItem> separator)
    {
      bool flag = this._sortByService.IsEnabled(browsingObjectKey);
      sortByMenu.IsEnabled = flag;
      if (!flag)
      {
        sortByMenu.Children = null;
      }
      else
      {
        // Repeats the assignment already made from flag, which is true on this branch.
        sortByMenu.IsEnabled = true;
        List<MenuDataItem> menuDataItemList = new List<MenuDataItem>();
        // Cast throws InvalidCastException if GetData yields anything other than
        // WidgetCollectionDataItem<SortBy>.
        foreach (WidgetCollectionDataItem<SortBy> collectionDataItem in this._sortByService.GetData(browsingObjectKey, parentBrowsingNode, null).Cast<WidgetCollectionDataItem<SortBy>>())
        {
          SortBy sortByItem = collectionDataItem.DataItem;
          if (sortByItem == SortBy.Reserved)
          {
            menuDataItemList.Add(separator());
          }
          else
          {
            // Ascend and Descend follow the direction flag; any other entry is compared with the
            // current sort field. For example, with isAscending false, Descend yields true and
            // Ascend yields false. The function is evaluated once, when the item is built.
            Func<bool> func = () =>
            {
              switch (sortByItem)
              {
                case SortBy.Ascend:
                  return isAscending;
                case SortBy.Descend:
                  return !isAscending;
                default:
                  return sortBy == sortByItem;
              }
            };
            string description = this._localizedConstantsService.GetLocalizedEnumDescription((Enum) sortByItem);
            MenuDataItem menuDataItem = new MenuDataItem(MenuItems.ViewSortBy, description, sortByCommand, Visibility.Visible, sortByItem.ToString(), collectionDataItem.IsEnabled, true, func(), null, null, MenuIcon.Unset, null);
            menuDataItemList.Add(menuDataItem);
          }
        }
        sortByMenu.Children = menuDataItemList;
      }
    }

    /// <summary>
    /// Only dossiers and Report Services documents qualify.
    /// </summary>
    protected bool IsSuitableToShare(ClientObjectType wsObjType)
    {
      if (wsObjType == ClientObjectType.Dossier || wsObjType == ClientObjectType.ReportServicesDocument)
        return true;
      return false;
    }

    /// <summary>
    /// Dossiers returns true before the other checks, even though IsInSpecialSmartFolder also lists
    /// it. Environments, the other special folders, the project list and a LocalProject parent all
    /// hide the entry.
    /// </summary>
    protected bool IsNewDossierVisible(IApplicationMenuItemViewModel vm)
    {
      SmartFolder smartFolder = vm.SmartFolder;
      bool flag1 = smartFolder == SmartFolder.Environments;
      bool flag2 = smartFolder == SmartFolder.Dossiers;
      bool flag3 = vm.ParentBrowsingNode is LocalProject;
      if (flag2)
        return true;
      return !flag1 && !this.IsInSpecialSmartFolder(smartFolder) && !this.IsBrowsingProjects(vm) && !flag3;
    }

    /// <summary>
    /// The project list is being browsed when there is no parent, or the parent is an environment,
    /// while in plain folder browsing (None or Folder).
    /// </summary>
    private bool IsBrowsingProjects(IApplicationMenuItemViewModel vm) => (vm.ParentBrowsingNode == null || vm.ParentBrowsingNode is IWorkstationEnvironment) && (vm.SmartFolder == SmartFolder.None || vm.SmartFolder == SmartFolder.Folder);

    /// <summary>
    /// Needs a real parent that is neither a project nor an environment, and plain folder browsing.
    /// </summary>
    protected bool IsNewFolderVisible(IApplicationMenuItemViewModel vm) => !(vm.ParentBrowsingNode is IWorkstationProject) && !(vm.ParentBrowsingNode is IWorkstationEnvironment) && vm.ParentBrowsingNode != null && (vm.SmartFolder == SmartFolder.None || vm.SmartFolder == SmartFolder.Folder);

    /// <summary>
    /// Reserved is counted as special along with the content-type and service folders.
    /// </summary>
    protected bool IsInSpecialSmartFolder(SmartFolder smartFolder)
    {
      switch (smartFolder)
      {
        case SmartFolder.Dossiers:
        case SmartFolder.Reports:
        case SmartFolder.Documents:
        case SmartFolder.Datasets:
        case SmartFolder.DataPrep:
        case SmartFolder.HyperCards:
        case SmartFolder.Filters:
        case SmartFolder.Metrics:
        case SmartFolder.Reserved:
        case SmartFolder.MyLibrary:
        case SmartFolder.GettingStarted:
        case SmartFolder.UserManagement:
        case SmartFolder.Community:
        case SmartFolder.Scripts:
        case SmartFolder.PluginContent:
          return true;
        default:
          return false;
      }
    }

    protected bool IsInMyLibrary(SmartFolder smartFolder) => smartFolder == Workstation.ViewModel.Enums.SmartFolder.MyLibrary;

    /// <summary>
    /// A null view model or an empty selection hides Share. One unsuitable object, such as a Grid
    /// next to a Dossier, hides it too.
    /// </summary>
    protected bool IsShareVisible(IApplicationMenuItemViewModel vm) => vm?.SelectedObjects != null && vm.SelectedObjects.Count != 0 && vm.SelectedObjects.All<IWorkstationObject>(p => this.IsSuitableToShare(p.WorkstationObjectType));

    /// <summary>
    /// Uses the same parent and folder rules as IsNewFolderVisible, and also requires a non-empty
    /// selection.
    /// </summary>
    protected bool IsNewFolderFromObjectVisible(IApplicationMenuItemViewModel vm)
    {
      if (vm.ParentBrowsingNode is IWorkstationProject || vm.ParentBrowsingNode is IWorkstationEnvironment || vm.ParentBrowsingNode == null)
        return false;
      return (vm.SmartFolder == SmartFolder.None || vm.SmartFolder == Workstation.ViewModel.Enums.SmartFolder.Folder) && !vm.SelectedObjects.IsEmpty<IWorkstationObject>();
    }

    /// <summary>
    /// A single selection shows the truncated object name. Any other count, for example 3, is
    /// formatted into the plural string, and a count of 0 would also take that path.
    /// </summary>
    protected void UpdateNewFolderFromObjectMenuItem(IApplicationMenuItemViewModel vm, MenuDataItem data)
    {
      int count = vm.SelectedObjects.Count;
      if (count == 1)
        data.Text = string.Format(this._localizedConstantsService.NEWFOLDER_FROMOBJ_MENU, (object) vm.SelectedObject.Name.TruncateString());
      else
        data.Text = string.Format(this._localizedConstantsService.NEWFOLDER_FROMITEMS_MENU, (object) count);
    }

    /// <summary>
    /// Every selected object must be a Chart, Grid, Dataset, Cube or AppSchemaCube. The open
    /// operation must also be available and the selection must come from one project.
    /// </summary>
    protected bool IsNewDossierFromObjectVisible(IApplicationMenuItemViewModel vm)
    {
      if (vm.SelectedObjects.IsEmpty<IWorkstationObject>() || !vm.SelectedObjects.All<IWorkstationObject>(x =>
      {
        if (x.WorkstationObjectType != ClientObjectType.Chart && x.WorkstationObjectType != ClientObjectType.Grid && x.WorkstationObjectType != ClientObjectType.Dataset && x.WorkstationObjectType != ClientObjectType.Cube)
          return x.WorkstationObjectType == ClientObjectType.AppSchemaCube;
        return true;
      }) || !vm.IsOpenOperationAvailable)
        return false;
      return vm.AreSelectedObjectsInSameProject;
    }

    protected void UpdateNewDossierFromObjectMenuItem(IApplicationMenuItemViewModel vm, MenuDataItem data)
    {
      int count = vm.SelectedObjects.Count;
      if (count == 1)
        data.Text = string.Format(this._localizedConstantsService.NEWDOSSIER_FROM_CLIENT_OBJECT_MENU, (object) vm.SelectedObject.Name.TruncateString());
      else
        data.Text = string.Format(this._localizedConstantsService.NEWDOSSIER_FROM_CLIENT_OBJECT_COUNTS_MENU, (object) count);
    }

    /// <summary>
    /// Only a selected RestEnvironment that is not in maintenance mode can be edited; a null view
    /// model yields false.
    /// </summary>
    protected bool IsEditEnvironmentVisible(IApplicationMenuItemViewModel vm) => vm?.SelectedObject is RestEnvironment selectedObject && selectedObject.Status != ConnectionStatus.MaintenanceMode;

    protected void UpdateDisconnectRestEnvMenuItem(IApplicationMenuItemViewModel vm, MenuDataItem data)
    {
      // The text is reset to the base menu's default first, so a reused item does not keep the
      // maintenance label from an earlier selection.
      data.Text = this.GetMenu(data.Id).Text;
      // Only the first RestEnvironment in the selection decides the label.
      RestEnvironment restEnvironment1 = vm?.SelectedObjects?.Where<IWorkstationObject>(e => e is RestEnvironment).Cast<RestEnvironment>().FirstOrDefault<RestEnvironment>();
      if (restEnvironment1 == null || restEnvironment1.Status != ConnectionStatus.MaintenanceMode)
        return;
      data.Text = this._localizedConstantsService.ExitMaintenanceModeMenu;
    }

    #endregion "Helpers"
  }
}
