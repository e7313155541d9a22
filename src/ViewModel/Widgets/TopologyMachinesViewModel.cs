/*
 * Loads the topology nodes of the chosen environment's Consul project, matches their services to
 * service-type metadata, and exposes them as an observable tree of expandable nodes with
 * selectable service children. Each reload awaits the node fetch and the optional metadata task
 * together. It then wraps each node and child in a hierarchy item and subscribes weakly to that
 * item's IsExpanded or IsSelected changes. Expanded node ids are kept across reloads of the same
 * project, so open nodes stay open. CanCollapseAll drives expand-all and collapse-all, while
 * single toggles only update the flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Consul;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO.Consul;
using Workstation.Model.Extensions;
using Workstation.Model.Services;
using Workstation.Utils;
using Workstation.ViewModel.Classes;

namespace Workstation.ViewModel.Widgets
{
	public class TopologyMachinesViewModel : WorkstationViewModelBase
	{
		private readonly IConsulActionsService _consulActionsService;
		private ConsulProject _consulProject;
		/// <summary>
		/// The single service child currently selected; selecting another child deselects this one.
		/// </summary>
		private WidgetCollectionDataItem<ITopologyObject> _selectedServiceItem;
		private bool _canCollapseAll;
		/// <summary>
		/// Unique ids of expanded root nodes; individual toggles edit this list, while expand-all
		/// or collapse-all replaces it.
		/// </summary>
		private List<string> _expandedNodeIdList = new List<string>();
		private ObservableCollection<HierarchyWidgetCollectionDataItem<ITopologyObject>> _registeredNodes;

		public TopologyMachinesViewModel(IConsulActionsService consulActionsService, IMessenger messenger)
		{
			_consulActionsService = consulActionsService;
			MessengerInstance = messenger;
		}


		/// <summary>
		/// Initiates the view model with a rest env
		/// </summary>
		public async Task Initiate(RestEnvironment restEnvironment, Task<ServicesMetadataDTO> getMetadataTask = null)
		{
			await ReloadData(restEnvironment?.ConsulProject, getMetadataTask);
		}

		public async Task UpdateSelectedEnvironment(RestEnvironment restEnvironment, Task<ServicesMetadataDTO> getMetadataTask = null)
		{
			await ReloadData(restEnvironment?.ConsulProject, getMetadataTask);
		}
		private async Task ReloadData(ConsulProject consulProject, Task<ServicesMetadataDTO> getMetadataTask)
		{
			// Expanded ids belong to one project, so they are dropped when the UniqueId changes or
			// a project is set or removed; reloading the same project keeps them.
			if (_consulProject?.UniqueId != consulProject?.UniqueId)
			{
				_expandedNodeIdList.Clear();
			}

			_consulProject = consulProject;

			//need to clear the registered nodes
			RegisteredNodes = null;

			if (_consulProject != null)
			{
				//incase getmetadata task is null, then we'll just default to old behavoir
				if (getMetadataTask == null)
					getMetadataTask = Task.FromResult(new ServicesMetadataDTO());

				// The node fetch and the metadata task run concurrently, and their results are
				// read only after WhenAll has waited for both.
				var nodes = _consulActionsService.GetTopologyNodes
					(_consulProject.EnvironmentDTO, _consulProject.ProjectDTO);

				await Task.WhenAll(nodes, getMetadataTask);
				// Another environment was chosen while this one loaded; its own reload fills the view.
				if (_consulProject != consulProject)
					return;

				// Service types are indexed by Id, and duplicate Ids would make ToDictionary
				// throw. A default DTO with no ServiceTypes falls back to an empty dictionary.
				var metadataDictionary = getMetadataTask?.Result?.ServiceTypes?.ToDictionary(type => type.Id)
				                         ?? new Dictionary<int, ServiceTypeDto>();

				if (nodes.Result != null)
				{
					//convert our dto nodes to our actual domain nodes for our widget
					IEnumerable<HierarchyWidgetCollectionDataItem<ITopologyObject>> convertedNodes =
						nodes.Result.Select(n =>
						{
							// Select is deferred, so this lambda runs once per node only when the
							// ObservableCollection below enumerates it.
							var node = new ConsulTopologyNode(consulProject, n);

							var model = new HierarchyWidgetCollectionDataItem<ITopologyObject>(node)
							{
								IsExpanded = ShouldBeExpanded(node)
							};

							var children = node.Children.Select(s =>
							{
								// Update ServiceType on services
								var service = s as ConsulTopologyService;
								if (service != null)
								{
									service.ServiceType.UpdateServiceType(metadataDictionary);
								}

								var child =  new HierarchyWidgetCollectionDataItem<ITopologyObject>(s);

								// The weak subscription is filtered to IsSelected, so the handler
								// does not keep child items alive.
								PropertyChangedEventManager.AddHandler(child, HandleServiceSelectionChanged,
									"IsSelected");

								return child;
							});

							model.Children = new ObservableCollection<HierarchyWidgetCollectionDataItem<ITopologyObject>>(children);

							PropertyChangedEventManager.AddHandler(model, HandleIsExpandedChanged, "IsExpanded");

							return model;
						});

					//set the nodes again
					RegisteredNodes = new ObservableCollection<HierarchyWidgetCollectionDataItem<ITopologyObject>>
						(convertedNodes);
				}
			}
		}

		private bool ShouldBeExpanded(ConsulTopologyNode consulNode)
		{
			var uniqueId = consulNode.UniqueId;
			// Example: with CanCollapseAll false and the id list [A], node A opens expanded and
			// node B closed; with CanCollapseAll true, every node opens expanded.
			return CanCollapseAll || _expandedNodeIdList != null && _expandedNodeIdList.Contains(uniqueId);
		}

		private void HandleServiceSelectionChanged(object sender, PropertyChangedEventArgs e)
		{
			var serviceItem = sender as WidgetCollectionDataItem<ITopologyObject>;
			if (serviceItem.IsSelected)
			{
				//make sure we clear the last selected node
				if (_selectedServiceItem != null)
				{
					// Clearing the old item raises IsSelected again, but that call sees false and
					// leaves the new selection alone.
					_selectedServiceItem.IsSelected = false;
				}

				_selectedServiceItem = serviceItem;
			}
		}

		private void HandleIsExpandedChanged(object sender, PropertyChangedEventArgs e)
		{
			var serverItem = sender as WidgetCollectionDataItem<ITopologyObject>;

			var uniqueId = serverItem.DataItem.UniqueId;

			//add it to our expanded list
			if (serverItem.IsExpanded)
			{
				// This node is already expanded here, so it counts itself. Example: A and B are
				// expanded and C is expanded now, so all three are true and the flag turns on
				// without re-expanding anything.
				if (RegisteredNodes.All(item => item.IsExpanded))
				{
					//if everything is expanded set can expand all back true
					SetCanCollapseAll(true);
				}

				_expandedNodeIdList.Add(uniqueId);
			}
			else
			{
				//flag that we can no longer expand everything
				if (CanCollapseAll)
				{
					// SetCanCollapseAll changes only the flag; setting the property would collapse
					// every node.
					SetCanCollapseAll(false);
				}

				//remove it from our expanded items
				_expandedNodeIdList.Remove(uniqueId);
			}
		}

		public bool CanCollapseAll
		{
			get => _canCollapseAll;
			set
			{
				//set our expanded value on the view model
				_canCollapseAll = value;
				// The field is set first so that the per-node IsExpanded handlers fired by this
				// call see the new flag.
				CollaspeAllNodes(value);
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Each IsExpanded change fires HandleIsExpandedChanged, which edits the id list. Replacing
		/// the list after the loop discards those edits and keeps only the final state.
		/// </summary>
		private void CollaspeAllNodes(bool isExpanded)
		{
			RegisteredNodes.ForEach(item => item.IsExpanded = isExpanded);
			//now update our expanded list
			if (isExpanded)
				_expandedNodeIdList = RegisteredNodes.Select(item => item.DataItem.UniqueId).ToList();
			else
				_expandedNodeIdList = new List<string>();
		}

		private void SetCanCollapseAll(bool canExpandAll)
		{
			// Updates the flag and notifies bindings without touching any node, because the user's
			// own toggles already produced that state.
			_canCollapseAll = canExpandAll;
			RaisePropertyChanged(nameof(CanCollapseAll));
		}

		public int RegisteredNodeCount => RegisteredNodes.Count;

		public ObservableCollection<HierarchyWidgetCollectionDataItem<ITopologyObject>> RegisteredNodes
		{
			// Never returns null: after ReloadData sets null, the next read creates an empty
			// collection.
			get => _registeredNodes ?? (_registeredNodes = new ObservableCollection<HierarchyWidgetCollectionDataItem<ITopologyObject>>());
			private set
			{
				_registeredNodes = value;
				RaisePropertyChanged();
				// RegisteredNodeCount has no notification of its own, so it is refreshed here.
				RaisePropertyChanged(nameof(RegisteredNodeCount));
			}
		}

		public Menus.IWorkstationMenuItemViewModel ContextMenuViewModel { get; set; }
	}

}
