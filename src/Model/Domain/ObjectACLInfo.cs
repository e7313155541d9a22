/*
 * Tracks an object's access control list while it is edited. Setting OriginalACL converts the list
 * to data objects, wraps each one in a selectable item and rebuilds TrusteeList. The TrusteeList
 * setter sorts the items and attaches weak-event handlers to the collection, to each data item and
 * to each item's IsSelected. These handlers are first removed from the previous list. A collection
 * change, or any data item property change other than IsRowLevelFilterApplied, sets IsACLModified
 * and raises ACLChanged. Selection is kept to a single trustee.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Workstation.Model.ACL;
using Workstation.Model.Common;
using Workstation.Model.DTO;
using Workstation.Model.Extensions;
using Workstation.Utils;
using Workstation.Utils.Extensions;
using Workstation.ViewModel.Classes;

namespace Workstation.Model.Domain
{
    public class ObjectACLInfo : NotifyPropertyChangedBase
    {
        List<AccessControlListDTO> _originalACL;
        ObservableCollection<WidgetCollectionDataItem<AccessControlListDataObject>> _trusteeList;

        public ObjectACLInfo(EVRELORObjectDTO obj)
        {
            Instance = obj;
            // IsACLModified is only ever set to true inside this class, so resetting it after a
            // save is up to the caller.
            IsACLModified = false;
        }

        public event System.EventHandler<System.EventArgs> ACLChanged;

        public bool IsACLModified { get; set; }

        public EVRELORObjectDTO Instance { get; private set; }

        public List<AccessControlListDTO> OriginalACL
        {
            get
            {
                return _originalACL;
            }
            set
            {
                if (_originalACL != value)
                {
                    _originalACL = value;
                    RaisePropertyChanged("OriginalACL");
                    // A null ACL produces an empty trustee list instead of a null one.
                    PopulateTrusteeList(_originalACL?.ToACLDataObjects());
                }
            }
        }

        private void PopulateTrusteeList(List<AccessControlListDataObject> aclList)
        {
            if (aclList == null)
            {
                TrusteeList = new ObservableCollection<WidgetCollectionDataItem<AccessControlListDataObject>>();
                return;
            }

            TrusteeList = new ObservableCollection<WidgetCollectionDataItem<AccessControlListDataObject>>(aclList.Select(p => new WidgetCollectionDataItem<AccessControlListDataObject>(p)));
            // This reads back through the getter, so the first item of the sorted list is chosen.
            // Setting IsSelected fires HandleSelectionChanged, which clears any other selection.
            var firstTrustee = TrusteeList.FirstOrDefault();
            if (firstTrustee != null)
            {
                firstTrustee.IsSelected = true;
            }
        }

        public ObservableCollection<WidgetCollectionDataItem<AccessControlListDataObject>> TrusteeList
        {
            get
            {
                return _trusteeList;
            }
            set
            {
                CollectionChangedEventManager.RemoveHandler(_trusteeList, TrusteeList_CollectionChanged);
                _trusteeList?.ForEach(p =>
                {
                    PropertyChangedEventManager.RemoveHandler(p.DataItem, HandleACLPropertyChanged, string.Empty);
                    PropertyChangedEventManager.RemoveHandler(p, HandleSelectionChanged, "IsSelected");
                });

                // The incoming items are copied into a new collection, so later changes to the
                // passed collection never reach TrusteeList. The order is TrusteeType descending,
                // then TrusteeName ascending.
                _trusteeList = new ObservableCollection<WidgetCollectionDataItem<AccessControlListDataObject>>(value.OrderByDescending(p => p.DataItem.TrusteeType).ThenBy(p => p.DataItem.TrusteeName));
                RaisePropertyChanged("TrusteeList");

                CollectionChangedEventManager.AddHandler(_trusteeList, TrusteeList_CollectionChanged);
                _trusteeList?.ForEach(p =>
                {
                    // An empty property name subscribes to every property change of the data item.
                    PropertyChangedEventManager.AddHandler(p.DataItem, HandleACLPropertyChanged, string.Empty);
                    PropertyChangedEventManager.AddHandler(p, HandleSelectionChanged, "IsSelected");
                });
            }
        }

        void TrusteeList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnAclChanged();
        }

        private void HandleSelectionChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshTrusteesSelection(sender as WidgetCollectionDataItem<AccessControlListDataObject>);
        }

        private void RefreshTrusteesSelection(WidgetCollectionDataItem<AccessControlListDataObject> selectionChangedTrustee)
        {
            // Only a selection being turned on enforces exclusivity by DataItem equality. A
            // deselection just re-raises the TrusteeList notification.
            if (selectionChangedTrustee?.IsSelected ?? false)
            {
                TrusteeList?.ForEach(item =>
                {
                    item.IsSelected = item.DataItem.Equals(selectionChangedTrustee.DataItem);
                });
            }
            RaisePropertyChanged("TrusteeList");
        }

        private void HandleACLPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsRowLevelFilterApplied")
            {
                AccessControlListDataObject changedACL = sender as AccessControlListDataObject;
                RefreshAfterACLChanged(changedACL);
            }
        }

        private void RefreshAfterACLChanged(AccessControlListDataObject changedACL)
        {
            // Editing a trustee clears all selections and then reselects the edited item, so it
            // becomes the current one. Each IsSelected change here also passes through
            // HandleSelectionChanged.
            OnAclChanged();
            TrusteeList?.ForEach(p =>
            {
                p.IsSelected = false;
            });

            WidgetCollectionDataItem<AccessControlListDataObject> targetItem = FindItem(changedACL);
            if (targetItem != null)
            {
                targetItem.IsSelected = true;
            }
        }

        private WidgetCollectionDataItem<AccessControlListDataObject> FindItem(AccessControlListDataObject aclDataObject)
        {
            // Matching uses DataItem.Equals and returns the first match, or null when the list is
            // null or nothing matches.
            return TrusteeList?.FirstOrDefault(p => p.DataItem.Equals(aclDataObject));
        }

        private void OnAclChanged()
        {
            IsACLModified = true;
            ACLChanged?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
