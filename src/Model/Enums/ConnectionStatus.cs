/*
 * Connection states; Description attributes give three members other text, so NotApplicable (0),
 * the value of an unset field, carries Unknown.
 */
using System.ComponentModel;
namespace Workstation.Model.Enums
{
    /// A collection of Connection Status
    public enum ConnectionStatus
    {
        [Description("Unknown")]
        NotApplicable = 0,
        Disconnected = 1,
        Connected = 2,
        [Description("Connecting...")]
        Connecting = 3,
        [Description("Maintenance Mode")]
        MaintenanceMode = 4
    }
}
