/*
 * Represents a user group under its environment's configuration project, with its members held in
 * Children. Members is an observable copy of Children that is rebuilt whenever
 * RaiseChildrenPropertyChanged runs, so in-place edits to Children must be followed by that call.
 * The group reports no container children.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Workstation.Model.DTO;
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Enums;
using Workstation.Utils;

namespace Workstation.Model.Domain.RestServer
{
    public class RestUserGroup : RestObject
    {
        private UserGroupDTO _groupDTO;
        private List<IWorkstationObject> _children;
        private ObservableCollection<IWorkstationObject> _members;

        public RestUserGroup(RestEnvironment environment, UserGroupDTO groupDTO) : base(environment?.ConfigurationProject, groupDTO)
        {
            if (groupDTO == null)
            {
                throw new ArgumentNullException(nameof(groupDTO));
            }
            if (environment == null)
            {
                throw new ArgumentNullException(nameof(environment));
            }

            _groupDTO = groupDTO;
            Environment = environment;
        }

        public UserGroupDTO GroupDTO
        {
            get => _groupDTO;
            // Replaces only the group DTO; the base DTO given at construction stays as it was.
            set { _groupDTO = value; RaisePropertyChanged(nameof(GroupDTO));
            }
        }

        public RestEnvironment Environment { get; }

        public List<IWorkstationObject> Children
        {
            get { return _children ?? (_children = new List<IWorkstationObject>()); }
            set
            {
                _children = value;
                RaiseChildrenPropertyChanged();
            }
        }

        public ObservableCollection<IWorkstationContainer> ChildrenContainers => null;

        public void RaiseChildrenPropertyChanged()
        {
            RaisePropertyChanged(nameof(Children));
            // A new collection is created instead of updating the old one, so bindings learn of
            // the swap through the Members notification.
            _members = new ObservableCollection<IWorkstationObject>(Children);
            RaisePropertyChanged(nameof(Members));
        }

        /// <summary>
        /// Built lazily on first read as a copy of Children.
        /// </summary>
        public ObservableCollection<IWorkstationObject> Members => _members ?? (_members = new ObservableCollection<IWorkstationObject>(Children));
    }
}
