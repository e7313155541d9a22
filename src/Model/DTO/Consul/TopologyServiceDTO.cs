using Newtonsoft.Json;
using Workstation.Model.Enums;
using Workstation.Model.Services.Converters;
using Workstation.ViewModel.Enums;

namespace Workstation.Model.DTO.Consul
{
    /// <summary>
    /// Represents a service on a given node exposed in the Consul topology.
    /// </summary>
    public class TopologyServiceDTO
    {
        /// <summary>
        /// Never null on creation; the deserialized service name is written into this instance.
        /// </summary>
        private ServiceTypeDto _serviceType = new ServiceTypeDto();

        /// <summary>
        /// Gets the service type based on the id in Tags.
        /// </summary>
        public ServiceTypeDto ServiceType
        {
            get
            {
                // Keeps the type id in step with Tags; throws if Tags is null.
                if (Tags.TypeId != _serviceType.Id)
                {
                    _serviceType.Id = Tags.TypeId;
                }

                return _serviceType;
            }
        }

        /// <summary>
        /// Replaces the current ServiceTypeDTO instantiated through deserialisation
        /// with the value provided, if no id has been set yet or the provided
        /// instance has the same id. Otherwise the update is discarded.
        ///
        /// This way nodes from pre-fetched RegisteredServiceTypeDTOs share
        /// one service type instance.
        /// </summary>
        /// <param name="serviceType">New service type.</param>
        /// <returns>True if successfuly updated, False otherwise.</returns>
        public bool UpdateServiceTypeInstance(ServiceTypeDto serviceType)
        {
            // Matching ids let services of the same type share one instance, e.g. ids 5 and 5 are
            // shared, 5 and 7 are rejected.
            if (serviceType != null && (_serviceType.Id == 0 || serviceType.Id == _serviceType.Id)) {
                _serviceType = serviceType;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Names the service type from the "service" member.
        /// </summary>
        [JsonProperty("service")]
        private string TypeName { set => _serviceType.Name = value; }

        /// <summary>
        /// Example: TypeId 3 and Name "svc1" give "3/svc1"; a null Tags gives "/svc1".
        /// </summary>
        public string Id => $"{Tags?.TypeId}/{Name}";

        /// <summary>
        /// The service name.
        /// </summary>
        [JsonProperty("id")]
        public string Name { get; set; }

        public TopologyTagsDTO Tags { get; set; }

        public int Port { get; set; }

        /// <summary>
        /// Status is read through EnumSerializeConverter.
        /// </summary>
        [JsonConverter(typeof(EnumSerializeConverter), true)]
        public TopologyObjectStatus Status { get; set; }


        /// <summary>
        /// Mapped from "output"; the detail text that goes with Status.
        /// </summary>
        [JsonProperty("output")]
        public string StatusDetails { get; set; }

        public CertificateDiscoveryState DiscoveryState { get; set; }

        public string CertificateServiceDTOID { get; set; }

        public string ServiceId { get; set; }
    }
}
