/*
 * Delivery mode of an address; EMAIL (0) is the only member and also the default.
 */
namespace Workstation.Model.Enums
{
    public enum AddressDeliveryMode
    {
        EMAIL = 0,
    }
}
