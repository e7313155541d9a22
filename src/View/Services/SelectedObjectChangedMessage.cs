/*
 * Message carrying the newly selected workstation object; the property is publicly settable, so
 * the object can be replaced after construction.
 */
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Domain;

namespace Workstation.View.Services
{
    public class SelectedObjectChangedMessage : WindowMessageBase
    {
        public SelectedObjectChangedMessage(IWorkstationObject selectedObject)
        {
            SelectedObject = selectedObject;
        }

        public IWorkstationObject SelectedObject { get; set; }
    }
}
