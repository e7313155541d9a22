/*
 * Models a project from a REST server as a workstation container backed by a ProjectDTO. The
 * project's name, dates, owner and Id are read live from the DTO. The DTO can be replaced only by
 * one with the same Id, and replacing it re-notifies the properties that depend on it. Children
 * are checked to belong to this project before they are set or added. Each change rebuilds the
 * ChildrenContainers snapshot. UniqueId joins the environment's UniqueId and the project Id, and
 * is cached but can be overwritten.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Utils;
using Workstation.Utils.Extensions;
using Workstation.Model.Common;

namespace Workstation.Model.Domain.RestServer
{
    public class RestProject : NotifyPropertyChangedBase, IWorkstationProject, IRestContainer
    {
        private string _uniqueId = string.Empty;

        public List<UserPrivilegeTypes> Privileges { get; set; } = new List<UserPrivilegeTypes>();
        /// <summary>
        /// Holds the ancestor chain from the root down: the environment entry first, when there is
        /// one, then this project.
        /// </summary>
        public List<IWorkstationObject> Paths { get; } = new List<IWorkstationObject>();

        private ProjectDTO _projectDTO;
        private List<IWorkstationObject> _children;
        private ObservableCollection<IWorkstationContainer> _childrenContainers;
        private RestEnvironment _environmentRest;

        public RestProject(RestEnvironment env, ProjectDTO projectDTO)
        {
            projectDTO.EnsureObjectNotNull("projectDTO", null);
            _projectDTO = projectDTO;
            _environmentRest = env;
            if (env != null)
            {
                // The environment entry is added only when an environment is given, so without one
                // Paths holds just the project.
                Paths.Add(new RestAncestor(this, new AncestorDTO(env), env.WorkstationObjectType));
            }
            Paths.Add(new RestAncestor(this, new AncestorDTO(projectDTO.Name, projectDTO.Id, 1), ClientObjectType.RestProject));
        }

        public string Name
        {
            get { return ProjectDTO.Name; }
        }

        public ProjectDTO ProjectDTO
        {
            get { return _projectDTO; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ProjectDTO");
                }
                // Refreshes the data of the same project, never swaps in another. For example, a
                // DTO with Id "7" can replace the current one only when the current Id is also
                // "7". Otherwise this throws and the old DTO is kept.
                if (!Equals(Id, value.Id))
                {
                    throw new ArgumentException("Should replace the dto by the same unique Id");
                }
                _projectDTO = value;
                // These properties read through ProjectDTO, so they are announced once the new DTO
                // is stored.
                RaisePropertyChanged("Name");
                RaisePropertyChanged("DateCreated");
                RaisePropertyChanged("DateModified");
                RaisePropertyChanged("Owner");
            }
        }

        public virtual void RaiseChildrenPropertyChanged()
        {
            RaisePropertyChanged("Children");
            // Rebuilds the container snapshot from Children, keeping only the children that are
            // IWorkstationContainer.
            _childrenContainers = new ObservableCollection<IWorkstationContainer>(Children.Where(p => p is IWorkstationContainer).Cast<IWorkstationContainer>());
            RaisePropertyChanged("ChildrenContainers");
        }

        public virtual List<IWorkstationObject> Children
        {
            get { return _children ?? (_children = new List<IWorkstationObject>()); }
            set
            {
                // Only the first item's project is checked, using Equals. A null or empty list is
                // accepted.
                if (value?.Count > 0 && !Equals(value[0].Project, Project))
                {
                    throw new ArgumentException("Children should have the same project as their parent", "Children");
                }
                _children = value;
                RaiseChildrenPropertyChanged();
            }
        }

        public void AddChildren(List<IWorkstationObject> newChildren)
        {
            if (Children == null)
            {
                Children = newChildren;
                return;
            }
            // An empty list adds nothing, and a list whose first item belongs to another
            // project throws. The comparison is by reference, unlike the setter, which uses Equals.
            if (newChildren.Count == 0 || newChildren[0].Project == Project)
            {
                Children.AddRange(newChildren);
            }
            else
            {
                throw new ArgumentException("Children should have the same project as their parent", "Children");
            }
            RaiseChildrenPropertyChanged();
        }

        public void RemoveChildren(List<IWorkstationObject> deletedChildren)
        {
            if (Children != null)
            {
                // List.Remove removes only the first match of each item and skips items that are
                // absent.
                deletedChildren.ForEach(item =>
                {
                    this.Children.Remove(item);
                });
                RaiseChildrenPropertyChanged();
            }
        }
        public void RemoveChild(IWorkstationObject deletedChild)
        {
            if (Children != null)
            {
                // Notification runs even when the child was not present.
                this.Children.Remove(deletedChild);
                RaiseChildrenPropertyChanged();
            }
        }

        public virtual ObservableCollection<IWorkstationContainer> ChildrenContainers
        {
            get { return _childrenContainers ?? (_childrenContainers = new ObservableCollection<IWorkstationContainer>(Children.Where(p => p is IWorkstationContainer).Cast<IWorkstationContainer>())); }
        }

        /// <summary>
        /// Gives interface callers the same environment as the typed Environment property.
        /// </summary>
        IWorkstationEnvironment IWorkstationProject.Environment
        {
            get { return _environmentRest; }
        }

        public RestEnvironment Environment
        {
            get { return _environmentRest; }
        }

        public EnvironmentDTO EnvironmentDTO
        {
            get
            {
                // Null when the project has no environment.
                return _environmentRest?.EnvironmentDTO;
            }
        }

        public virtual ObjectSubtype Subtype
        {
            get { return ObjectSubtype.Project; }
        }

        public DateTime DateModified
        {
            get { return ProjectDTO.DateModified; }
        }

        public DateTime DateCreated
        {
            get { return ProjectDTO.DateCreated; }
        }

        public IOwner Owner
        {
            get { return ProjectDTO.Owner; }
        }

        public IWorkstationProject Project
        {
            get { return this; }
        }

        public override bool Equals(object obj)
        {
            var x = obj as RestProject;
            // Equal only when the DTOs are equal and the UniqueIds match. A null or
            // non-RestProject argument makes x null, and the comparison is then made against a
            // null DTO.
            if (!Equals(ProjectDTO, x?.ProjectDTO) ||
                UniqueId != x.UniqueId)
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // Mixes the DTO's hash and the name's hash, with 1 standing in for a null value on
            // either side.
            return (2 ^ ((ProjectDTO == null) ? 1 : ProjectDTO.GetHashCode())) << 1 ^
                   ((Name != null) ? Name.GetHashCode() : 1);
        }

        public string Id
        {
            get { return ProjectDTO.Id; }
        }

        public IContainerDTO ContainerDTO
        {
            get { return ProjectDTO; }
        }

        public virtual ClientObjectType WorkstationObjectType
        {
            get { return ClientObjectType.RestProject; }
        }

        public string UniqueId
        {
            get
            {
                if (string.IsNullOrEmpty(_uniqueId))
                {
                    // For example, an environment with UniqueId "srv" and a project Id "7" give
                    // "srv/7". Without an environment the result is "/7".
                    _uniqueId = string.Format("{0}/{1}", Environment?.UniqueId, Id);
                }
                return _uniqueId;
            }
            set
            {
                // A value set here is kept until it is cleared. Setting null or an empty string
                // makes the next read rebuild it from the environment and Id.
                _uniqueId = value;
            }
        }
    }
}
