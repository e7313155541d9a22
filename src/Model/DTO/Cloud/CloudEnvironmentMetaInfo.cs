using System.Collections.Generic;

namespace Workstation.Model.DTO.Cloud
{
    /// <summary>
    /// Cloud connect(environments) meta-info class with cloud datasource
    /// </summary>
    public class CloudEnvironmentMetaInfo
    {
        /// <summary>
        /// Number of actual cloud environments
        /// </summary>
        public int EnvironmentListSize { get; set; }

         /// <summary>
        /// Number of environments in DB
        /// </summary>
        public int TotalEnvironmentsNumber { get; set; }
       
        /// <summary>
        /// Current list environment
        /// </summary>
        public List<CloudEnvironmentDTO> EnvironmentList { get; set; }
    }
}
