/*
 * Plain message holding an email address and the parent window id for a forgot-password dialog;
 * the constructor stores both without checking them.
 */
#region using

#endregion using

namespace Workstation.View.Services
{
    public class CreateForgotPasswordDialogMessage : WindowMessageBase
    {
        public CreateForgotPasswordDialogMessage(string email, string parentWindowId)
        {
            Email = email;
            ParentWindowId = parentWindowId;
        }

        public string Email { get; set; }

        public string ParentWindowId { get; set; }
    }
}
