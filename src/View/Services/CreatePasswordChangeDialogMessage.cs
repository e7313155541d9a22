/*
 * Message for a password change dialog; Execute wraps the new password in an argument array for
 * the base class, matching the Action<string> callback.
 */
using System;

namespace Workstation.View.Services
{
    public class CreatePasswordChangeDialogMessage : WindowMessageCallBackBase
    {
        public CreatePasswordChangeDialogMessage(string parentWindowId, Action<string> callback) : base(callback)
        {
            ParentWindowId = parentWindowId;
        }

        public string ParentWindowId { get; set; }

        public void Execute(string newPassword)
        {
            Execute(new object[] { newPassword });
        }
    }
}
