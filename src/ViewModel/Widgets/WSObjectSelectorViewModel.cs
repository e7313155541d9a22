/*
 * Keeps a list of workstation objects wrapped as widget items and exposes it as a read-only
 * observable view for binding. Initialize, AddOrUpdateObjects and RemoveObjects change the
 * underlying collection and then call OnCollectionChanged, which does nothing while IsActive is
 * false; switching IsActive to true replays that pass so pending changes are announced. When
 * ShouldEnsureSelection is set, each pass auto-selects the sole selectable item or re-points the
 * selection at the current wrapper with the same UniqueId. Selectability and the name postfix come
 * from the two delegate properties, so set them before adding objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using Workstation.Model.Domain;
using Workstation.Utils;
using Workstation.ViewModel.Classes;

namespace Workstation.ViewModel.Widgets
{
    public class WSObjectSelectorViewModel<TObj> : WorkstationViewModelBase
        where TObj : class, IWorkstationObject
    {
        #region delegates 

        #region var NamePostfixDelegate
        /// <summary>
        /// Returns null or the name postfix for the given WorkstationObject.
        /// </summary>
        public Func<TObj, string> NamePostfixDelegate { get; set; } = (TObj obj) => null;
        #endregion

        #region var IsSelectablePredicate
        /// <summary>
        /// Defines whether a specified <see cref="TObj"/> is selectable or not.
        /// The default setting is 'true' for all <see cref="TObj"/> elements.
        /// </summary>
        public Predicate<TObj> IsSelectablePredicate { get; set; } = new Predicate<TObj>((TObj i) => true);
        #endregion

        #region var ShouldEnsureSelection
        /// <summary>
        /// When this property is true, a valid selection is ensured whenever the collection changes.
        /// </summary>
        public bool ShouldEnsureSelection { get; set; } = true;
        #endregion

        #endregion delegates 

        /// <summary>
        /// Items wraps _items, so every change made to _items is visible through Items without
        /// reassigning it.
        /// </summary>
        public WSObjectSelectorViewModel()
        {
            _items = new ObservableCollection<WidgetCollectionDataItem<TObj>>();
            _readOnlyItems = new ReadOnlyObservableCollection<WidgetCollectionDataItem<TObj>>(_items);
        }

        /// <summary>
        /// Replaces the whole content; each object is wrapped with the current delegates, so its
        /// selectability and postfix are fixed at this point.
        /// </summary>
        public void Initialize(IEnumerable<TObj> availableObjects)
        {
            _items.Clear();
            if (!availableObjects.IsEmpty())
            {
                _items.AddRange(availableObjects.Select(i => GetWidgetDataItem(i)));
            }
            OnCollectionChanged();
        }

        #region set and get 

        #region var ReadOnlyObservableCollection Items
        private ObservableCollection<WidgetCollectionDataItem<TObj>> _items;
        private ReadOnlyObservableCollection<WidgetCollectionDataItem<TObj>> _readOnlyItems;

        /// <summary>
        /// The items property holds read only collection of the TObjs and provides UI bindings.
        /// </summary>
        public ReadOnlyObservableCollection<WidgetCollectionDataItem<TObj>> Items
        {
            get { return _readOnlyItems; }
        }
        #endregion

        #region var SelectedItem
        private WidgetCollectionDataItem<TObj> _selectedItem;

        /// <summary>
        /// The select group.
        /// </summary>
        public WidgetCollectionDataItem<TObj> SelectedItem
        {
            get { return _selectedItem; }
            // Null is always accepted; a non-null value is rejected when the predicate, evaluated
            // again on its object, returns false, and the previous selection then stays unchanged.
            set
            {
                //If is the same do nothing. return.
                if (ReferenceEquals(_selectedItem, value))
                {
                    return;
                }

                //If is not selectable do nothing. return.
                if (value != null && !IsSelectablePredicate(value.DataItem))
                {
                    return;
                }

                _selectedItem = value;
                RaisePropertyChanged();
            }
        }
        #endregion

        #region var IsActive
        private bool _isActive = false;

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (_isActive == value)
                {
                    return;
                }

                _isActive = value;
                // Only a change from false to true has an effect here, running the
                // collection-changed pass that was skipped while inactive.
                OnIsActiveSet(_isActive);
                RaisePropertyChanged();
            }
        }
        #endregion

        #endregion set and get 

        #region Add/Update Objects,Remove Objects

        /// <summary>
        /// Matches by UniqueId and either replaces a match at the same index with a fresh wrapper
        /// or appends; every input object counts, so the return equals the input count. Example:
        /// items A, B and input B2, C give A, B2, C and return 2.
        /// </summary>
        public virtual int AddOrUpdateObjects(IEnumerable<TObj> objectsToUpdate)
        {
            int updatesApplied = 0;
            foreach (var obj in objectsToUpdate)
            {
                var newItem = GetWidgetDataItem(obj);

                var existingItem = _items.FirstOrDefault(e => e.DataItem.UniqueId == obj.UniqueId);
                if (existingItem != null)
                {
                    var index = _items.IndexOf(existingItem);
                    _items[index] = newItem;
                }
                else
                {
                    _items.Add(newItem);
                }

                updatesApplied++;
            }

            if (updatesApplied > 0)
            {
                OnCollectionChanged();
            }
            return updatesApplied;
        }

        /// <summary>
        /// Counts only objects actually found and removed; unknown ids are ignored, and nothing is
        /// announced when the count is zero.
        /// </summary>
        public virtual int RemoveObjects(IEnumerable<TObj> objectsToRemove)
        {
            int updatesApplied = 0;
            foreach (var obj in objectsToRemove)
            {
                var existingItem = _items.FirstOrDefault(i => i.DataItem.UniqueId == obj.UniqueId);
                if (existingItem != null)
                {
                    if (_items.Remove(existingItem))
                    {
                        updatesApplied++;
                    }
                }
            }

            if (updatesApplied > 0)
            {
                OnCollectionChanged();
            }
            return updatesApplied;
        }

        #endregion 

        #region Widget Operational functions

        #region OnIsActiveSet(bool)
        private void OnIsActiveSet(bool isActive)
        {
            if (isActive)
            {
                OnCollectionChanged();
            }
        }
        #endregion

        #region OnCollectionChanged()
        private void OnCollectionChanged()
        {
            // Skipped while inactive; the IsActive setter repeats this pass when the selector
            // becomes active.
            if (!_isActive)
                return;

            RaisePropertyChanged("Items");
            if (ShouldEnsureSelection)
            {
                EnsureSelection();
            }
        }
        #endregion

        #region GetWidgetDataItem(TObj)
        /// <summary>
        /// Evaluates both delegates once per wrapper, so later delegate changes affect only
        /// wrappers created afterwards, though SelectedItem and EnsureSelection call the predicate
        /// again.
        /// </summary>
        private WidgetCollectionDataItem<TObj> GetWidgetDataItem(TObj obj)
        {
            return
                new WidgetCollectionDataItem<TObj>(obj)
                {
                    IsSelectable = IsSelectablePredicate(obj),
                    NamePostfix = NamePostfixDelegate(obj)
                };
        }
        #endregion

        #region EnsureSelection()
        private void EnsureSelection()
        {
            // The query is deferred, so Count and First each enumerate _items and call the
            // predicate again.
            var selectableValues = _items.Where(i => IsSelectablePredicate(i.DataItem));
            // Example: three items with only the second selectable select the second, replacing
            // any other selection.
            if (selectableValues.Count() == 1)
            {
                this.SelectedItem = selectableValues.First();
            }
            else
            {
                if (this.SelectedItem != null)
                {
                    // Replaced wrappers are new instances, so the selection is looked up again by
                    // UniqueId. A removed object yields null, which clears the selection, and a
                    // match that is no longer selectable is rejected by the setter, leaving the
                    // old wrapper selected.
                    this.SelectedItem = _items.FirstOrDefault(e => e.DataItem.UniqueId == SelectedItem.DataItem.UniqueId);
                }
            }
        }
        #endregion

        #endregion 
    }
}
