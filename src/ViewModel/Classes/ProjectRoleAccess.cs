/*
 * Tracks which security roles are selected and reports what changed against a baseline. The
 * SecurityRoles setter moves change subscriptions from the old collection to the new one. It then
 * snapshots the selected IDs as the baseline that AddedRoleIds and RemovedRoleIds compare against.
 * A property change on any item is re-raised as a SecurityRoles change. A separate snapshot taken
 * by RememberSelection is what ResetSelection restores.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Workstation.Model.Common;
using Workstation.Model.DTO;
using Workstation.Utils;

namespace Workstation.ViewModel.Classes
{
    public class ProjectRoleAccess : NotifyPropertyChangedBase
    {
        private ObservableCollection<WidgetCollectionDataItem<EVRELORObjectDTO>> _securityRoles;
        public ObservableCollection<WidgetCollectionDataItem<EVRELORObjectDTO>> SecurityRoles
        {
            get { return _securityRoles; }
            set
            {
                // Detach from the old collection first so its items stop raising SecurityRoles
                // changes on this object once it is replaced.
                if(_securityRoles!=null)
                {
                    _securityRoles.CollectionChanged -= SecurityRoles_CollectionChanged;
                    foreach (var item in _securityRoles)
                    {
                        item.PropertyChanged -= Item_PropertyChanged;
                    }
                }
                if (value!=null)
                {
                    foreach(var item in value)
                    {
                        item.PropertyChanged += Item_PropertyChanged;
                    }
                    value.CollectionChanged += SecurityRoles_CollectionChanged;

                }
                _securityRoles = value;
                // Runs after the field is set because it reads SecurityRoles; a null value leaves
                // an empty baseline instead.
                if (value != null)
                    RememberOriginalSelection();
                else
                    _OriginalSelectedRoleIds = new List<string>();
            }
        }

        /// <summary>
        /// Keeps per-item subscriptions in step with items entering and leaving the collection. A
        /// Replace carries both lists, so the new item is subscribed and the old one detached.
        /// </summary>
        private void SecurityRoles_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if(e.NewItems!=null)
            {
                foreach(var item in e.NewItems)
                {
                    if(item is WidgetCollectionDataItem<EVRELORObjectDTO>)
                        ((WidgetCollectionDataItem<EVRELORObjectDTO>)item).PropertyChanged += Item_PropertyChanged;

                }
            }
            if(e.OldItems!=null)
            {
                foreach (var item in e.OldItems)
                {
                    if (item is WidgetCollectionDataItem<EVRELORObjectDTO>)
                        ((WidgetCollectionDataItem<EVRELORObjectDTO>)item).PropertyChanged -= Item_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Reported as a change of SecurityRoles whatever property on the item changed.
        /// </summary>
        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("SecurityRoles");
        }

        private List<string> _initialSelectedRoleIds = new List<string>();
        private List<string> InitialSelectedRoleIds
        {
            get { return _initialSelectedRoleIds; }
            set { _initialSelectedRoleIds = value; }
        }
        /// <summary>
        /// Baseline captured on each assignment of SecurityRoles. RememberSelection and
        /// ResetSelection leave it untouched.
        /// </summary>
        private List<string> _OriginalSelectedRoleIds { get; set; }
        /// <summary>
        /// Example: baseline {a, b} and current selection {b, c} give AddedRoleIds {c} and
        /// RemovedRoleIds {a}. Except also drops duplicate IDs.
        /// </summary>
        public List<string> AddedRoleIds
        {
            get { return GetSelectedSecurityRoleIds().Except(_OriginalSelectedRoleIds).ToList(); }
        }
        public List<string> RemovedRoleIds
        {
            get { return _OriginalSelectedRoleIds.Except(GetSelectedSecurityRoleIds()).ToList(); }
        }

        /// <summary>
        /// Snapshot used only by ResetSelection, separate from the baseline used for added and
        /// removed IDs.
        /// </summary>
        public void RememberSelection()
        {
            InitialSelectedRoleIds = GetSelectedSecurityRoleIds();
        }

        private List<string> GetSelectedSecurityRoleIds()
        {
            // Where throws if SecurityRoles is null, so the selection methods here need the
            // collection set first.
            return SecurityRoles.Where(s => s.IsSelected).Select(s => s.DataItem.Id).ToList();
        }
        private void RememberOriginalSelection()
        {
            _OriginalSelectedRoleIds = GetSelectedSecurityRoleIds();
        }
        public void ResetSelection()
        {
            // Only items whose IsSelected actually flips raise a change, which then surfaces as a
            // SecurityRoles change.
            SecurityRoles.ForEach(s => s.IsSelected = InitialSelectedRoleIds.Contains(s.DataItem.Id));
        }
        public void RemoveAccessSelection()
        {
            SecurityRoles.ForEach(s => s.IsSelected = false);
        }
    }
}
