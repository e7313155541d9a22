/*
 * Holds an SSH login name with its password kept as a SecureString.
 */
using System.Security;

namespace Workstation.Model.DTO.Consul
{
    public class ConsulSSHDTO
    {
        public string LoginName { get; set; }

        public SecureString Password { get; set; }
    }
}
