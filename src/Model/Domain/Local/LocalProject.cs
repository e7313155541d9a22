/*
 * Models the single local project, which sits under the local environment and holds the opened
 * local objects as its children. Children is a lazily created list. After each add, remove or
 * replacement of Children, RaiseChildrenPropertyChanged rebuilds the ChildrenContainers snapshot
 * and notifies listeners. Identity is fixed: every instance has the same Id, so any two are equal.
 * UniqueId joins the environment's UniqueId and the Id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Workstation.Model.Common;
using Workstation.Model.DTO;
using Workstation.Model.Enums;

namespace Workstation.Model.Domain.Local
{
    public class LocalProject : NotifyPropertyChangedBase, IWorkstationProject
    {
        private string _name;
        private List<IWorkstationObject> _children;
        private ObservableCollection<IWorkstationContainer> _childrenContainers;
        /// <summary>
        /// UniqueId needs this environment, so it must not be null by the time UniqueId is first
        /// read.
        /// </summary>
        private LocalEnvironment _environmentLocal;

        /// <summary>
        /// The name may be null, and setting Name raises no notification.
        /// </summary>
        public LocalProject(LocalEnvironment environmentLocal, string name = null)
        {
            _environmentLocal = environmentLocal;
            _name = name;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
            }
        }

        public void RaiseChildrenPropertyChanged()
        {
            RaisePropertyChanged("Children");
            // Rebuilds the cached containers from the current children so that they stay in step
            // with Children.
            _childrenContainers = new ObservableCollection<IWorkstationContainer>(Children.Where(p => p is IWorkstationContainer).Cast<IWorkstationContainer>());
            RaisePropertyChanged("ChildrenContainers");
        }

        public List<IWorkstationObject> Children
        {
            // The getter creates an empty list on first read, so it does not return null.
            get { return _children ?? (_children = new List<IWorkstationObject>()); }
            set
            {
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
            // Appends the items as they are, with no check for duplicates or their project, then
            // refreshes the containers.
            Children.AddRange(newChildren);
            RaiseChildrenPropertyChanged();
        }

        public void RemoveChildren(List<IWorkstationObject> deletedChildren)
        {
            if (Children != null)
            {
                // List.Remove drops only the first matching item and ignores items that are not
                // present.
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
                // Removing a child that is not present leaves the list unchanged, but notification
                // still runs.
                this.Children.Remove(deletedChild);
                RaiseChildrenPropertyChanged();
            }
        }
        public ObservableCollection<IWorkstationContainer> ChildrenContainers
        {
            get { return _childrenContainers ?? (_childrenContainers = new ObservableCollection<IWorkstationContainer>(Children.Where(p => p is IWorkstationContainer).Cast<IWorkstationContainer>())); }
        }

        public IWorkstationEnvironment Environment
        {
            get { return _environmentLocal; }
        }

        public ObjectSubtype Subtype
        {
            get { return ObjectSubtype.LocalProject; }
        }

        /// <summary>
        /// Defaults to the time of construction. The setter notifies listeners.
        /// </summary>
        private DateTime _dateModified = DateTime.Now;
        public DateTime DateModified
        {
            get { return _dateModified; }
            set
            {
                _dateModified = value;
                RaisePropertyChanged("DateModified");
            }
        }

        /// <summary>
        /// Defaults to the time of construction. The setter notifies listeners.
        /// </summary>
        private DateTime _dateCreated = DateTime.Now;
        public DateTime DateCreated
        {
            get { return _dateCreated; }
            set
            {
                _dateCreated = value;
                RaisePropertyChanged("DateCreated");
            }
        }

        public IOwner Owner
        {
            get { return null; }
        }

        public IWorkstationProject Project
        {
            get { return this; }
        }

        /// <summary>
        /// Every LocalProject is equal to every other, matching the single fixed Id. The hash is
        /// taken from that Id, so equal instances hash alike.
        /// </summary>
        public override bool Equals(object obj)
        {
            var x = obj as LocalProject;
            if (x == null)
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // All instances share the fixed Id, so all hash alike, as equal instances must.
            return Id.GetHashCode();
        }

        public string Id
        {
            get { return "LocalProject"; }
        }

        public ClientObjectType WorkstationObjectType
        {
            get { return ClientObjectType.LocalProject; }
        }

        private string _uniqueId = string.Empty;
        public string UniqueId
        {
            get
            {
                if (string.IsNullOrEmpty(_uniqueId))
                {
                    // With the LocalEnvironment, whose UniqueId is "LocalEnvironment", this gives
                    // "LocalEnvironment/LocalProject". The value is cached after the first read.
                    _uniqueId = string.Format("{0}/{1}", Environment.UniqueId, Id);
                }
                return _uniqueId;
            }
        }

    }
}
