/*
 * Groups service types under a named heading in the Consul topology tree, pairing the group
 * metadata DTO with a collection of TopologyServiceType children. It carries the tree's expand and
 * select state through IHierarchyItem, and its Status is always Default. When no parent is set,
 * its UniqueId is rooted at the Consul project.
 */
#region using

using System.Collections.ObjectModel;
using Workstation.Model.Common;
using Workstation.Model.DTO.Consul;
using Workstation.Model.Enums;
using Workstation.Utils.Extensions;
using Workstation.ViewModel.Interfaces;

#endregion

namespace Workstation.Model.Domain.Consul
{
    public sealed class TopologyServiceGroup : NotifyPropertyChangedBase, IHierarchyItem, ITopologyObject
    {
        private TopologyGroupMetadataDTO _groupDto;
        private ObservableCollection<TopologyServiceType> _children;
        private bool _isExpanded;
        private bool _isSelected;

        public TopologyServiceGroup(ConsulProject consulProject, TopologyGroupMetadataDTO serviceGroupDTO)
        {
            consulProject.EnsureObjectNotNull(nameof(consulProject));
            ConsulProject = consulProject;
            serviceGroupDTO.EnsureObjectNotNull(nameof(serviceGroupDTO));
            _groupDto = serviceGroupDTO;
        }

        public TopologyGroupMetadataDTO GroupDTO
        {
            get { return _groupDto; }
            set
            {
                // The comparison is by reference, so assigning the same DTO instance raises no
                // change.
                if (_groupDto == value)
                    return;

                _groupDto = value;
                RaisePropertyChanged(nameof(GroupDTO));
            }
        }

        public ObservableCollection<TopologyServiceType> Children
        {
            get { return _children ?? (_children = new ObservableCollection<TopologyServiceType>()); }
            set
            {
                if (_children == value)
                    return;

                _children = value;
                RaisePropertyChanged(nameof(Children));
            }
        }
        #region IHierarchyItem

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded == value)
                    return;

                _isExpanded = value;
                RaisePropertyChanged(nameof(IHierarchyItem.IsExpanded));
            }
        }

        /// <summary>
        /// Implemented explicitly, so it is reachable only through IHierarchyItem. Unlike
        /// IsExpanded, it raises a change on every assignment, even when the value is unchanged.
        /// </summary>
        bool IHierarchyItem.IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(nameof(IHierarchyItem.IsSelected));

                // Selecting the group also expands it; deselecting leaves the expansion as it is.
                if (value)
                    ((IHierarchyItem) this).IsExpanded = value;
            }
        }

        #endregion

        #region ITopologyObject

        public string Name => _groupDto.Name;
        public string DisplayName => _groupDto.Name;
        public TopologyObjectStatus Status => TopologyObjectStatus.Default;

        /// <summary>
        /// Example: with no parent, a project UniqueId of "env/abc" and a group Id that prints as 7
        /// give "env/abc/7".
        /// </summary>
        public string Id => _groupDto.Id.ToString();
        public string UniqueId => ParentDataObject != null
            ? $@"{ParentDataObject.UniqueId}/{Id}"
            : $@"{ConsulProject?.UniqueId}/{Id}";
        public ITopologyObject ParentDataObject { get; set; }
        #endregion

        public ConsulProject ConsulProject { get; set; }
    }
}
