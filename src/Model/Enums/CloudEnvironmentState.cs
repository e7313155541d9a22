using System.ComponentModel;
using System.Runtime.Serialization;
namespace Workstation.Model.Enums
{
    /// <summary>
    /// Represents an enumerable series of Cloud Environment VM Server States as defined by the Libcloud backend
    /// 
    /// Values 0-4 are simple states. 5-9 are transient (and therefore special support is often required).
    /// Please contact a CallaVia Representative for an official guide on managing Cloud Environment States
    /// </summary>
    public enum CloudEnvironmentState
    {
        Unknown = 0,
        Stopped = 1,
        Running = 2,
        /// <summary>
        /// EnumMember sets the serialized text to "Partial Running", with a space, and Description
        /// shows the same text.
        /// </summary>
        [EnumMember(Value = "Partial Running")]
        [Description("Partial Running")]
        PartialRunning = 3,
        Terminated = 4,
        Provisioning = 5,
        Starting = 6,
        Stopping = 7,
        Rebooting = 8,
        Pending = 9,
        Terminating = 10,
        Expired = 11
    }
}
