/*
 * Models one connected REST environment built from an EnvironmentDTO, which drives its identity,
 * dates, status and default name. Children holds the visible objects, and ChildrenContainers is a
 * cached view of only the container children, rebuilt by RaiseChildrenPropertyChanged. Code that
 * changes Children in place must call that method to keep the view current. A ConfigurationProject
 * is created along with the environment and a ConsulProject on first use, both given this
 * instance. Equality depends only on the DTO.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Workstation.Model.Common;
using Workstation.Model.Domain.Configuration;
using Workstation.Model.Domain.Consul;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;

namespace Workstation.Model.Domain.RestServer
{
    public class RestEnvironment : NotifyPropertyChangedBase, IWorkstationEnvironment, IWorkstationContainer
    {
        private EnvironmentDTO _envDTO;
        private string _metaDataId;
        private string _name;
        private List<RestProject> _allChildren;
        private List<IWorkstationObject> _children;
        private ObservableCollection<IWorkstationContainer> _childrenContainers;
        private UserInfoDTO _userInfoDTO;
        private ConsulProject _consulProject;

        /// <summary>
        /// A null DTO throws at once, because Name, Id, dates, Status and equality all read it
        /// without checks.
        /// </summary>
        public RestEnvironment(EnvironmentDTO envDTO)
        {
            if (envDTO == null)
            {
                throw new ArgumentNullException(nameof(envDTO));
            }

            _envDTO = envDTO;

            ConfigurationProject = new ConfigurationProject(this);
        }

        public EnvironmentDTO EnvironmentDTO => _envDTO;

        public string MetaDataId
        {
            get => _metaDataId;
            set { _metaDataId = value; }
        }

        public string Name
        {
            // Falls back to the DTO's environment name and caches it. Assigning null makes the
            // next read fall back again.
            get => _name ?? (_name = EnvironmentDTO.EnvironmentName);
            set { _name = value; RaisePropertyChanged(nameof(Name)); }
        }

        public List<RestProject> AllChildren
        {
            get => _allChildren ?? (_allChildren = new List<RestProject>());
            set
            {
                // Only the first assignment takes effect. Reading the getter first creates an
                // empty list, and after that every assignment is ignored.
                if (_allChildren == null)
                {
                    _allChildren = value;
                }
            }
        }

        public List<IWorkstationObject> Children
        {
            get { return _children ?? (_children = new List<IWorkstationObject>()); }
            set
            {
                _children = value;
                RaiseChildrenPropertyChanged();
            }
        }

        public ObservableCollection<IWorkstationContainer> ChildrenContainers
        {
            // Built lazily from Children on first read, keeping only entries that implement
            // IWorkstationContainer. Later in-place edits to Children do not show up here until
            // RaiseChildrenPropertyChanged rebuilds the view.
            get => _childrenContainers
                   ?? (_childrenContainers = new ObservableCollection<IWorkstationContainer>(
                       Children.Where(p => p is IWorkstationContainer).Cast<IWorkstationContainer>()));
        }

        public void RaiseChildrenPropertyChanged()
        {
            RaisePropertyChanged(nameof(Children));
            // Replaces the cached view with a fresh filtered copy before announcing it, so
            // listeners that read ChildrenContainers see the new children.
            _childrenContainers = new ObservableCollection<IWorkstationContainer>(Children.Where(p => p is IWorkstationContainer).Cast<IWorkstationContainer>());
            RaisePropertyChanged(nameof(ChildrenContainers));
        }

        public ObjectSubtype Subtype => ObjectSubtype.Environment;

        public DateTime DateModified => EnvironmentDTO.DateModified;

        public DateTime DateCreated => EnvironmentDTO.DateCreated;

        /// <summary>
        /// Access through the interface returns the same user info object as the public Owner
        /// property, which also raises a change when assigned.
        /// </summary>
        IOwner IWorkstationObject.Owner => _userInfoDTO;

        public UserInfoDTO Owner
        {
            get => _userInfoDTO;
            set { _userInfoDTO = value; RaisePropertyChanged(nameof(Owner)); }
        }

        public IWorkstationProject Project => null;

        public string Id => _envDTO.Id.ToString();

        public ClientObjectType WorkstationObjectType => ClientObjectType.RestEnvironment;

        public string UniqueId => Id;

        public ConnectionStatus Status => _envDTO.Status;

        public override Boolean Equals(Object obj)
        {
            var objToCompare = obj as RestEnvironment;
            if (objToCompare == null)
            {
                return false;
            }

            // Equality rests on the DTO's own Equals. Two environments built from equal DTOs
            // compare equal even when their Name or Children differ.
            if (!Object.Equals(EnvironmentDTO, objToCompare.EnvironmentDTO))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Uses only the DTO and its Id, which Equals compares, so equal environments hash alike.
            return (2 ^ EnvironmentDTO.GetHashCode()) << 1 ^ (Id == null ? 1 : Id.GetHashCode());
        }

        public ConfigurationProject ConfigurationProject { get; private set; }
        /// <summary>
        /// Created on first read with this environment passed in. Assigning null makes the next
        /// read create a new one.
        /// </summary>
        public ConsulProject ConsulProject { get => _consulProject ?? (_consulProject = new ConsulProject(this)); set => _consulProject = value; }

        public ApiStatusDTO ApiStatus { get; set; }
        public ServerVersionStatus IServerVersionStatus { get; set; }
        public DateTime LastConnectionDate { get; set; }
        public List<FeatureFlagDTO> FeatureFlags { get; set; }
    }
}
