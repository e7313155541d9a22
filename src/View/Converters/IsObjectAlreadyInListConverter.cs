/*
 * Reports whether the id string in the second binding value occurs in the collection given as the
 * first value. Four specific ObservableCollection element types are recognised, each compared on
 * its own id field. Any other collection type, a non-string id, or fewer than two values gives
 * false.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Workstation.Model.DTO;
using Workstation.ViewModel.Classes;
using Workstation.Model.ACL;
using Workstation.Model.DTO.UserManagement;

namespace Workstation.View.Converters
{
    public class IsObjectAlreadyInListConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values != null && values.Length >= 2 && values[1] is String)
            {
                var id = values[1] as String;
                // The "is" checks need the exact element type: ObservableCollection<T> is
                // invariant, so a collection of a derived element type matches none of these
                // branches.
                if (values[0] is ObservableCollection<EVRELORObjectDTO>)
                {
                    return  (values[0] as ObservableCollection<EVRELORObjectDTO>).Any(obj => obj.Id == id);
                }

                if (values[0] is ObservableCollection<UserQuotaDataItem>)
                {
                    // User quota items are matched on UserId rather than Id.
                    return (values[0] as ObservableCollection<UserQuotaDataItem>).Any(obj => obj.UserId == id);
                }

                if (values[0] is ObservableCollection<WidgetCollectionDataItem<AccessControlListDataObject>>)
                {
                    // ACL entries are wrapped, so the id comes from the wrapped DataItem.
                    return (values[0] as ObservableCollection<WidgetCollectionDataItem<AccessControlListDataObject>>).Any(obj => obj.DataItem.Id == id);
                }

                if (values[0] is ObservableCollection<IUserOrUserGroupDTO>)
                {
                    return (values[0] as ObservableCollection<IUserOrUserGroupDTO>).Any(obj => obj.Id == id);
                }
            }
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
