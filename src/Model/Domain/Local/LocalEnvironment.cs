/*
 * Models the single local-file environment as the root of a workstation tree whose child is the
 * local project. Its Id, name, subtype and status are fixed values. The project is loaded lazily
 * from LocalDataObjectHelper. The Project and Children setters keep each other in step and raise
 * change notifications. ChildrenContainers is a cached, filtered copy of Children that
 * RaiseChildrenPropertyChanged rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Workstation.Model.Common;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Model.Services.Local;
using Workstation.Utils;

namespace Workstation.Model.Domain.Local
{
    public class LocalEnvironment : Workstation.Model.Common.NotifyPropertyChangedBase, IWorkstationEnvironment
    {
        private IWorkstationProject _projectObject;
        private List<IWorkstationObject> _children;
        private ObservableCollection<IWorkstationContainer> _childrenContainers;

        public LocalEnvironment()
        {
        }

        public System.DateTime DateCreated
        {
            // A new value is returned on every read.
            get { return DateTime.Now; }
        }

        public System.DateTime DateModified
        {
            get { return DateTime.Now; }
        }

        public string Id
        {
            get { return "LocalEnvironment"; }
        }

        public string Name
        {
            get { return Constants.LOCAL_FILE_ENVIRONMENT_NAME; }
        }

        public Workstation.Model.DTO.IOwner Owner
        {
            get { return null; }
        }

        public IWorkstationProject Project
        {
            get
            {
                // Loaded on first read. If the field is null again later, the helper is asked
                // again.
                return _projectObject ?? (_projectObject = LocalDataObjectHelper.GetLocalProject());
            }
            set
            {
                _projectObject = value;
                RaisePropertyChanged("Project");
                if (value != null)
                {
                    // Children is replaced by a list holding only the new project, or by an empty
                    // list when the value is null.
                    _children = new List<IWorkstationObject>() { value };
                }
                else
                {
                    _children = new List<IWorkstationObject>();
                }
                RaisePropertyChanged("Children");
            }
        }

        public ObjectSubtype Subtype
        {
            get { return ObjectSubtype.LocalEnvironment; }
        }

        public void RaiseChildrenPropertyChanged()
        {
            RaisePropertyChanged("Children");
            // The cached container list is a snapshot, so it is rebuilt here after Children
            // changes and before its notification is raised.
            _childrenContainers = new ObservableCollection<IWorkstationContainer>(Children.Where(p => p is IWorkstationContainer).Cast<IWorkstationContainer>());
            RaisePropertyChanged("ChildrenContainers");
            RaisePropertyChanged("Project");
        }

        public List<IWorkstationObject> Children
        {
            // The first read seeds the list with Project, which may trigger the lazy project load.
            get { return _children ?? (_children = new List<IWorkstationObject>() { Project }); }
            set
            {
                _children = value;
                // The first child becomes the project only if it is an IWorkstationProject. For
                // any other first child, or for a null or empty list, the field becomes null and
                // the next Project read reloads it from the helper.
                _projectObject = _children?.FirstOrDefault() as IWorkstationProject;
                RaiseChildrenPropertyChanged();
            }
        }

        public ObservableCollection<IWorkstationContainer> ChildrenContainers
        {
            // Built from Children on first read and then reused until RaiseChildrenPropertyChanged
            // rebuilds it.
            get { return _childrenContainers ?? (_childrenContainers = new ObservableCollection<IWorkstationContainer>(Children.Where(p => p is IWorkstationContainer).Cast<IWorkstationContainer>())); }
        }

        public ClientObjectType WorkstationObjectType
        {
            get { return ClientObjectType.LocalEnvironment; }
        }


        public string UniqueId
        {
            get { return Id; }
        }

        public ConnectionStatus Status
        {
            get { return ConnectionStatus.NotApplicable; }
        }

        public DateTime LastConnectionDate { get; set; }

        public override bool Equals(object obj)
        {
            var x = obj as LocalEnvironment;
            if (x == null)
            {
                return false;
            }
            // Two environments are equal when their projects are equal.
            if (!Equals(Project, x.Project))
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // Name is a constant, so only the project's hash varies between instances. For a null
            // project the left side is (2 ^ 1) << 1 = 6, which is then XORed with the name's hash.
            return (2 ^ ((Project == null) ? 1 : Project.GetHashCode())) << 1 ^
                   ((Name != null) ? Name.GetHashCode() : 1);
        }
    }
}
