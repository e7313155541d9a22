namespace Workstation.View.Services
{
    /// <summary>
    /// Message to create Application dialog.
    /// </summary>
    public class CreateNewApplicationDialogMessage : WindowMessageBase
    {
        /// <summary>
        /// Carries no data; receiving the message alone opens the dialog.
        /// </summary>
        public CreateNewApplicationDialogMessage()
        {
        }
    }
}
