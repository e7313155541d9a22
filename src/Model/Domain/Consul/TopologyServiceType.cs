/*
 * Represents a registered service type in the Consul topology tree, with its display names,
 * status, dependency list and the Consul nodes that run it. Expansion and selection follow
 * IHierarchyItem, and expanding a type also expands its parent. Nodes are produced lazily from the
 * DTO's node map and are rooted at the Consul project rather than at this type.
 */
#region using

using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Workstation.Model.Common;
using Workstation.Model.DTO.Consul;
using Workstation.Model.Enums;
using Workstation.Utils.Extensions;
using Workstation.ViewModel.Interfaces;

#endregion

namespace Workstation.Model.Domain.Consul
{
    public sealed class TopologyServiceType : NotifyPropertyChangedBase, IHierarchyItem, ITopologyObject
    {
        private RegisteredServiceTypeDTO _registeredServiceTypeDTO;
        private bool _isExpanded;
        private bool _isSelected;

        private TopologyObjectStatus _status;
        private IEnumerable<ConsulTopologyNode> _nodes;

        /// <summary>
        /// Starts as an empty collection, so callers can add to it without a null check.
        /// </summary>
        public ObservableCollection<TopologyServiceType> DependsOn { get; set; } = new ObservableCollection<TopologyServiceType>();

        public TopologyServiceType(ConsulProject consulProject, RegisteredServiceTypeDTO serviceTypeDTO)
        {
            consulProject.EnsureObjectNotNull(nameof(consulProject));
            ConsulProject = consulProject;
            serviceTypeDTO.EnsureObjectNotNull(nameof(serviceTypeDTO));
            _registeredServiceTypeDTO = serviceTypeDTO;
        }

        public TopologyServiceType(ITopologyObject parentTopologyObject, RegisteredServiceTypeDTO serviceTypeDTO)
        {
            parentTopologyObject.EnsureObjectNotNull(nameof(parentTopologyObject));
            ParentDataObject = parentTopologyObject;
            ConsulProject = parentTopologyObject.ConsulProject;
            serviceTypeDTO.EnsureObjectNotNull(nameof(serviceTypeDTO));
            _registeredServiceTypeDTO = serviceTypeDTO;
        }

        public ServiceTypeDto ServiceTypeDTO => _registeredServiceTypeDTO?.ServiceType;

        #region IHierarchyItem

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                // Expansion is pushed to the parent before the equality check, so expanding an
                // already expanded item still expands the parent. It goes further up whenever the
                // parent's own setter does the same.
                if (value)
                {
                    var parent = ParentDataObject as IHierarchyItem;
                    if (parent != null)
                        parent.IsExpanded = true;
                }

                if( _isExpanded == value)
                    return;

                _isExpanded = value;
                RaisePropertyChanged(nameof(IHierarchyItem.IsExpanded));
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if(_isSelected == value)
                    return;

                _isSelected = value;

                RaisePropertyChanged(nameof(IHierarchyItem.IsSelected));

                // Selecting also expands the item, which in turn expands its parent; deselecting
                // leaves expansion untouched.
                if (_isSelected)
                    ((IHierarchyItem) this).IsExpanded = value;
            }
        }
        #endregion

        #region ITopologyObject

        public TopologyObjectStatus Status
        {
            get { return _status; }
            set
            {
                if (_status == value)
                    return;

                _status = value;
                RaisePropertyChanged(nameof(Status));
            }
        }

        /// <summary>
        /// Name is null when the service type is missing. DisplayName falls back to the type's
        /// Name, and ShortName falls back to its DisplayName; both give an empty string when there
        /// is no service type.
        /// </summary>
        public string Name => _registeredServiceTypeDTO?.ServiceType?.DisplayName;
        public string DisplayName => _registeredServiceTypeDTO?.ServiceType == null ? string.Empty : _registeredServiceTypeDTO.ServiceType.DisplayName ?? _registeredServiceTypeDTO.ServiceType.Name;
        public string ShortName => _registeredServiceTypeDTO?.ServiceType == null ? string.Empty : _registeredServiceTypeDTO.ServiceType.ShortName ?? _registeredServiceTypeDTO.ServiceType.DisplayName;

        #endregion

        /// <summary>
        /// The cached value is an unmaterialized Select, so each enumeration creates new
        /// ConsulTopologyNode instances. When the DTO has no node map, the field stays null and the
        /// lookup is retried on the next read.
        /// </summary>
        public IEnumerable<ConsulTopologyNode> Nodes => _nodes ?? (_nodes = _registeredServiceTypeDTO?.Nodes?.Values.Select(n => new ConsulTopologyNode(ConsulProject, n)));
        public string Id => _registeredServiceTypeDTO?.ServiceType?.Id.ToString();
        public string UniqueId => ParentDataObject != null
            ? $@"{ParentDataObject.UniqueId}/{Id}"
            : $@"{ConsulProject?.UniqueId}/{Id}";
        public ITopologyObject ParentDataObject { get; set; }
        public ConsulProject ConsulProject { get; set; }
    }
}
