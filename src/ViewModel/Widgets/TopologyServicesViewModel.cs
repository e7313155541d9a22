/*
 * Builds the Consul service topology for a chosen environment. ReloadData fetches the registered
 * service types, waits for the caller's metadata task, and publishes the result as groups of
 * service types with health statuses, plus a total instance count. Service types are deduplicated
 * by id and placed in the metadata groups that list them. Types for which UpdateServiceType
 * returns false collect in a trailing "Other" group. Every reload rebuilds all objects, so
 * expanded groups and the selected type are carried over by id only while the environment's
 * UniqueId stays the same.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Consul;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Model.Services;
using Workstation.Model.DTO.Consul;
using Workstation.Utils;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Widgets.Menus;

namespace Workstation.ViewModel.Widgets
{
	public class TopologyServicesViewModel : WorkstationViewModelBase
	{
		private readonly IConsulActionsService _consulActionsService;
		private ConsulProject _consulProject;
		private List<TopologyServiceGroup> _serviceGroups;
		private int _serviceInstancesCount;
		private IHierarchyItem _selectedHierarchyItem;
		private ITopologyObject _selectedServiceInstance;
		private RelayCommand<ConsulTopologyService> _processTopologyContextSubmenuCommand;
		private RelayCommand<TopologyServiceType> _navigationCommand;

		public IWorkstationMenuItemViewModel ContextMenuViewModel { get; set; }

		public TopologyServicesViewModel(IConsulActionsService consulActionsService, IMessenger messenger)
		{
			this._consulActionsService = consulActionsService;
			this.MessengerInstance = messenger;
		}

		/// <summary>
		/// The view is cleared before the await, so nothing from the previous environment stays
		/// visible while loading. getMetadataTask is started by the caller and awaited together
		/// with the services fetch.
		/// </summary>
		public async Task ReloadData(RestEnvironment restEnvironment, Task<ServicesMetadataDTO> getMetadataTask)
		{
			TopologyServiceType selectedType = null;
			Dictionary<string, TopologyServiceGroup> expandedGroups = null;
			// save previous selections
			if (_consulProject?.Environment?.UniqueId == restEnvironment?.UniqueId)
			{
				selectedType = this.SelectedServiceType;
				expandedGroups = this.ServiceGroups?.Where(sg => sg.IsExpanded).ToDictionary(s => s.Id);	
			}
			this.ServiceGroups = null;
			ServiceInstancesCount = 0;
			this._consulProject = restEnvironment?.ConsulProject;
			if (this._consulProject == null)
				return;
			
			var servicesTask = _consulActionsService.GetTopologyServices(this._consulProject.EnvironmentDTO, this._consulProject.ProjectDTO);
			await Task.WhenAll(getMetadataTask, servicesTask);
			// Another environment was chosen while this one loaded; its own reload fills the view.
			if (this._consulProject != restEnvironment.ConsulProject)
				return;
			var registeredServiceTypes = await servicesTask;
			// update total service instances count
			var registeredServiceTypesCount = 0;
			// Sums the service count of every node of every registered type, with a missing value
			// counting as 0. For example, nodes holding 2 and 3 services plus a node with a null
			// value give 5.
			registeredServiceTypes
				.SelectMany(s => s.Nodes)
				.ForEach(n =>
					registeredServiceTypesCount += n.Value?.Services?.Count ?? 0);
			ServiceInstancesCount = registeredServiceTypesCount;

			var serviceGroups = GetServiceGroups(restEnvironment, await getMetadataTask, registeredServiceTypes);
			if (!serviceGroups.IsEmpty())
			{
				// When no group was expanded, or the environment changed, each group keeps the
				// IsExpanded value it was built with.
				if (!expandedGroups.IsEmpty())
				{
					serviceGroups.ForEach(sg => sg.IsExpanded = expandedGroups.ContainsKey(sg.Id));
				}
				this.ServiceGroups = new List<TopologyServiceGroup>(serviceGroups);
			}
			// The new type objects are matched to the old selection by Id. If no type matches, the
			// selection becomes null.
			if (selectedType != null)
				this.SelectedHierarchyItem = this.ServiceGroups?.SelectMany(sg => sg.Children).FirstOrDefault(s => s.Id == selectedType.Id);
			else
				SelectedHierarchyItem = null;
		}

		public List<TopologyServiceGroup> ServiceGroups
		{
			get { return _serviceGroups; }
			private set
			{
				if (_serviceGroups == value) return;
				_serviceGroups = value;
				RaisePropertyChanged();
			}
		}
	
		public int ServiceInstancesCount
		{
			get { return _serviceInstancesCount; }
			private set
			{
				if (_serviceInstancesCount == value) return;
				_serviceInstancesCount = value;
				RaisePropertyChanged();
			}
		}

		public IHierarchyItem SelectedHierarchyItem
		{
			get { return _selectedHierarchyItem; }
			set
			{
				if (_selectedHierarchyItem == value) return;
				_selectedHierarchyItem = value;
				RaisePropertyChanged();
				
				// SelectedServiceType is computed from this property, so its change is raised here
				// too.
				RaisePropertyChanged("SelectedServiceType");
			}
		}

		public TopologyServiceType SelectedServiceType => SelectedHierarchyItem as TopologyServiceType;

		public ITopologyObject SelectedServiceInstance
		{
			get { return _selectedServiceInstance; }
			set
			{
				// A null value is ignored, so this setter can never clear the selection.
				if(value == null)
					return;
				// Notifying with null first means re-assigning the same instance still produces a
				// visible change for bindings.
				_selectedServiceInstance = null;
				RaisePropertyChanged();
				_selectedServiceInstance = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Created once on first access. Execution dereferences ContextMenuViewModel, so it must be
		/// assigned before the command runs.
		/// </summary>
		public RelayCommand<ConsulTopologyService> ProcessTopologyContextSubmenuCommand =>
			_processTopologyContextSubmenuCommand ?? (_processTopologyContextSubmenuCommand = new RelayCommand<ConsulTopologyService>(p => ContextMenuViewModel.OpenTopologyContextSubmenuCommand.Execute(p), CanProcessTopologyContextSubmenu));
	
		private bool CanProcessTopologyContextSubmenu(ConsulTopologyService service)
		{
			return service != null && this.SelectedServiceType?.ParentDataObject?.ConsulProject != null;
		}

		private TopologyServiceType GetTopologyServiceType(ConsulProject consulProject,
			Dictionary<int, RegisteredServiceTypeDTO> serviceTypes,
			TopologyServiceGroup group, int typeId)
		{
			// The indexer requires typeId to be present; both callers guarantee it. Dependencies
			// are built with the project overload, so they have no group and no DependsOn of their
			// own, which keeps the graph one level deep. Dependency ids that are not registered
			// are skipped.
			var topologyType = new TopologyServiceType(group, serviceTypes[typeId]);
			topologyType.DependsOn = new ObservableCollection<TopologyServiceType>(
				topologyType.ServiceTypeDTO.DependantTypeIds?
					.Where(dId => serviceTypes.ContainsKey(dId))
					.Select(dId => GetTopologyServiceType(consulProject, serviceTypes[dId])) ??
				Enumerable.Empty<TopologyServiceType>());
			UpdateStatus(topologyType);
			return topologyType;
		}

		private TopologyServiceType GetTopologyServiceType(ConsulProject consulProject, RegisteredServiceTypeDTO typeDto)
		{
			var topologyType = new TopologyServiceType(consulProject, typeDto);
			UpdateStatus(topologyType);
			return topologyType;
		}

		/// <summary>
		/// When service type ids repeat, the first registration wins and each later one is only
		/// logged.
		/// </summary>
		private List<TopologyServiceGroup> GetServiceGroups(RestEnvironment env, ServicesMetadataDTO metadata, List<RegisteredServiceTypeDTO> services)
		{
			var serviceTypes = new Dictionary<int, RegisteredServiceTypeDTO>();
			foreach (var service in services)
			{
				if (!serviceTypes.ContainsKey(service.ServiceType.Id))
					serviceTypes.Add(service.ServiceType.Id, service);
				else
				{
					var duplicateKey = service.ServiceType.Id;
					_logger.Warn($"Potential misconfiguration of Consul, duplicate Service Type Id:{duplicateKey} for \"{serviceTypes[duplicateKey].ServiceType.Name}\" and \"{service.ServiceType.Name}\"\n");
				}
			}
			// Without metadata service types or a Consul project, no groups are produced.
			if(metadata?.ServiceTypes == null || serviceTypes == null || env?.ConsulProject == null)
				return new List<TopologyServiceGroup>();
			var serviceTypesMetadata = metadata?.ServiceTypes?.ToDictionary(type => type.Id) ?? 
				new Dictionary<int, ServiceTypeDto>();
			var otherGroup = new TopologyServiceGroup(env.ConsulProject, 
				new TopologyGroupMetadataDTO() {Id = 0, Name = "Other"}){Children = new ObservableCollection<TopologyServiceType>()};
			foreach (var serviceType in serviceTypes.Values)
			{
				var type = serviceType.ServiceType;
				// Types reach "Other" only when this returns false. A type with a true result
				// appears only if some metadata group lists its id.
				if (!type.UpdateServiceType(serviceTypesMetadata))
				{
					var topologyType = GetTopologyServiceType(env.ConsulProject, serviceTypes, otherGroup, type.Id);
					otherGroup.Children.Add(topologyType);
				}
			}

			// Metadata groups come first in metadata order. "Other", with Id 0, is appended last
			// and only when it has children.
			var serviceGroups = GetServiceGroups(env.ConsulProject, metadata.ServiceGroups, serviceTypes);
			if (!otherGroup.Children.IsEmpty())
				serviceGroups.Add(otherGroup);

			return serviceGroups;
		}

		/// <summary>
		/// Groups keep metadata order, and children follow each group's Children id order, limited
		/// to registered ids. Groups left empty are dropped. An id listed in two groups gets a
		/// separate object in each.
		/// </summary>
		private List<TopologyServiceGroup> GetServiceGroups(ConsulProject consulProject, List<TopologyGroupMetadataDTO> groups,
			Dictionary<int, RegisteredServiceTypeDTO> serviceTypes)
		{
			var types = new Dictionary<int, ServiceTypeDto>();
			var serviceGroups = new List<TopologyServiceGroup>();

			foreach (var group in groups)
			{
				var topologyTypes = new List<TopologyServiceType>();
				var topologyGroup = new TopologyServiceGroup(consulProject, @group);
				foreach (var typeId in group.Children)
				{
					if (serviceTypes.ContainsKey(typeId))
					{
						var type = GetTopologyServiceType(consulProject, serviceTypes, topologyGroup, typeId);
						topologyTypes.Add(type);

						types[typeId] = type.ServiceTypeDTO;
					}
				}
				topologyGroup.Children = new ObservableCollection<TopologyServiceType>(topologyTypes);
				if (!topologyGroup.Children.IsEmpty())
					serviceGroups.Add(topologyGroup);
			}

			return serviceGroups;
		}

		private void UpdateStatus(TopologyServiceType serviceType)
		{
			// A type starts as Passing and stays so when Nodes is null. A node counts as critical,
			// or unknown, when any of its children has that status. For example, with 3 nodes and
			// 1 critical, the type is Warning; with 3 of 3 critical, it is Critical.
			serviceType.Status = TopologyObjectStatus.Passing;

			var nodes = serviceType.Nodes?.ToList();
			if(nodes == null)
				return;

			var criticalStatusCount = 0;
			var unknownStatusCount = 0;
			nodes.ForEach(n =>
				{
					if (n.Children.Any(s => s.Status == TopologyObjectStatus.Critical))
					{
						criticalStatusCount++;
					}
					if (n.Children.Any(s => s.Status == TopologyObjectStatus.Unknown))
					{
						unknownStatusCount++;
					}
				});
			// A non-null but empty node list matches the zero critical count, so it comes out
			// Critical. Both non-passing outcomes set IsExpanded, and nothing here resets it to
			// false.
			if (nodes.Count == criticalStatusCount)
			{
				serviceType.Status = TopologyObjectStatus.Critical;
				serviceType.IsExpanded = true;
			}
			else if (criticalStatusCount > 0 || unknownStatusCount > 0)
			{
				serviceType.Status = TopologyObjectStatus.Warning;				
				serviceType.IsExpanded = true;
			}
		}

		/// <summary>
		/// The argument may be a separate object, such as a DependsOn entry, so the matching type
		/// in the group tree is found by Id and selected there.
		/// </summary>
		public RelayCommand<TopologyServiceType> NavigationCommand =>
			_navigationCommand ?? (_navigationCommand = new RelayCommand<TopologyServiceType>(dataObject => 
			{
				if (dataObject == null) return;
				var serviceType = this.ServiceGroups?.SelectMany(g => g.Children).FirstOrDefault(s => s.Id == dataObject.Id);
				if(serviceType != null)
					serviceType.IsSelected = true;
			}, serviceType => serviceType != null));
	}
}
