/*
 * Message for a login dialog that returns the environment through its callback. The two Execute
 * overloads pass either the environment or an empty argument array.
 */
#region using

using System;
using Workstation.Model.DTO;

#endregion using

namespace Workstation.View.Services
{
    public class CreateLoginAuthenticationDialogMessage : WindowMessageCallBackBase
    {
        /// <summary>
        /// Remember-me stays allowed unless the caller passes false.
        /// </summary>
        public CreateLoginAuthenticationDialogMessage(string parentWindowId, Action<EnvironmentDTO> callback, EnvironmentDTO environmentDto, bool isRememberMeAllowed=true)
            : base(callback)
        {
            ParentWindowId = parentWindowId;
            EnvironmentDto = environmentDto;
            IsRememberMeAllowed = isRememberMeAllowed;

        }

        public void Execute(EnvironmentDTO envDTO)
        {
            Execute(new object[] { envDTO } );
        }

        public void Execute()
        {
            Execute(new object[] {});
        }

        public EnvironmentDTO EnvironmentDto { get; set; }

        public string ParentWindowId { get; set; }

        public bool IsRememberMeAllowed { get; set; }
    }
}
