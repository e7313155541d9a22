/*
 * Represents one Consul service within a node's subtree, exposing the service DTO's name, status,
 * port and type, and deciding whether the service may be started or stopped. Name and Status write
 * through to the DTO and raise change notifications. CanBeStarted and CanBeStopped combine three
 * checks: the actions listed in the DTO's tags, the status rules, and a permission check. That
 * permission check finds the environment through the parent's Consul project.
 */
#region using

using ServiceType = Workstation.Model.DTO.Consul.ServiceTypeDto;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Workstation.Model.Common;
using Workstation.Model.DTO.Consul;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Utils.Extensions;
using Workstation.ViewModel.Enums;

#endregion

namespace Workstation.Model.Domain.Consul
{
    public class ConsulTopologyService : NotifyPropertyChangedBase, ITopologyObject
    {
        private TopologyServiceDTO _topologyServiceDTO;
        private ObservableCollection<ITopologyObject> _children;
        /// <summary>
        /// Fixed service name that IsIntelligenceService compares against.
        /// </summary>
        private const string INTELLIGENCE_SERVER_ID = "CallaVia Intelligence Server";

        /// <summary>
        /// _This_, for tree representation.
        /// </summary>
        /// <param name="parentTopologyObject"></param>
        /// <param name="service"></param>
        public ConsulTopologyService(ITopologyObject parentTopologyObject, TopologyServiceDTO service)
        {
            // The parent and its ConsulProject are both required, so a parent built without a
            // project is refused here.
            parentTopologyObject.EnsureObjectNotNull(nameof(parentTopologyObject));
            ParentDataObject = parentTopologyObject;
            // This could be null
            parentTopologyObject.ConsulProject.EnsureObjectNotNull(nameof(ConsulProject));
            ConsulProject = parentTopologyObject.ConsulProject;
            service.EnsureObjectNotNull(nameof(TopologyServiceDTO));
            _topologyServiceDTO = service;
        }

        public TopologyServiceDTO TopologyServiceDTO => _topologyServiceDTO;

        #region ITopologyObject

        public string Name
        {
            get { return _topologyServiceDTO.Name; }
            set
            {
                _topologyServiceDTO.Name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }
        /// <summary>
        /// Both names dereference the DTO's ServiceType, so it has to be set before they are read.
        /// </summary>
        public string DisplayName => _topologyServiceDTO.ServiceType.DisplayName;
        public string ShortName => _topologyServiceDTO.ServiceType.ShortName;

        public TopologyObjectStatus Status
        {
            get { return _topologyServiceDTO.Status; }
            set
            {
                _topologyServiceDTO.Status = value;
                RaisePropertyChanged(nameof(Status));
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

        #endregion

        public string StatusDetails => _topologyServiceDTO.StatusDetails;
        public ServiceType ServiceType => _topologyServiceDTO.ServiceType;
        /// <summary>
        /// Id feeds UniqueId; example: a parent UniqueId of "p/node1" and an Id of "svc" give
        /// "p/node1/svc".
        /// </summary>
        public string Id => _topologyServiceDTO.Id;
        public int Port => _topologyServiceDTO.Port;
        public string UniqueId => ParentDataObject != null
            ? $@"{ParentDataObject.UniqueId}/{Id}"
            : $@"{ConsulProject?.UniqueId}/{Id}";
        public string ServiceId => _topologyServiceDTO.ServiceId;
        public ITopologyObject ParentDataObject { get; set; }
        public ConsulProject ConsulProject { get; set; }

        public CertificateDiscoveryState DiscoveryState => _topologyServiceDTO.DiscoveryState;

        /// <summary>
        /// Exact, case-sensitive match against the service name.
        /// </summary>
        public bool IsIntelligenceService => Name == INTELLIGENCE_SERVER_ID;

        /// <summary>
        /// Returns true when no environment is reachable or the environment is in maintenance mode.
        /// Otherwise the configuration project must allow ManageEnvironment, and a missing
        /// configuration project means false.
        /// </summary>
        private bool HasServicePermissions()
        {
            var environment = ParentDataObject?.ConsulProject?.Environment;
            if (environment != null && environment.Status != ConnectionStatus.MaintenanceMode)
            {
                return environment.ConfigurationProject?.CanPerformAction(PermissibleActions.ManageEnvironment) ??
                       false;
            }
            return true;
        }

        public bool CanBeStarted
        {
            get
            {
                // A null tag set or action list makes the service not startable.
                List<ServiceAction> actions = TopologyServiceDTO.Tags?.Actions;

                // Conditions short-circuit in order, so the permission lookup runs only after the
                // tag and status checks pass.
                return
                    actions != null &&
                    actions.Contains(ServiceAction.Start) &&
                    Status.CanBeStarted() &&
                    HasServicePermissions();
            }
        }

        public bool CanBeStopped
        {
            get
            {
                // Mirrors CanBeStarted, using the Stop action and the stop status rule.
                List<ServiceAction> actions = TopologyServiceDTO.Tags?.Actions;

                return
                    actions != null &&
                    actions.Contains(ServiceAction.Stop) &&
                    Status.CanBeStopped() &&
                    HasServicePermissions();
            }
        }
    }
}
