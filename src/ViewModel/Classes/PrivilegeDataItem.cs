/*
 * Wraps one privilege for display and exposes its name and, through an optional Category link, the
 * category type, which is null when no category is set.
 */
using Workstation.Model.DTO.UserManagement;

namespace Workstation.ViewModel.Classes
{
    public class PrivilegeDataItem : WidgetCollectionDataItem<PrivilegeDTO>
    {
        public PrivilegeDataItem(PrivilegeDTO data) : base(data)
        {
            
        }

        public string PrivilegeName => DataItem.Name;

        public PrivilegeCategoryDataItem Category { get; set; }

        public int? CategoryType => Category?.DataItem?.Type;
    }
}
