/*
 * Message for a cloud sign-in dialog with the owner window id and an optional previous user name;
 * Execute passes no arguments, which matches the parameterless callback.
 */
using System;

namespace Workstation.View.Services
{
    public class CreateSignInCloudDialogMessage : WindowMessageCallBackBase
    {
        public CreateSignInCloudDialogMessage(string ownerWindowId, Action callback, string previousUser=null):base(callback)
        {
            ParentWindowId = ownerWindowId;
            PreviousUser = previousUser;
        }

        public string ParentWindowId { get; set; }
        public string PreviousUser { get; set; }

        public void Execute()
        {
            Execute(new object[] { });
        }
    }
}
