using Newtonsoft.Json;
using Workstation.Model.Enums;

namespace Workstation.Model.DTO.UserManagement
{
    /// <summary>
    /// Represents a delivery address which can be defined for users of the EVRELOR2Evrelor type.
    /// </summary>
    public class DeliveryAddressDTO
    {
        #region [General properties]

        /// <summary>
        /// Unique identifier of the records.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Name/short user generated tag of the delivery address.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The delivery mode which defines where/to whom the message is delivered.
        /// </summary>
        public AddressDeliveryMode DeliveryMode { get; set; }

        /// <summary>
        /// If the delivery address depends on a specific device's DeviceId.
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// Actual delivery address determined by the address DeliveryMode.
        /// Often this is machine readable due to the automated process involved when receiving and processing the attachment.
        /// </summary>
        [JsonProperty("value")]
        public string Address { get; set; }

        /// <summary>
        /// Whether this delivery address is default for exporting Job Handoffs.
        /// </summary>
        public bool IsDefault { get; set; }

        #endregion
    }
}
