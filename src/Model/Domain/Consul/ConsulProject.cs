/*
 * Models a Consul project that sits under a REST environment and holds a list of child workstation
 * objects. Its identity comes from a lazily created DTO. That DTO's Id, combined with the
 * environment's UniqueId, forms UniqueId, which also drives equality and hashing.
 * ChildrenContainers is a cached, filtered copy of Children that only RaiseChildrenPropertyChanged
 * rebuilds. Code that edits the Children list in place must therefore call it afterwards to keep
 * ChildrenContainers current.
 */
#region using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Workstation.Model.Common;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Consul;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Utils;
using Workstation.Utils.Extensions;

#endregion

namespace Workstation.Model.Domain.Consul
{
    public class ConsulProject : NotifyPropertyChangedBase, IWorkstationProject
    {
        private ConsulProjectDTO _projectDTO;

        private RestEnvironment _environment;
        private List<IWorkstationObject> _children;
        private ObservableCollection<IWorkstationContainer> _childrenContainers;

        public ConsulProject(RestEnvironment environment)
        {
            _environment = environment;
        }

        public ConsulProjectDTO ProjectDTO
        {
            // When no DTO is set, the first read creates one with a fresh GUID Id, so Id and
            // UniqueId stay stable only while this DTO is kept. Assigning null makes the next read
            // create a new Id.
            get { return _projectDTO ?? (_projectDTO = new ConsulProjectDTO { Id = Guid.NewGuid().ToString() }); }
            set { _projectDTO = value; }
        }
        IWorkstationEnvironment IWorkstationProject.Environment => _environment;
        public RestEnvironment Environment => _environment;
        public EnvironmentDTO EnvironmentDTO => _environment?.EnvironmentDTO;

        public List<IWorkstationObject> Children
        {
            get { return _children ?? (_children = new List<IWorkstationObject>()); }
            set
            {
                _children = value;
                RaiseChildrenPropertyChanged();
            }
        }
        public ObservableCollection<IWorkstationContainer> ChildrenContainers => _childrenContainers ?? (_childrenContainers =
                                                                                     Children.Where(p => p is IWorkstationContainer).Cast<IWorkstationContainer>().ToObservableCollection());
        #region IWorkstationObject
        /// <summary>
        /// Example: an environment UniqueId of "env" and an Id of "abc" give "env/abc"; with no
        /// environment the result is "/abc".
        /// </summary>
        public string UniqueId => $"{Environment?.UniqueId}/{Id}";
        public string Name { get { return "ConsulProject"; } }
        public ObjectSubtype Subtype => ObjectSubtype.ConsulProject;
        public DateTime DateModified { get; set; }
        /// <summary>
        /// Falls back to DateModified when there is no environment.
        /// </summary>
        public DateTime DateCreated => Environment?.DateCreated ?? DateModified;
        public IOwner Owner => Environment?.Owner;
        #endregion


        public string UserName
        {
            get { return ProjectDTO.UserName; }
            set { ProjectDTO.UserName = value; }
        }

        public string EncryptedPassword
        {
            get { return ProjectDTO.EncryptedPassword; }
            set { ProjectDTO.EncryptedPassword = value; }
        }

        #region IWorkstationContainer

        public IWorkstationProject Project => this;

        #endregion

        #region IWorkstationSortableObject

        public string Id => ProjectDTO.Id;

        #endregion

        public ClientObjectType WorkstationObjectType => ClientObjectType.ConsulProject;

        public void RaiseChildrenPropertyChanged()
        {
            RaisePropertyChanged(nameof(Children));
            _childrenContainers = Children.Where(p => p is IWorkstationContainer).Cast<IWorkstationContainer>().ToObservableCollection();
            RaisePropertyChanged(nameof(ChildrenContainers));
        }

        public override bool Equals(object obj)
        {
            var consulProject = obj as ConsulProject;
            // The ProjectDTO getter never yields null on an existing instance, so this rejects
            // only null or non-ConsulProject arguments. Matching then rests on UniqueId alone,
            // consistent with GetHashCode.
            if (consulProject?.ProjectDTO == null)
            {
                return false;
            }
            return UniqueId == consulProject.UniqueId;
        }

        public override int GetHashCode()
        {
            return UniqueId.GetHashCode();
        }
    }
}
