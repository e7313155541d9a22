/*
 * Serializes one delivery address into a JSON object with Name, DeliveryMode, ProviderType (taken
 * from the device argument), IsDefault and Address.
 */
using Newtonsoft.Json;
using Workstation.Model.Enums;

namespace Workstation.Model.Utils
{
    public static class DeliveryAddressHelper
    {
        #region Methods

        public static string GenerateAddressJson(string name, EmailDeviceType device, string address, bool isDefault, AddressDeliveryMode deliveryMode)
        {
            return JsonConvert.SerializeObject(new
            {
                Name = name,
                DeliveryMode = deliveryMode,
                ProviderType = device,
                IsDefault = isDefault,
                Address = address
            });
        }

        #endregion
    }
}
