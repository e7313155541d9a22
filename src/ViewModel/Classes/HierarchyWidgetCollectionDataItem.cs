/*
 * Adds a replaceable Children collection to a widget collection data item so items can form a
 * tree. The one-parameter form uses its own type as the child type, so every node holds children
 * of the same kind to any depth. Children starts null until it is assigned.
 */
using System.Collections.ObjectModel;

namespace Workstation.ViewModel.Classes
{
    public class HierarchyWidgetCollectionDataItem<TItem, TChildItem> : WidgetCollectionDataItem<TItem>
    {
        public HierarchyWidgetCollectionDataItem()
        {
        }

        public HierarchyWidgetCollectionDataItem(TItem data)
            : base(data)
        {
        }
        
        private ObservableCollection<TChildItem> _children;

        public ObservableCollection<TChildItem> Children
        {
            get { return _children; }
            // Assigning a new collection raises a Children change; adding or removing items inside
            // it relies on the ObservableCollection's own change notifications.
            set
            {
                _children = value;
                RaisePropertyChanged("Children");
            }
        }
    }

    public class HierarchyWidgetCollectionDataItem<TItem> : HierarchyWidgetCollectionDataItem<TItem, HierarchyWidgetCollectionDataItem<TItem>>
    {
        public HierarchyWidgetCollectionDataItem()
        {
        }

        public HierarchyWidgetCollectionDataItem(TItem data)
            : base(data)
        {
        }
    }
}
