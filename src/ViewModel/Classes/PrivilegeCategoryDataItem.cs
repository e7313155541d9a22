/*
 * Groups privilege items under one category and exposes a tri-state check value that both
 * summarizes and sets their selection.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Workstation.Model.DTO.UserManagement;
using Workstation.Utils;

namespace Workstation.ViewModel.Classes
{
    public class PrivilegeCategoryDataItem : WidgetCollectionDataItem<PrivilegeCategoryDTO>
    {
	    public List<PrivilegeDataItem> Privileges { get; } = new List<PrivilegeDataItem>();

        public PrivilegeCategoryDataItem(PrivilegeCategoryDTO category) : base(category)
        {
        }

        public string CategoryName => DataItem?.Name;

        /// <summary>
        /// Returns false when the list is empty or nothing is selected, true when every privilege
        /// is selected, and null for a mix; for example, 2 of 3 selected gives null. Setting true
        /// selects all, while false or null clears all.
        /// </summary>
        public bool? IsChecked
        {
            get
            {
                if (Privileges.IsEmpty() || Privileges.All(p => !p.IsSelected))
                    return false;
                if (Privileges.All(p => p.IsSelected))
                    return true;
                return null;
            }

            set
            {
                Privileges.ForEach(p => p.IsSelected = (value == true));
            }
        }

		public void AddPrivilege(PrivilegeDataItem privilegeDataItem)
		{
			Privileges.Add(privilegeDataItem);
			// The weak event manager re-raises IsChecked whenever an added privilege's IsSelected
			// changes, which keeps a bound checkbox in sync. Privileges added straight to the
			// Privileges list do not get this handler.
			PropertyChangedEventManager.AddHandler(privilegeDataItem, (sender, e) => RaisePropertyChanged(nameof(IsChecked)), nameof(PrivilegeDataItem.IsSelected));
		}
	}
}
