/*
 * Supplies the fixed starting state for the main view: the Environments smart folder, arranged by
 * environment type, sorted by name ascending and shown as icons. The title is read from the
 * injected IApplicationData on each access, so it always matches that object's Name.
 */
using System;
using Workstation.Model.Domain;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Enums;


namespace Workstation.ViewModel.ConstantData
{
    public class DefaultMainViewModelStatusData : IDefaultMainViewModelStatusData
    {
        private IApplicationData _applicationData;

        public DefaultMainViewModelStatusData(IApplicationData applicationData)
        {
            _applicationData = applicationData;
        }

        public ArrangeBy ArrangeBy => ArrangeBy.ByEnvironmentType;

        public SmartFolder BrowseObjectKey => SmartFolder.Environments;

        public bool IsAscending => true;

        /// <summary>
        /// Null, so no parent container is supplied for the starting node.
        /// </summary>
        public IWorkstationContainer ParentBrowsingNode => null;

        public SortBy SortBy => SortBy.ByName;

        public ViewStyle ViewStyle => ViewStyle.AsIcons;

        public string Title => _applicationData.Name;

        /// <summary>
        /// Null: no display filter predicate is supplied.
        /// </summary>
        public Predicate<IWorkstationObject> CanBeDisplayedPredicate => null;
    }
}
