using Workstation.Model.Enums;

namespace Workstation.Model.DTO.Plugin.Serialization
{
    /// <summary>
    /// Represents the information about one project / application,
    /// sent along with the Javascript function
    /// </summary>
    public class EnvironmentInfoDTO
    {
        /// <summary>
        /// The environment's ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The environment's name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The base server url
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Library Web Server API level
        /// </summary>
        public string LibraryVersion { get; set; }

        /// <summary>
        /// An indication of how whether we are connected to the environment
        /// </summary>
        public ConnectionStatus Status { get; set; }

        /// <summary>
        /// Class Constructor
        /// </summary>
        public EnvironmentInfoDTO() { }
    }
}
