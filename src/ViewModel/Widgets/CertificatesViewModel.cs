/*
 * Shows a list of service certificates for one selected REST environment and lets the user sort
 * and preview them. Picking an environment in the embedded selector, or a refresh message while
 * the Certificates folder stays open, starts an async load. The load fetches service-type metadata
 * once per environment, then the certificate services, and maps each service into a topology
 * service whose children become the rows of a sortable collection view. Sort changes arrive as
 * window-scoped messenger messages or from a column command that also broadcasts the new order. A
 * load counter lets only the newest load write results or errors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Configuration;
using Workstation.Model.Domain.Consul;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Consul;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Model.Services;
using Workstation.Utils;
using Workstation.Utils.Extensions;
using Workstation.View;
using Workstation.View.Services;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Messages;
using Workstation.ViewModel.Utils;

namespace Workstation.ViewModel.Widgets
{
    public class CertificatesViewModel : WorkstationViewModelBase
    {
        readonly IConsulActionsService _consulActionsService;
        readonly IAPIDataServiceLookups _apiDataServiceLookups;
        readonly ILocalizedConstantsService _localizedConstantsService;

        IComparersService _comparerService;
        ListCollectionView _topologyCertificates;
        List<ConsulTopologyService> _topologyServices;
        WidgetCollectionDataItem<ConsulTopologyCertificate> _selectedItem;

        //Define the sorting variable here
        SortByOrder _sortValue = new SortByOrder(SortBy.ByExpirationDate, isAscending: true);
        /// <summary>
        /// Service-type metadata keyed by type id, cached per environment and cleared whenever the
        /// selected environment changes.
        /// </summary>
        Dictionary<int, ServiceTypeDto> _metadataDictionary;
        bool _isLoading;
        /// <summary>
        /// Incremented by each load; an async step whose captured value no longer matches was
        /// superseded and drops its results.
        /// </summary>
        int _loadVersion;
        /// <summary>
        /// Per-instance key passed to ShowBusy along with the callback that drives IsLoading.
        /// </summary>
        readonly string _uniqueId = Guid.NewGuid().ToString();
        private string _lastError = string.Empty;

        public CertificatesViewModel(IMessenger messenger, IAPIDataServiceLookups apiDataServiceLookups, ILocalizedConstantsService localizedService, IComparersService comparerService, IConsulActionsService consulActionsService)
        {
            MessengerInstance = messenger;
            _apiDataServiceLookups = apiDataServiceLookups;
            EnvironmentSelectorVM = new EnvironmentSelectorViewModel<RestEnvironment>(MessengerInstance);
            // The weak event manager listens only for SelectedItem changes on the selector and
            // does not keep this view model alive through the subscription.
            System.ComponentModel.PropertyChangedEventManager.AddHandler(EnvironmentSelectorVM, HandleSelectedEnvironmentChanged, nameof(EnvironmentSelectorVM.SelectedItem));
            // Only connected environments are listed; whether a listed one can be picked is
            // decided later by IsEnvironmentSelectable.
            EnvironmentSelectorVM.IsDisplayedPredicate = e => e.Status == ConnectionStatus.Connected;
            _localizedConstantsService = localizedService;
            _comparerService = comparerService;
            _consulActionsService = consulActionsService;
        }

        /// <summary>
        /// Must run after WindowId is set, because the registration uses WindowId as the messenger
        /// token. The predicate and postfix delegates are assigned before the selector receives the
        /// environment list.
        /// </summary>
        public void Initialize(IReadOnlyList<IWorkstationEnvironment> availableEnvironments)
        {
            MessengerInstance.Register<MainViewModelStatusChangedMsg>(this, WindowId, (msg) => HandleUIChanged(msg));

            EnvironmentSelectorVM.IsSelectablePredicate = IsEnvironmentSelectable;
            EnvironmentSelectorVM.NamePostfixDelegate = GetEnvironmentNamePostfix;
            EnvironmentSelectorVM.Initialize(availableEnvironments);
        }

        /// <summary>
        /// Passes the window id on so the selector uses the same messenger token as this view
        /// model.
        /// </summary>
        protected override void OnWindowIdSet()
        {
            base.OnWindowIdSet();
            EnvironmentSelectorVM.WindowId = WindowId;
        }

        #region Handle environment and UI changes

        /// <summary>
        /// Runs on every SelectedItem change, including a change to no selection, which only drops
        /// the cached metadata.
        /// </summary>
        void HandleSelectedEnvironmentChanged(object sender, PropertyChangedEventArgs e)
        {
            _metadataDictionary = null;
            var selectedEnvironment = EnvironmentSelectorVM?.SelectedItem?.DataItem;
            if (selectedEnvironment != null)
            {
                selectedEnvironment.EnvironmentDTO.EnsureObjectNotNull(nameof(selectedEnvironment.EnvironmentDTO));
                GetCertificates(selectedEnvironment).RunAsyncNoAwait();
            }
        }

         void HandleUIChanged(MainViewModelStatusChangedMsg msg)
        {
            // Messages this instance sent itself are skipped, because ExecuteSortByPropertyName
            // already applies the new sort locally.
            if (msg == null || msg.Sender == this || !IsActive(msg))
            {
                return;
            }
            try
            {
                switch (msg.ChangedUIElement)
                {
                    case ChangedStatusElement.SmartFolder:
                        var smartFolder = (SmartFolder)msg.NewValue;
                        EnvironmentSelectorVM.IsActive = smartFolder == SmartFolder.Certificates;
                        break;
                    case ChangedStatusElement.Refresh:
                        var oldSelection = (SmartFolder)msg.OldValue;
                        var newSelection = (SmartFolder)msg.NewValue;
                        // Reloads only when Certificates was already the open folder and still is,
                        // so a refresh sent while switching folders does not trigger a load here.
                        if (newSelection == SmartFolder.Certificates && oldSelection == newSelection)
                        {
                            GetCertificates(EnvironmentSelectorVM?.SelectedItem?.DataItem).RunAsyncNoAwait();
                        }
                        break;
                    case ChangedStatusElement.SortBy:
                        SortValue = (SortByOrder)msg.NewValue;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors in this handler include failed casts of the message values. They are
                // logged and shown in a popup, and the message is not rethrown.
                _logger.Error($"Error while updating the interface:{msg.ChangedUIElement} to :{msg.NewValue} from: {msg.OldValue}\n", ex);
                MessageBoxHelpers.PopupErrorMessage(ex.Message, WindowId, MessengerInstance, localizedConstantsService: _localizedConstantsService);
            }
        }

        /// <summary>
        /// Filters out sort messages while the selector is inactive, meaning the Certificates
        /// folder is not shown; every other message type passes.
        /// </summary>
        private bool IsActive(MainViewModelStatusChangedMsg msg)
        {
            return !(msg.ChangedUIElement == ChangedStatusElement.SortBy && !EnvironmentSelectorVM.IsActive);
        }

        public EnvironmentSelectorViewModel<RestEnvironment> EnvironmentSelectorVM
        {
            get;
            private set;
        }

        public ListCollectionView TopologyCertificates
        {
            get => _topologyCertificates;
            set
            {
                // Reference check. Re-sorting returns the same view instance and so raises no
                // notification here; the view refreshes itself.
                if (_topologyCertificates == value)
                    return;
                _topologyCertificates = value;
                RaisePropertyChanged(nameof(TopologyCertificates));
            }
        }

        public List<ConsulTopologyService> TopologyServices
        {
            get => _topologyServices;
            set
            {                
                _topologyServices = value;
                RaisePropertyChanged(nameof(TopologyServices));
            }
        }

        public WidgetCollectionDataItem<ConsulTopologyCertificate> SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
            }
        }

        /// <summary>
        /// An environment can be chosen only when it is connected, its server version is high
        /// enough and its project grants the MonitorEnvironment action.
        /// </summary>
        private bool IsEnvironmentSelectable(RestEnvironment env)
        {            
            if (env == null)
                return false;

            return env.Status == ConnectionStatus.Connected && IsVersionSupported(env) && IsCertificateAccessible(env);
        }

        /// <summary>
        /// Explains why a connected environment cannot be picked. The version check comes first, so
        /// an old server that also lacks permission shows NotAvailableText. Disconnected or
        /// selectable environments get null.
        /// </summary>
        private string GetEnvironmentNamePostfix(RestEnvironment env)
        {
            if (env?.Status == ConnectionStatus.Connected)
            {
                if (!IsVersionSupported(env))
                    return _localizedConstantsService.NotAvailableText;
                if (!IsCertificateAccessible(env))
                    return _localizedConstantsService.NoAccessText;

            }
            return null;
        }

        private bool IsVersionSupported(RestEnvironment env)
        {
            // A missing ApiStatus or ServerVersion makes the lifted comparison false, so such
            // environments count as unsupported.
            return env?.ApiStatus?.ServerVersion >= Constants.CERTIFICATES_MIN_SERVER_VERSION;
        }

        private bool IsCertificateAccessible(RestEnvironment env)
        {
            // Comparing with true turns a missing project into false.
            return env?.ConfigurationProject?.CanPerformAction(PermissibleActions.MonitorEnvironment) == true;
        }

        /// <summary>
        /// Setting an equal order does nothing. A new order re-sorts the current view at once.
        /// </summary>
        public SortByOrder SortValue
        {
            get { return _sortValue; }
            set
            {
                if (_sortValue == value)
                    return;

                _sortValue = value;

                SortObjects(SortValue);
            }
        }

        private void SortObjects(SortByOrder sortValue)
        {
            TopologyCertificates = SortObjects(sortValue, TopologyCertificates);
        }

        /// <summary>
        /// Replaces the view's comparer with one from the comparer service for the given order.
        /// Inside DeferRefresh the view re-sorts once, when the block is disposed. A null view is
        /// returned unchanged.
        /// </summary>
        ListCollectionView SortObjects(SortByOrder sortValue, ListCollectionView dataObjects)
        {
            if (dataObjects != null)
            {
                using (dataObjects.DeferRefresh())
                {
                    var isAscending = false;
                    dataObjects.CustomSort = _comparerService.GetBrowsingObjectsSortComparer<ConsulTopologyCertificate>(new KeyValuePair<SortByOrder, bool>(sortValue, isAscending));
                }
            }
            return dataObjects;
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                RaisePropertyChanged(nameof(IsLoading));
            }
        }
        public string LastError
        {
            get => _lastError;
            set
            {
                _lastError = value;
                RaisePropertyChanged(nameof(LastError));
            }
        }

        /// <summary>
        /// Both the selection handler and the refresh message start this without awaiting, so loads
        /// can overlap. The version check after the awaits keeps only the newest result.
        /// </summary>
        private async Task GetCertificates(RestEnvironment env)
        {
            // Example: load 1 takes version 1, the user switches environment and load 2 takes 2.
            // When load 1's request finishes, it sees 1 ≠ 2 and returns without touching the
            // lists.
            var loadVersion = ++_loadVersion;
            try
            {
                LastError = string.Empty;
                using (new ShowBusy(_uniqueId, show => { IsLoading = show; }))
                {
                    // Clears the previous environment's rows before any await so they do not stay
                    // visible while the new data loads.
                    TopologyCertificates = new ListCollectionView(new List<WidgetCollectionDataItem<ConsulTopologyCertificate>>());
                    TopologyServices = new List<ConsulTopologyService>();
                    // Metadata failures are caught inside LoadMetadata, so the certificate request
                    // still runs and unmatched types fall back to plain names.
                    await LoadMetadata(env);
                    List<CertificateServiceDTO> topologyDataDTO = await _apiDataServiceLookups.GetServiceCertificates(env.EnvironmentDTO);
                    if (loadVersion != _loadVersion)
                        return;
                    if (!topologyDataDTO.IsEmpty())
                    {
                        // Services whose discovery state is NotApplicable are left out before
                        // mapping.
                        TopologyServices = topologyDataDTO.Where(s => s.DiscoveryState != CertificateDiscoveryState.NotApplicable)
                                                      .Select(s => ParseDomainObjects(env.ConsulProject, s))
                                                      .ToList();

                        // One row per child. ParseDomainObjects gives a service with Secure,
                        // NonSecure or NotReachable state at least one child, while other states
                        // yield no rows.
                        var topologyCertificates = TopologyServices.SelectMany(s => s.Children).Select(c => new WidgetCollectionDataItem<ConsulTopologyCertificate>(c as ConsulTopologyCertificate)).ToList();

                        TopologyCertificates = new ListCollectionView(topologyCertificates);
                        // A new view has no comparer yet, so the current sort order is applied to
                        // it here.
                        SortObjects(SortValue);
                    }
                }
            }
            catch (Exception ex)
            {
                // An error from a superseded load is dropped so it cannot overwrite the state of
                // the newer load.
                if (loadVersion == _loadVersion)
                    LastError = ex.GenerateErrorString(_localizedConstantsService.InnerExceptionInfo);
            }
        }

        /// <summary>
        /// Fetches metadata only when none is cached. It reads the current version without
        /// incrementing it, so it belongs to the load that called it.
        /// </summary>
        private async Task LoadMetadata(RestEnvironment env)
        {
            try
            {
                if (_metadataDictionary == null)
                {
                    var loadVersion = _loadVersion;
                    var metadata = await _consulActionsService.GetTopologyServicesMetadata(env.ConsulProject.EnvironmentDTO, env.ConsulProject.ProjectDTO);
                    if (loadVersion != _loadVersion)
                        return;
                    // Missing metadata or service types leave the dictionary null, and the next
                    // load asks again. Duplicate type ids would make ToDictionary throw, which the
                    // catch turns into a null cache.
                    _metadataDictionary = metadata?.ServiceTypes?.ToDictionary(type => type.Id);
                }
            }
            catch (Exception ex)
            {
                // Logged only. The load continues without metadata.
                _metadataDictionary = null;
                _logger.Error($"Failed to load services metadata for {env.Name}", ex);
            }
        }

        /// <summary>
        /// Builds a node from the certificate service's node name and IP, and a service from its
        /// name, ids, port, type id and discovery state.
        /// </summary>
        private ConsulTopologyService ParseDomainObjects(ConsulProject consulProject, CertificateServiceDTO certificateService)
        {
            ConsulTopologyNode node = new ConsulTopologyNode(consulProject, new TopologyNodeDTO()
            {
                Name = certificateService.NodeName,
                Address = certificateService.IpAddress
            });

            TopologyServiceDTO serviceDTO = new TopologyServiceDTO()
            {
                Name = certificateService.ServiceName,
                CertificateServiceDTOID = certificateService.Id,
                ServiceId = certificateService.ServiceID,
                Port = certificateService.IpPort,
                Tags = new TopologyTagsDTO()
                {                    
                    TypeId = certificateService.ServiceTypeId
                },
                DiscoveryState = certificateService.DiscoveryState
            };

            // Fallback type with id 0, named after the service, used when no metadata entry
            // matches ServiceTypeId.
            var serviceType = new ServiceTypeDto()
            {
                Id = 0,
                Name = certificateService.ServiceName,
                DisplayName = certificateService.ServiceName,
                ShortName = certificateService.ServiceName
            };

            if (_metadataDictionary != null && 
                _metadataDictionary.ContainsKey(certificateService.ServiceTypeId))
            {
                serviceType = _metadataDictionary[certificateService.ServiceTypeId];
                // Fills an empty display name on the cached metadata object itself, so later
                // services of that type see the filled name too.
                if (serviceType.DisplayName.IsEmpty())
                {
                    serviceType.DisplayName = certificateService.ServiceName;
                }
            }

            serviceDTO.UpdateServiceTypeInstance(serviceType);

            // Only Secure services are marked Passing; every other state gets Default.
            serviceDTO.Status = certificateService.DiscoveryState != CertificateDiscoveryState.Secure ? 
                                                                            TopologyObjectStatus.Default : 
                                                                            TopologyObjectStatus.Passing;

            ConsulTopologyService returnValue = new ConsulTopologyService(node, serviceDTO);

            // Secure services get one child per returned certificate, each pointing back to the
            // service.
            if (certificateService.DiscoveryState == CertificateDiscoveryState.Secure)
            {                
                returnValue.Children.AddRange(certificateService.Certificates.Select(c => new ConsulTopologyCertificate(returnValue, c)
                {
                    ParentDataObject = returnValue
                }));
            }
            else if (certificateService.DiscoveryState == CertificateDiscoveryState.NonSecure || certificateService.DiscoveryState == CertificateDiscoveryState.NotReachable)
            {
                // A placeholder with an empty certificate DTO, so non-secure or unreachable
                // services still appear as one row.
                returnValue.Children.Add(new ConsulTopologyCertificate(returnValue, new CertificateDTO())
                {
                    ParentDataObject = returnValue
                });
            }

            return returnValue;
        }

        private RelayCommand<WidgetCollectionDataItem<ConsulTopologyCertificate>> _openPreviewCertificateCommand;
        public RelayCommand<WidgetCollectionDataItem<ConsulTopologyCertificate>> OpenPreviewCertificateCommand
        {
            get
            {
                // Created once on first access. The can-execute check rejects null items, and
                // executing stores the item before opening the preview.
                return _openPreviewCertificateCommand ?? (_openPreviewCertificateCommand = new RelayCommand<WidgetCollectionDataItem<ConsulTopologyCertificate>>((WidgetCollectionDataItem<ConsulTopologyCertificate> item) =>
                {
                    SelectedItem = item;
                    PreviewCertificate();
                }, (WidgetCollectionDataItem<ConsulTopologyCertificate> item) => item != null));
            }
        }

        /// <summary>
        /// Sends the dialog request through the messenger without a window token. A selected row
        /// with no certificate is only logged.
        /// </summary>
        private void PreviewCertificate()
        {
            var certificate = SelectedItem.DataItem;
            if (certificate == null)
            {
                _logger.Error("The preview certificate operation is called by mistake. We should not enter here");
                return;
            }
            var structuredRenderDialogMessage = new CreatePreviewCertificateDialogMessage(certificate);
            MessengerInstance.Send(structuredRenderDialogMessage);
        }

        RelayCommand<string> _sortByPropertyNameCommand;

        public RelayCommand<string> SortByPropertyNameCommand =>
            _sortByPropertyNameCommand ?? (_sortByPropertyNameCommand =
            new RelayCommand<string>(ExecuteSortByPropertyName));

        /// <summary>
        /// Names that are not SortBy values are ignored.
        /// </summary>
        private void ExecuteSortByPropertyName(string propertyName)
        {
            if (Enum.TryParse(propertyName, out SortBy sortBy))
            {
                // Example: with ByExpirationDate ascending, choosing ByExpirationDate again flips
                // to descending. Choosing any other value keeps the current direction.
                var isAscending = (sortBy == SortValue.Sort) ? !SortValue.IsAscending : SortValue.IsAscending;
                var newSortValue = new SortByOrder(sortBy, isAscending);

                // Carries the old and new order and marks this instance as sender, so other
                // listeners on the same window token can follow the change while HandleUIChanged
                // here ignores it.
                var msg = new MainViewModelStatusChangedMsg(ChangedStatusElement.SortBy, SortValue, newSortValue)
                {
                    Sender = this
                };
                MessengerInstance.Send(msg, WindowId);

                // Applied locally after the broadcast. The equality check in the setter skips
                // re-sorting if nothing changed.
                SortValue = newSortValue;
            }
        }
        #endregion
    }
}
