/*
 * Represents one Consul node in the topology tree, built from a node DTO whose services become
 * ConsulTopologyService children. ResetConsulNode stores the DTO, rebuilds the children with this
 * node as their parent, and then derives the node's status from theirs. The node can be rooted
 * directly at a Consul project or under another topology object. Its Id, and therefore its
 * UniqueId, is the node's name.
 */
#region using

using System.Collections.ObjectModel;
using System.Linq;
using Workstation.Model.Common;
using Workstation.Model.DTO.Consul;
using Workstation.Model.Enums;
using Workstation.Utils;
using Workstation.Utils.Extensions;

#endregion

namespace Workstation.Model.Domain.Consul
{
    public class ConsulTopologyNode : NotifyPropertyChangedBase, ITopologyObject
    {
        private TopologyNodeDTO _topologyNodeDTO;
        private TopologyObjectStatus _status;
        private ObservableCollection<ITopologyObject> _children;

        public ConsulTopologyNode(ConsulProject consulProject, TopologyNodeDTO topologyNodeDTO)
        {
            // This must be set first, since ResetConsulNode below relies on it
            consulProject.EnsureObjectNotNull(nameof(consulProject));
            ConsulProject = consulProject;
            topologyNodeDTO.EnsureObjectNotNull(nameof(topologyNodeDTO));
            // Each child service constructor checks its parent's ConsulProject, so the project has
            // to be assigned before this call.
            ResetConsulNode(topologyNodeDTO);
        }

        public ConsulTopologyNode(ITopologyObject parentTopologyObject, TopologyNodeDTO topologyNodeDTO)
        {
            parentTopologyObject.EnsureObjectNotNull(nameof(parentTopologyObject));
            ParentDataObject = parentTopologyObject;
            ConsulProject = parentTopologyObject.ConsulProject;
            ResetConsulNode(topologyNodeDTO);
        }
        public TopologyNodeDTO TopologyNodeDTO => _topologyNodeDTO;

        private void ResetConsulNode(TopologyNodeDTO topologyNodeDTO)
        {
            topologyNodeDTO.EnsureObjectNotNull(nameof(TopologyNodeDTO));
            _topologyNodeDTO = topologyNodeDTO;

            // When the DTO has no services, the field stays null and the Children getter later
            // supplies an empty collection.
            _children = topologyNodeDTO.Services?.Select(s => new ConsulTopologyService(this, s))
                    .ToObservableCollection<ITopologyObject>();

            _status = GetConsulServicesStatus();
        }
        /// <summary>
        /// Status is computed here once per reset and is not refreshed when a child's status
        /// changes later. An empty child list counts as all Passing. Example: Passing and Passing
        /// give Passing; Critical and Critical give Critical; Passing and Critical give Warning.
        /// </summary>
        private TopologyObjectStatus GetConsulServicesStatus()
        {
            if (Children.All(s => s.Status == TopologyObjectStatus.Passing))
                return TopologyObjectStatus.Passing;

            if (Children.All(s => s.Status == TopologyObjectStatus.Critical))
                return TopologyObjectStatus.Critical;

            return TopologyObjectStatus.Warning;
        }

        #region ITopologyObject

        /// <summary>
        /// Setting Name also changes Id, DisplayName and UniqueId, though change notification is
        /// raised for Name only.
        /// </summary>
        public string Name
        {
            get { return _topologyNodeDTO.Name; }
            set
            {
                _topologyNodeDTO.Name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }
        public string DisplayName => _topologyNodeDTO.Name;

        public TopologyObjectStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged(nameof(Status));
            }
        }

        public string Address
        {
            get { return _topologyNodeDTO.Address; }
            set
            {
                _topologyNodeDTO.Address = value;
                RaisePropertyChanged(nameof(Address));
            }
        }

        public ObservableCollection<ITopologyObject> Children
        {
            get { return _children ?? (_children = new ObservableCollection<ITopologyObject>()); }
            set
            {
                _children = value;
                RaisePropertyChanged(nameof(Children));
            }
        }

        public string Id => _topologyNodeDTO.Name;
        public string UniqueId => ParentDataObject != null
            ? $@"{ParentDataObject.UniqueId}/{Id}"
            : $@"{ConsulProject?.UniqueId}/{Id}";
        public ITopologyObject ParentDataObject { get; set; }
        #endregion

        public ConsulProject ConsulProject { get; set; }
    }
}
