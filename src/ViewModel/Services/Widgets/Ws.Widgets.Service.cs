/*
 * Builds the option lists for three browsing widgets (arrange-by, view style and sort-by) from the
 * current SmartFolder and the parent browsing node. ArrangeByService and SortByService each pick a
 * list from injected data on every GetData call and store it in a backing field. Their public list
 * property returns that field, or the data's default list when the field is null. ViewStyleService
 * offers a fixed pair of styles and marks each one enabled or disabled for the folder. The two
 * list-returning GetData methods wrap each option in a WidgetCollectionDataItem inside a
 * ListCollectionView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Interfaces;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Local;
using System.ComponentModel;

namespace Workstation.ViewModel.Services.Widgets
{
   public class ArrangeByService : IArrangeByService
   {
      public ArrangeByService( IArrangeByData arrangeByData)
      {
         _arrangeByData = arrangeByData;
      }

      private IArrangeByData _arrangeByData;

      private List<ArrangeBy> _arrangeByList;

      public List<ArrangeBy> ArrangeByList
      {
         // A null field means no folder-specific list was chosen, so the data's default list is
         // returned instead.
         get { return _arrangeByList ?? _arrangeByData.DefaultArrangeByList; }
         set { _arrangeByList = value; }
      }


      /// <summary>
      /// Any list assigned through the ArrangeByList setter is replaced here, because
      /// SelectListByBrowsingObject writes the field on every path.
      /// </summary>
      public List<ArrangeBy> GetData(SmartFolder browsingObjectKey, IWorkstationObject parentBrowsingNode)
      {
         SelectListByBrowsingObject(browsingObjectKey, parentBrowsingNode);
         return ArrangeByList;
      }

      private void SelectListByBrowsingObject(SmartFolder browsingObjectKey, IWorkstationObject parentBrowsingNode)
      {
         // A LocalProject parent takes precedence over the folder key, so its local-files list is
         // used whatever browsingObjectKey says.
         if (parentBrowsingNode is LocalProject)
         {
            _arrangeByList = _arrangeByData.LocalFilesArrangeByList;
            return;
         }


         switch (browsingObjectKey)
         {
            case SmartFolder.Environments:
               _arrangeByList = _arrangeByData.EnvironmentsArrangeByList;
               break;
            case SmartFolder.Applications:
               _arrangeByList = _arrangeByData.ApplicationsArrangeByList;
               break;
            case SmartFolder.MyLibrary:
               _arrangeByList = _arrangeByData.MyLibraryArrangeByList;
               break;
            case SmartFolder.Folder:
               _arrangeByList = _arrangeByData.FolderModeArrangeByList;
               break;
            case SmartFolder.GettingStarted:
            case SmartFolder.UserManagement:
            case SmartFolder.Topology:
            case SmartFolder.Certificates:
            case SmartFolder.License:
            case SmartFolder.PluginContent:
               _arrangeByList = _arrangeByData.NotApplicableArrangeByList;
               break;
            // Keys not listed above, such as SmartFolder.Reserved, leave the field null, so
            // ArrangeByList then yields DefaultArrangeByList.
            default:
               _arrangeByList = null;
               break;
         }
      }

      /// <summary>
      /// This does not read the list chosen by GetData; it works only from the dictionary and the
      /// parent node.
      /// </summary>
      public ArrangeBy GetDefaultArrangeBy(SmartFolder browsingObjectKey, IWorkstationObject parentBrowsingNode)
      {
         if (parentBrowsingNode is LocalProject)
         {
            return ArrangeBy.ByDateModified;
         }

         if (_arrangeByData.DefaultArrangeByValueDictionary.ContainsKey(browsingObjectKey))
         {
            return _arrangeByData.DefaultArrangeByValueDictionary[browsingObjectKey];
         }
         // SmartFolder.Reserved serves as the fallback entry, and the dictionary indexer throws
         // KeyNotFoundException if that entry is absent.
         return _arrangeByData.DefaultArrangeByValueDictionary[SmartFolder.Reserved];
      }

      public bool IsEnabled(SmartFolder browsingObjectKey)
      {
         // Folders missing from the dictionary count as enabled; only an entry explicitly set to
         // false disables the widget.
         return !_arrangeByData.IsEnabledDictionary.ContainsKey(browsingObjectKey) || _arrangeByData.IsEnabledDictionary[browsingObjectKey];
      }
   }

   public class ViewStyleService : IViewStyleService
   {
      /// <summary>
      /// These two styles are the only ones GetData offers, because it clears _viewStyleList before
      /// reading ViewStyleList.
      /// </summary>
      private List<ViewStyle> DefaultViewStyleList = new List<ViewStyle> {ViewStyle.AsIcons, ViewStyle.AsList};


      private List<SmartFolder> _iconViewUnsupportedList = new List<SmartFolder>
       {
          SmartFolder.UserManagement,
          SmartFolder.GettingStarted,
          SmartFolder.Topology,
          SmartFolder.Certificates,
          SmartFolder.License,
          SmartFolder.PluginContent
       };


      /// <summary>
      /// MyLibrary appears here but not in the icon list, so for MyLibrary the icon style stays
      /// enabled and the list style is disabled.
      /// </summary>
      private List<SmartFolder> _listViewUnsupportedList = new List<SmartFolder>
       {
          SmartFolder.UserManagement,
          SmartFolder.GettingStarted,
          SmartFolder.MyLibrary,
          SmartFolder.Topology,
          SmartFolder.Certificates,
          SmartFolder.License,
          SmartFolder.PluginContent
       };

      /// <summary>
      /// Any style other than AsIcons is checked against the list-view set. A folder absent from
      /// both sets enables every style.
      /// </summary>
      private bool IsViewStyleEnabled(SmartFolder smartFolder, ViewStyle viewStyle)
      {
         if (viewStyle == ViewStyle.AsIcons)
         {
            if (_iconViewUnsupportedList.Contains(smartFolder))
            {
               return false;
            }
         }
         else if (_listViewUnsupportedList.Contains(smartFolder))
         {
            return false;
         }

         return true;
      }


      private List<ViewStyle> _viewStyleList;

      public List<ViewStyle> ViewStyleList
      {
         get { return _viewStyleList ?? DefaultViewStyleList; }
         set { _viewStyleList = value; }
      }

      public ListCollectionView GetData(SmartFolder smartFolder, IWorkstationObject parentBrowsingNode)
      {
         // Clearing the field makes ViewStyleList fall back to DefaultViewStyleList, so a value
         // assigned through the setter is ignored here.
         _viewStyleList = null;
         List<WidgetCollectionDataItem<ViewStyle>> viewStyleDataItemList = new List<WidgetCollectionDataItem<ViewStyle>>();
         foreach (var viewStyle in ViewStyleList)
         {
            var viewStyleDataItem = new WidgetCollectionDataItem<ViewStyle> { GroupName = "ViewStyle", DataItem = viewStyle };
            viewStyleDataItem.IsEnabled = IsViewStyleEnabled(smartFolder, viewStyle);
            viewStyleDataItemList.Add(viewStyleDataItem);
         }

         // Every item carries the GroupName "ViewStyle", so grouping on that property puts all
         // items in one group.
         return new ListCollectionView(viewStyleDataItemList) { GroupDescriptions = { new PropertyGroupDescription("GroupName") } };

      }
   }
	
	
	public class SortByService : ISortByService
   {
      public SortByService(ISortByData sortByData)
      {
         _sortByData = sortByData;
      }

      private ISortByData _sortByData;

      private List<SortBy> _sortByList;

      public List<SortBy> SortByList
      {
         get { return _sortByList ?? _sortByData.DefaultSortByList; }
         set { _sortByList = value; }
      }

      /// <summary>
      /// The optional handler is attached to each generated item, so callers learn when an item's
      /// properties change.
      /// </summary>
      public virtual ListCollectionView GetData(SmartFolder browsingObjectKey, IWorkstationObject parentBrowsingNode, PropertyChangedEventHandler propertyChangedHandler = null)
      {
         SelectListByBrowsingObject(browsingObjectKey, parentBrowsingNode);
         return ConvertListToCollectionView(browsingObjectKey, SortByList, propertyChangedHandler);
      }



      private void SelectListByBrowsingObject(SmartFolder browsingObjectKey, IWorkstationObject parentBrowsingNode)
      {
         if (parentBrowsingNode is LocalProject)
         {
            _sortByList = _sortByData.LocalFilesSortByList;
            return;
         }

         switch (browsingObjectKey)
         {
            case SmartFolder.Environments:
               _sortByList = _sortByData.EnvironmentSortByList;
               break;
            case SmartFolder.Applications:
               _sortByList = _sortByData.ApplicationSortByList;
               break;
            case SmartFolder.MyLibrary:
               _sortByList = _sortByData.MyLibrarySortByList;
               break;
            // Certificates gets its own sort list here, while the arrange-by service treats it as
            // not applicable.
            case SmartFolder.Certificates:
               _sortByList = _sortByData.CertificatesSortByList;
               break;
            case SmartFolder.GettingStarted:
            case SmartFolder.UserManagement:
            case SmartFolder.Topology:
            case SmartFolder.License:
            case SmartFolder.PluginContent:
               _sortByList = _sortByData.NotApplicableSortByList;
               break;
            default:
               _sortByList = null;
               break;
         }
      }

      /// <summary>
      /// Static so other callers can turn any sort list into a view. A null list produces an empty
      /// view. Adding a null handler to an event has no effect, so the default argument is
      /// harmless.
      /// </summary>
      public static ListCollectionView ConvertListToCollectionView(SmartFolder browsingObjectKey, List<SortBy> sortByList, PropertyChangedEventHandler propertyChangedHandler = null)
      {
         List<WidgetCollectionDataItem<SortBy>> collectionDataItemList = new List<WidgetCollectionDataItem<SortBy>>();

         if (sortByList != null)
         {
            foreach (var sortBy in sortByList)
            {
               // ByName becomes two entries, Ascend then Descend, except under GettingStarted. For
               // example, [ByName, ByDateModified] under Environments becomes Ascend, Descend,
               // ByDateModified, but under GettingStarted it stays ByName, ByDateModified.
               if (sortBy == Enums.SortBy.ByName && (browsingObjectKey != SmartFolder.GettingStarted))
               {
                  var item = new WidgetCollectionDataItem<SortBy> { DataItem = Enums.SortBy.Ascend };
                  item.PropertyChanged += propertyChangedHandler;
                  collectionDataItemList.Add(item);

                  var item2 = new WidgetCollectionDataItem<SortBy> { DataItem = Enums.SortBy.Descend };
                  item2.PropertyChanged += propertyChangedHandler;
                  collectionDataItemList.Add(item2);
               }
               else
               {
                  var item = new WidgetCollectionDataItem<SortBy> { DataItem = sortBy };
                  item.PropertyChanged += propertyChangedHandler;
                  collectionDataItemList.Add(item);
               }
            }
         }

         return new ListCollectionView(collectionDataItemList);
      }

      /// <summary>
      /// This uses the same precedence as the arrange-by default: a LocalProject parent first, then
      /// the folder's dictionary entry, then the Reserved entry, which must exist.
      /// </summary>
      public SortByOrder GetDefaultSortBy(SmartFolder browsingObjectKey, IWorkstationObject parentBrowsingNode)
      {
         if (parentBrowsingNode is LocalProject)
         {
            return new SortByOrder(SortBy.ByDateModified, true);
         }

         if (_sortByData.DefaultSortByValueDictionary.ContainsKey(browsingObjectKey))
         {
            return _sortByData.DefaultSortByValueDictionary[browsingObjectKey];
         }
         return _sortByData.DefaultSortByValueDictionary[SmartFolder.Reserved];
      }

      public bool IsEnabled(SmartFolder browsingObjectKey)
      {
         // An absent key counts as enabled, matching the arrange-by rule.
         return !_sortByData.IsEnabledDictionary.ContainsKey(browsingObjectKey) || _sortByData.IsEnabledDictionary[browsingObjectKey];
      }
   }

 

}
