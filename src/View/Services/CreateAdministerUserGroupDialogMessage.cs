using System;
using Workstation;
using Workstation.Model.Domain;
using Workstation.Model.Infrastructures;
using Workstation.Utils.Extensions;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO.UserManagement;

namespace Workstation.View.Services
{       
    /// <summary>
    /// The message to create administrator dialog in the owner window
    /// </summary>
    public class CreateAdministerUserGroupDialogMessage : WindowMessageCallBackBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CreateAdministerUserGroupDialogMessage(UserGroupDTO userGroupDto = null, RestEnvironment selectedEnvrionment = null)
        {
            // Both arguments are optional, so either property may be null; no callback is passed
            // to the base here, unlike the other window messages that take one.
            UserGroupDto = userGroupDto;
            SelectedEnvironment = selectedEnvrionment;
        }

        /// <summary>
        /// Id of hte owner window
        /// </summary>
        public String ParentWindowId { get; set; }

        /// <summary>
        /// UserGroupDTO
        /// </summary>
        public UserGroupDTO UserGroupDto { get; set; }

        /// <summary>
        /// SelectedEnvironment
        /// </summary>
        public RestEnvironment SelectedEnvironment { get; set; }

    }
}
