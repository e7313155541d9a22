/*
 * Represents a folder as a REST object that holds child objects plus a cached view of the children
 * that are containers. Every mutator ends by calling RaiseChildrenPropertyChanged. That method
 * announces Children and drops the cached view, so the next read of ChildrenContainers rebuilds
 * it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Workstation.Model.DTO;

namespace Workstation.Model.Domain.RestServer
{
    public class RestFolder : RestObject, IRestContainer
    {
        private List<IWorkstationObject> _children;
        private ObservableCollection<IWorkstationContainer> _childrenContainers;

        public RestFolder(RestProject project, FolderDTO folderDTO) : base(project, folderDTO)
        {
        }

        public void RaiseChildrenPropertyChanged()
        {
            RaisePropertyChanged(nameof(Children));
            // Clearing the cache instead of rebuilding it delays the filtering until someone reads
            // ChildrenContainers.
            _childrenContainers = null;
            RaisePropertyChanged(nameof(ChildrenContainers));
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

        public void AddChildren(List<IWorkstationObject> newChildren)
        {
            if (Children == null)
            {
                Children = newChildren;
            }
            else
            {
                // Appends in place, so the notification below is needed. AddRange throws if
                // newChildren is null.
                Children.AddRange(newChildren);
                RaiseChildrenPropertyChanged();
            }
        }

        public void RemoveChildren(List<IWorkstationObject> deletedChildren)
        {
            if (Children != null)
            {
                // List.Remove drops only the first match found by Equals, which for REST objects
                // compares UniqueId. Items that are not present are ignored.
                deletedChildren.ForEach(
                item =>
                {
                    Children.Remove(item);
                }
                );
                RaiseChildrenPropertyChanged();
            }
        }

        public void RemoveChild(IWorkstationObject deletedChild)
        {
            if (Children != null)
            {
                Children.Remove(deletedChild);
                RaiseChildrenPropertyChanged();
            }
        }

        public ObservableCollection<IWorkstationContainer> ChildrenContainers
            => _childrenContainers
               ?? (_childrenContainers =
                   new ObservableCollection<IWorkstationContainer>(
                       Children.Where(p => p is IWorkstationContainer).Cast<IWorkstationContainer>()));

        /// <summary>
        /// Null when the DTO does not implement IContainerDTO.
        /// </summary>
        public IContainerDTO ContainerDTO => EVRELORObjectDTO as IContainerDTO;
    }
}
