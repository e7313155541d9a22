/*
 * Message object holding the user to administer and the REST environment; a parameterless call
 * leaves both null, and ParentWindowId is not set by the constructor, so it must be assigned
 * separately.
 */
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Domain.RestServer;

namespace Workstation.View.Services
{
   public class CreateAdministerUserDialogMessage : WindowMessageBase
    {
        public string ParentWindowId { get; set; }

        public UserDTO UserDto { get; set; }

        public RestEnvironment SelectedEnvironment { get; set; }

        public CreateAdministerUserDialogMessage(UserDTO userDto= null, RestEnvironment selectedEnvrionment=null)
        {
            UserDto = userDto;
            SelectedEnvironment = selectedEnvrionment;
        }
    }
}
