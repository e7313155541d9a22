/*
 * Wraps a data item for display in a widget collection, adding grouping, selection, enablement,
 * visibility, render, edit and expansion state that raises change notifications. When the wrapped
 * item has an IsVisible property, a weak handler from PropertyChangedEventManager listens for that
 * property. The handler maps it onto this wrapper's Visibility. The handler is moved whenever
 * DataItem is replaced.
 */
using Workstation.Model.Common;
using System.ComponentModel;
using Workstation.Utils;
using System.Windows;
using Workstation.ViewModel.PropertiesViewModels;
using Workstation.ViewModel.Interfaces;
using System.Reflection;

namespace Workstation.ViewModel.Classes
{
    public class WidgetCollectionDataItem<TItem> : NotifyPropertyChangedBase, IPartialRender
    {
        const string _isVisibleProperty = "IsVisible";
        private string _groupName = string.Empty;
        private TItem _dataItem;
        private bool _isSelected;
        private bool _isSelectable = true;
        private string _namePostfix;
        private bool _isEnabled = true;
        /// <summary>
        /// Starts at the enum default, Visible, until an IsVisible change arrives.
        /// </summary>
        private Visibility _visibility;
        private bool _isRendered;
        private bool _isEditing;
        private bool _isExpanded;

        /// <summary>
        /// No handler is attached here; one is attached only when DataItem is set later.
        /// </summary>
        public WidgetCollectionDataItem() { }

        public WidgetCollectionDataItem(TItem data)
        {
            _dataItem = data;
            AddHandlers();
        }

        public string GroupName
        {
            get { return _groupName; }
            set
            {
                _groupName = value;
                RaisePropertyChanged("GroupName");
            }
        }
        public TItem DataItem
        {
            get { return _dataItem; }
            set
            {
                // The old item is detached before the new one is attached, so a replaced item no
                // longer drives Visibility.
                var oldItem = _dataItem as INotifyPropertyChanged;
                if (oldItem != null)
                    PropertyChangedEventManager.RemoveHandler(oldItem, HandlePropertyChanged, _isVisibleProperty);
                _dataItem = value;
                AddHandlers();
                RaisePropertyChanged("DataItem");
            }
        }
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // IsSelected, IsEnabled and Visibility skip notification when the value is
                // unchanged. The other setters raise it on every assignment.
                if (_isSelected == value) return;
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
        public bool IsSelectable
        {
            get { return _isSelectable; }
            set
            {
                _isSelectable = value;
                RaisePropertyChanged("IsSelectable");
            }
        }
        public string NamePostfix
        {
            get { return _namePostfix; }
            set
            {
                _namePostfix = value;
                RaisePropertyChanged("NamePostfix");
            }
        }
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled == value) return;
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }
        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                if (_visibility == value) return;
                _visibility = value;
                RaisePropertyChanged("Visibility");
            }
        }
        public bool IsRendered
        {
            get { return _isRendered; }
            set
            {
                _isRendered = value;
                RaisePropertyChanged("IsRendered");
            }
        }
        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                _isEditing = value;
                RaisePropertyChanged("IsEditing");
            }
        }
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// Mixes the hash of the TItem type with the wrapped item's hash. With a null DataItem the
        /// result is (2 ^ typeHash) &lt;&lt; 1 ^ 1.
        /// </summary>
        public override int GetHashCode()
        {
            return (1 << 1 ^ typeof(TItem).GetHashCode()) << 1 ^
                (DataItem == null ? 1 : DataItem.GetHashCode());
        }

        private void AddHandlers()
        {
            // Reflection on the runtime type decides whether to listen. The cast below then
            // requires the item to implement INotifyPropertyChanged and throws otherwise.
            if (this.DataItem?.GetType().GetProperty(_isVisibleProperty)!=null)
            {

                // Removing first keeps repeated calls from registering the same handler twice.
                PropertyChangedEventManager.RemoveHandler((INotifyPropertyChanged)_dataItem, HandlePropertyChanged, _isVisibleProperty);
                PropertyChangedEventManager.AddHandler((INotifyPropertyChanged)_dataItem, HandlePropertyChanged, _isVisibleProperty);
            }
        }

        private void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Senders that are not IPropertiesTabViewModel leave Visibility unchanged. A false
            // IsVisible maps to Collapsed, not Hidden.
            if(e.PropertyName==_isVisibleProperty)
            {
                var viewModel = sender as IPropertiesTabViewModel;
                if(viewModel!=null)
                {
                    this.Visibility=viewModel.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }
    }
}
