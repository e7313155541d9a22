/*
 * Defines the message objects that view models pass to each other. They carry the online state
 * derived from the connected environments, a work-mode change with its selected server object, and
 * a browsing selection held both as one object and as a list. They also carry a main view model
 * status change with its old and new values. The classes only hold data and keep a few derived
 * values in step.
 */
using System.Collections.Generic;
using System.Linq;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel.Services.Messages
{
    /// <summary>
    /// Send this message when the environment is connected/disconnect, window deactivated/activated.
    /// </summary>
    public class OnlineStatusChangeMsg
    {
        public OnlineStatusChangeMsg(IEnumerable<IWorkstationEnvironment> connectedEnvironments)
        {
            ConnectedEnvironments = connectedEnvironments;
        }

        /// <summary>
        /// Derived on every read from the count, so it reflects the sequence as it is at that
        /// moment rather than when the message was built.
        /// </summary>
        public bool IsOnline => ConnectedEnvironmentsCount > 0;
        /// <summary>
        /// A null sequence counts as zero, so IsOnline is false. Count() enumerates the sequence on
        /// each read, so a deferred LINQ query runs again every time.
        /// </summary>
        public int ConnectedEnvironmentsCount => ConnectedEnvironments?.Count() ?? 0;
        public IEnumerable<IWorkstationEnvironment> ConnectedEnvironments { get; private set; }
    }

    /// <summary>
    /// Use this message to notify the change of work mode status.
    /// </summary>
    public class WorkModeStatusChangedMsg
    {
        private RestObject _selectedObject;

        public WorkModeStatusChangedMsg(RestObject obj, WorkModeStatus workModeStatus)
        {
            SelectedObject = obj;
            WorkModeStatus = workModeStatus;
        }

        public WorkModeStatus WorkModeStatus { get; set; }

        public RestObject SelectedObject
        {
            get { return _selectedObject; }
            set { _selectedObject = value; }
        }
    }

    public class BrowsingSelectionChangedMsg
    {
        /// <summary>
        /// These two fields are kept roughly in step: a single selection is mirrored as a one-item
        /// list, and a one-item list is mirrored as the single selection.
        /// </summary>
        private IWorkstationObject _selectedObject;
        private List<IWorkstationObject> _selectedObjects;

        public BrowsingSelectionChangedMsg(IWorkstationObject obj)
        {
            SelectedObject = obj;
        }

        public BrowsingSelectionChangedMsg() { }
        public IWorkstationObject SelectedObject
        {
            get { return _selectedObject; }
            set
            {
                _selectedObject = value;
                // The list is created only when none exists yet. Setting SelectedObject after
                // SelectedObjects therefore leaves the list alone: with a list of two items,
                // setting x gives SelectedObject x while the list still holds the two items.
                if (_selectedObject != null && _selectedObjects == null)
                {
                    _selectedObjects = new List<IWorkstationObject>();
                    _selectedObjects.Add(_selectedObject);
                }
            }
        }

        //
        // 摘要:
        //     Gets or sets the selected objects.
        //
        // 值:
        //     The selected objects.
        public List<IWorkstationObject> SelectedObjects
        {
            get { return _selectedObjects; }
            set
            {
                _selectedObjects = value;
                // Exactly one item becomes the single selection. Zero items, or two or more, set
                // it to null. The field is written directly, so the SelectedObject setter logic
                // does not run here.
                if (_selectedObjects.Count == 1)
                    _selectedObject = _selectedObjects[0];
                else
                    _selectedObject = null;
            }

        }
    }

    public class MainViewModelStatusChangedMsg
    {
        public AdditionalParameters Parameters { get; set; } = new AdditionalParameters();

        public MainViewModelStatusChangedMsg()
        {
            // Reserved marks a message that carries no change, which is what the Empty property
            // reports.
            ChangedUIElement = ChangedStatusElement.Reserved;
            IsTransient = false;
        }

        public MainViewModelStatusChangedMsg(ChangedStatusElement changedUIElement, object oldValue, object newValue)
        {
            // Only the element and the two values are set here; Sender and Parameters keep their
            // defaults.
            setMsg(changedUIElement, oldValue, newValue);
            IsTransient = false;
        }

        public ChangedStatusElement ChangedUIElement { get; set; }

        public object OldValue { get; set; }

        public object NewValue { get; set; }

        public object Sender { get; set; }

        public bool IsTransient { get; set; }

        /// <summary>
        /// True only for Reserved, whatever OldValue and NewValue hold.
        /// </summary>
        public bool Empty
        {
            get
            {
                if (ChangedUIElement == ChangedStatusElement.Reserved)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Public, so an existing message instance can be refilled with a new element and new
        /// values after construction.
        /// </summary>
        public void setMsg(ChangedStatusElement changedUIElement, object oldValue, object newValue)
        {
            this.ChangedUIElement = changedUIElement;
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

    }
}
