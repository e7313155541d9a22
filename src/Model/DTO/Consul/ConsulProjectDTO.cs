using Workstation.Utils;

namespace Workstation.Model.DTO.Consul
{
    /// <summary>
    /// Specifies a Consul project's details.
    /// </summary>
    public class ConsulProjectDTO : ProjectDTO
    {
        /// <summary>
        /// The DSN username.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Encrypted DSN password for the default user.
        /// </summary>
        public string EncryptedPassword { get; set; }
    }
}
