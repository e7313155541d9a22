using System.Collections.Generic;

namespace Workstation.Model.Domain.Cloud
{
    public class CloudEnvironmentComparer : IEqualityComparer<CloudEnvironment>
    {
        // The only way to differentiate 2 CloudEnvironment instances is to use CloudEnvironmentDTO field
        public bool Equals(CloudEnvironment x, CloudEnvironment y)
        {
            return object.Equals(x?.CloudEnvironmentDTO, y?.CloudEnvironmentDTO);
        }

        public int GetHashCode(CloudEnvironment obj)
        {
            // A null environment hashes to 1. A non-null environment with a null DTO throws.
            return obj?.CloudEnvironmentDTO.GetHashCode() ?? 1;
        }
    }
}
