/*
 * Summarises a project member's security roles as text. From the role-access list and the project
 * item, it gets the matching role accesses, then shows the no-access text, the single role's name,
 * or a count such as "3" followed by the localized roles label. Inputs of other types give
 * UnsetValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Workstation.Model.DTO;
using Workstation.Model.DTO.UserManagement;
using Workstation.Utils;
using Workstation.View.Utils;
using Workstation.ViewModel;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Services;

namespace Workstation.View.Converters
{
    public class SecurityRoleToTextMultiValueConverter : IMultiValueConverter
    {
        private ILocalizedConstantsService _defaultConstantsService;
        public ILocalizedConstantsService LocalizedConstantsService
        {
            get
            {
                // Lazily takes the service from ViewModelLocator on first use unless one was
                // assigned, and keeps it for later calls.
                return _defaultConstantsService ?? (_defaultConstantsService = ViewModelLocator.LocalizedConstants);
            }
            set
            {
                _defaultConstantsService = value;
            }
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length < 2)
            {
                return DependencyProperty.UnsetValue;
            }

            if (values[0] is List<ProjectRoleAccessDTO> && values[1] is WidgetCollectionDataItem<ProjectDTO>)
            {
                var SecurityRoleDataContext = values[1] as WidgetCollectionDataItem<ProjectDTO>;

                // The helper picks the role accesses for this project from the full list. Its
                // result is enumerated up to three times below: the empty check, Count and First.
                var roleAccesses = SecurityRolesHelper.GetSecurityRoleAccessDtos(values[0] as List<ProjectRoleAccessDTO>, SecurityRoleDataContext);

                if (roleAccesses.IsEmpty())
                {
                    return LocalizedConstantsService.NO_ACCESS_TEXT;
                }

                int roleCountLength = roleAccesses.Count();
                // Any count other than one reaches this line, since zero already returned. Two
                // roles, for example, give "2" followed by the localized roles label.
                if (roleCountLength != 1)
                {
                    return String.Format("{0} {1}", roleCountLength, LocalizedConstantsService.RolesFieldText);
                }

                // Exactly one role remains, so its name is shown instead of a count.
                return roleAccesses.First().Name;
            }

            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
