/*
 * Plain message holding the selected Consul topology certificate for a preview dialog, plus a
 * parent window id that the constructor leaves unset.
 */
using Workstation.Model.Domain.Consul;
using Workstation.Model.Enums;

namespace Workstation.View.Services
{
    public class CreatePreviewCertificateDialogMessage : WindowMessageBase
    {
        public CreatePreviewCertificateDialogMessage(ConsulTopologyCertificate selectedObject)
        {
            SelectedObject = selectedObject;
        }

        public ConsulTopologyCertificate SelectedObject { get; set; }
        public string ParentWindowId { get; set; }
    }
}
