/*
 * Message for a cover-page editor window that holds the selected preview object and a fixed
 * embedded page address, and returns the object through Execute to the callback.
 */
using System;
using Workstation.Model.Domain;

namespace Workstation.View.Services
{
    public class CreateCoverPageWindowMessage : WindowMessageCallBackBase
    {
        public string ParentWindowId { get; set; }
        
        public IPreviewObject SelectedObject { get; set; }

        public Uri AddressToOpen { get; } = new Uri("embedded://Assets/Embedded/CoverPageEditor.html");

        public CreateCoverPageWindowMessage(IPreviewObject selectedObject,Action<IPreviewObject> callback):base(callback)
        {
            SelectedObject = selectedObject;
        }

        public void Execute(IPreviewObject selectedObject)
        {
            // Passes the object straight to the base Execute instead of wrapping it in an array,
            // as most sibling messages do.
            base.Execute(selectedObject);
        }
    }
}
