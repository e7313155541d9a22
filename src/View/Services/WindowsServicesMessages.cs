/*
 * Defines the messages that ask for a window or dialog: an action sheet, a share-link dialog, a
 * save-file prompt, a data object editor, a message box, a properties window and an about window.
 * Each message carries the data its window needs in settable properties. Those derived from
 * WindowMessageCallBackBase also carry a callback, and their typed Execute overloads pack the
 * window's results into an object array for the base Execute. Constructors fill defaults, such as
 * a caption when none is given or the Dossier object type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Common.Logging;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Utils;
using Workstation.View.Interfaces;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation_Integration;

namespace Workstation.View.Services
{
    /// <summary>
    /// Shows a message with labelled choices; in each pair the key is the label and the value is
    /// the action to run.
    /// </summary>
    public class CreateActionSheetMessage : WindowMessageBase
    {
        /// <summary>
        /// For synchronous actions, so OptionalAwaitableActions stays null. A null or empty caption
        /// becomes Constants.INFO_CAPTION.
        /// </summary>
        public CreateActionSheetMessage(string message, List<KeyValuePair<string, Func<bool>>> actions,
            string caption = null, string parentWindowId = null)
        {
            if (string.IsNullOrEmpty(caption))
                caption = Constants.INFO_CAPTION;

            ParentWindowId = parentWindowId;
            InteractiveMessage = message;
            Title = caption;
            OptionalActions = actions;
        }

        /// <summary>
        /// Same as the constructor above but for actions returning Task&lt;bool&gt;. Here
        /// OptionalActions stays null, so a receiver must check which of the two lists is set.
        /// </summary>
        public CreateActionSheetMessage(string message, List<KeyValuePair<string, Func<Task<bool>>>> actions,
            string caption = null, string parentWindowId = null)
        {
            if (string.IsNullOrEmpty(caption))
                caption = Constants.INFO_CAPTION;

            ParentWindowId = parentWindowId;
            InteractiveMessage = message;
            Title = caption;
            OptionalAwaitableActions = actions;
        }

        public string Title { get; set; }
        public string InteractiveMessage { get; set; }
        public string AdditionalInformation { get; set; }
        public string ParentWindowId { get; set; }

        public List<KeyValuePair<string, Func<bool>>> OptionalActions { get; set; }
        public List<KeyValuePair<string, Func<Task<bool>>>> OptionalAwaitableActions { get; set; }
    }

    /// <summary>
    /// Asks for a share link for PublishObject; Execute hands the link on as the single argument
    /// for the string callback.
    /// </summary>
    public class CreateGetShareLinkDialogMessage : WindowMessageCallBackBase
    {
        private bool _isUnpublish = false;

        public CreateGetShareLinkDialogMessage(string ownerWindowId, RestObject publishObject, Action<string> callback) : base(callback)
        {
            EditorWindowId = ownerWindowId;
            PublishObject = publishObject;
        }

        /// <summary>
        /// Supplies a no-op string callback in place of one from a caller.
        /// </summary>
        public CreateGetShareLinkDialogMessage() : base((Action<string>)(p => { return; }))
        {

        }

        public string EditorWindowId { get; set; }

        public RestObject PublishObject { get; set; }

        public void Execute(string shareLink)
        {
            Execute(new object[] { shareLink });
        }

        public bool IsUnpublish
        {
            get { return _isUnpublish; }
            set { _isUnpublish = value; }
        }
    }

    /// <summary>
    /// Asks for a target container and file name. Every constructor stores in _callback a wrapper
    /// with the same four parameters as Execute: container, name, certification flag and selected
    /// objects. Each wrapper forwards through DynamicInvoke only the parameters its caller's
    /// callback takes, and does nothing when that callback is null.
    /// </summary>
    public class CreateSaveFileDialogMessage : WindowMessageCallBackBase
    {
        public IWorkstationObject OriginalObject;

        List<IWorkstationEnvironment> _availableEnvironments = new List<IWorkstationEnvironment>();


        public CreateSaveFileDialogMessage(string ownerWindowId,
            IEnumerable<IWorkstationEnvironment> environments, Action<IWorkstationContainer, string> callBack)
        {
            var newCallBack = new Action<IWorkstationContainer, string, bool, IEnumerable<IWorkstationObject>>
                ((container, name, willBeCertified, restObj) =>
                {
                    callBack?.DynamicInvoke(container, name);
                });


            _callback = newCallBack;


            EditorWindowId = ownerWindowId;

            // A null sequence leaves the list empty instead of throwing.
            if (environments != null)
                _availableEnvironments.AddRange(environments);
        }

        public CreateSaveFileDialogMessage(string ownerWindowId,
            IEnumerable<IWorkstationEnvironment> environments, Action<IEnumerable<IWorkstationObject>> callBack)
        {
            var newCallBack = new Action<IWorkstationContainer, string, bool, IEnumerable<IWorkstationObject>>
                ((container, name, willBeCertified, restObj) =>
                {
                    callBack?.DynamicInvoke(restObj);
                });

            _callback = newCallBack;

            EditorWindowId = ownerWindowId;

            // Environments are added only when the IsEmpty extension reports the sequence as not
            // empty.
            if (!environments.IsEmpty())
                _availableEnvironments.AddRange(environments);
        }

        public CreateSaveFileDialogMessage(string ownerWindowId,
         IEnumerable<IWorkstationEnvironment> environments, Action<IWorkstationContainer, string, bool> callBack)
        {
            var newCallBack = new Action<IWorkstationContainer, string, bool, IEnumerable<IWorkstationObject>>
                ((container, name, willBeCertified, restObjects) =>
                {
                    callBack?.DynamicInvoke(container, name, willBeCertified);
                });

            _callback = newCallBack;

            EditorWindowId = ownerWindowId;

            // environments must not be null here, because List.AddRange throws
            // ArgumentNullException on null.
            _availableEnvironments.AddRange(environments);
        }

        /// <summary>
        /// Create Save File Message
        /// CallBack return values:
        /// - container: the container chosen;
        /// - fileName: the file name in input to the prompt;
        /// </summary>
        /// <param name="ownerWindowId"></param>
        /// <param name="originalObject"></param>
        /// <param name="callBack"></param>
        public CreateSaveFileDialogMessage(string ownerWindowId, RestObject originalObject,
            Action<IWorkstationContainer, string> callBack)
        {
            var newCallBack = new Action<IWorkstationContainer, string, bool, IEnumerable<IWorkstationObject>>
                ((container, name, willBeCertified, restObj) =>
                {
                    callBack?.DynamicInvoke(container, name);
                });

            _callback = newCallBack;

            OriginalObject = originalObject;
            EditorWindowId = ownerWindowId;
            // originalObject and its Project must not be null, because the environment is read
            // from them. Only this one environment is offered for browsing.
            var originalEnvironment = originalObject.Project.Environment;
            _availableEnvironments.Add(originalEnvironment);
        }

        public void Execute(IWorkstationObject parentNode, string fileName, bool willBeCertified, IEnumerable<IWorkstationObject> selectedObjects)
        {
            // The array order is container, name, certification flag, selected objects, the same
            // order as the parameters of the wrapper stored by the constructors.
            Execute(new object[] { parentNode, fileName, willBeCertified, selectedObjects });
        }

        /// <summary>
        /// Allow a cancel operation between two different Save File Prompt. 
        /// </summary>
        public Action CancelCallback { get; set; }

        /// <summary>
        /// Editor window Id if editor mode, empty to open an empty editor window.
        /// </summary>
        public string EditorWindowId { get; set; }

        /// <summary>
        /// Available environments for browsing
        /// </summary>
        public IReadOnlyList<IWorkstationEnvironment> AvailableEnvironments
        {
            get
            {
                return _availableEnvironments;
            }
            set
            {
                // Setting copies the sequence into a new list, so later changes to the source do
                // not show here; setting null makes the getter return null. The getter hands out
                // the internal list itself.
                _availableEnvironments = (value != null) ? new List<IWorkstationEnvironment>(value) : null;
            }
        }

        /// <summary>
        /// Window Title
        /// </summary>
        string _title = Constants.ApplicationName;

        /// <summary>
        /// What Client Window sent this message ?
        /// </summary>
        public MainViewModelStatus SourceWindowStatus { get; set; }
        /// <summary>
        /// File name which is passed in input to the message
        /// </summary>
        public string FileName { get; set; }

        public string CustomizeButtonCaption { get; set; }

        /// <summary>
        /// Type of Save File Dialog; IntegrationSave type could leverage the "Publish Settings" on target environment 
        /// for package name and wait types.
        /// </summary>
        public SaveFileDialogOptions SaveFileDialogType { get; set; }

        public string Title
        {
            // Defaults to Constants.ApplicationName through the _title field.
            get { return _title; }
            set { _title = value; }
        }
    }

    /// <summary>
    /// Asks for the data object editor; Execute passes the created or edited object on as the
    /// single callback argument.
    /// </summary>
    public class CreateDataObjectEditorWindowMessage : WindowMessageCallBackBase
    {
        public ClientObjectType ObjectType;

        /// <summary>
        /// Create Data Object Editor Window Messages:
        /// Call back will return the Object instance.
        /// </summary>
        /// <param name="callBack"></param>
        public CreateDataObjectEditorWindowMessage(Action<IWorkstationObject> callBack, IEnumerable<RestObject> basedOnObjects = null)
            : base(callBack)
        {
            // A new object defaults to the Dossier type, and OriginalObject stays null in this
            // case.
            ObjectType = ClientObjectType.Dossier;
            BasedOnObjects = basedOnObjects;
        }

        public CreateDataObjectEditorWindowMessage(IWorkstationObject selectedObject, Action<IWorkstationObject> callBack) :
            base(callBack)
        {
            OriginalObject = selectedObject;
            // The editor type follows the selected object and falls back to Dossier when none is
            // given.
            if (selectedObject != null)
                ObjectType = selectedObject.WorkstationObjectType;
            else
                ObjectType = ClientObjectType.Dossier;
        }

        public void Execute(IWorkstationObject newDataObject)
        {
            base.Execute(new object[] { newDataObject });
        }

        /// <summary>
        /// Neither constructor sets this, so it stays null unless the sender assigns it.
        /// </summary>
        public IReadOnlyList<IWorkstationEnvironment> AvailableEnvironments { get; set; }

        public IWorkstationObject OriginalObject { get; set; }
        public IEnumerable<RestObject> BasedOnObjects { get; set; }

        /// <summary>
        /// Only used by Dossier editor: ParentWindowId need to be restored after performing remote environment login
        /// </summary>
        public string ParentWindowId { get; set; }

        public DossierEditorStatus EditorInitialStatus { get; set; }

        /// <summary>
        /// Only used by Dossier editor: RequestBody restored from saved dossier
        /// </summary>
        public string RequestBody { get; set; }
    }

    /// <summary>
    /// Describes a message box (text, title, button set, icon, default result and default button)
    /// plus a callback that takes the chosen WorkstationMessageBoxResult.
    /// </summary>
    public class CreateMessageBoxMessage : WindowMessageCallBackBase
    {
        /// <summary>
        /// For cases where the result is not needed: the callback is a no-op and a null caption
        /// becomes Constants.ERROR_CAPTION. Defaults are an OK button, the Hand icon, no default
        /// result and OK as the default button.
        /// </summary>
        public CreateMessageBoxMessage(string windowId,
            string message,
            string caption = null,
            WorkstationMessageBoxButton messageboxButton = WorkstationMessageBoxButton.OK,
            MessageBoxImage icon = MessageBoxImage.Hand,
            WorkstationMessageBoxResult defaultResult = WorkstationMessageBoxResult.None,
            WorkstationMessageBoxResult defaultButton = WorkstationMessageBoxResult.OK)
            : base((Action<WorkstationMessageBoxResult>)(p => { }))
        {
            ParentWindowId = windowId;
            InteractiveMessage = message;
            Title = caption ?? Constants.ERROR_CAPTION;
            MessageboxButton = messageboxButton;
            Image = icon;
            DefaultResult = defaultResult;
            DefaultButton = defaultButton;
        }

        public CreateMessageBoxMessage(Action<WorkstationMessageBoxResult> callback,
            string windowId,
            string message,
            string caption,
            WorkstationMessageBoxButton messageboxButton = WorkstationMessageBoxButton.OK,
            MessageBoxImage icon = MessageBoxImage.Hand,
            WorkstationMessageBoxResult defaultResult = WorkstationMessageBoxResult.None,
            WorkstationMessageBoxResult defaultButton = WorkstationMessageBoxResult.OK)
            : base(callback)
        {
            ParentWindowId = windowId;
            InteractiveMessage = message;
            // Unlike the first constructor, this one keeps a null caption as null.
            Title = caption;
            MessageboxButton = messageboxButton;
            Image = icon;
            DefaultResult = defaultResult;
            DefaultButton = defaultButton;
        }

        public CreateMessageBoxMessage(Action<WorkstationMessageBoxResult> callback,
            string windowId,
            string message,
            string caption,
            string buttonCaption,
            MessageBoxImage icon = MessageBoxImage.Hand,
            WorkstationMessageBoxResult defaultResult = WorkstationMessageBoxResult.None,
            WorkstationMessageBoxResult defaultButton = WorkstationMessageBoxResult.OK)
            : this(callback, windowId, message, caption, WorkstationMessageBoxButton.OKCaptioned, icon, defaultResult, defaultButton)
        {
            // Chains to the constructor above with the button set fixed to OKCaptioned; only this
            // constructor sets ButtonCaption.
            ButtonCaption = buttonCaption;
        }

        public void Execute(WorkstationMessageBoxResult interactiveResult)
        {
            Execute(new object[] { interactiveResult });
        }

        public WorkstationMessageBoxButton MessageboxButton { get; set; }
        public string Title { get; set; }
        public string InteractiveMessage { get; set; }
        public string AdditionalInformation { get; set; }
        public MessageBoxImage Image { get; set; }
        public WorkstationMessageBoxResult DefaultResult { get; set; }
        public WorkstationMessageBoxResult DefaultButton { get; set; }
        public string ParentWindowId { get; set; }
        public bool IsAdditionInformationExpanded { get; set; }
        public MessageCategory Category { get; set; }
        public string ButtonCaption { get; set; }

        public string DetailText()
        {
            // Builds three lines of text. With Title "Error", ParentWindowId "w1", message
            // "Failed" and no additional text, the result is [Title: Error]  [ParentWindow: w1],
            // then [InteractiveMessage: Failed], then [Additional: ]. Null values print as empty.
            return string.Format("[Title: {0}]  [ParentWindow: {1}]\n", Title, ParentWindowId) +
                string.Format("[InteractiveMessage: {0}]\n", InteractiveMessage) +
                string.Format("[Additional: {0}]", AdditionalInformation);
        }
    }

    /// <summary>
    /// Asks for a properties window for one or more objects.
    /// </summary>
    public class CreatePropertiesWindowMessage : WindowMessageBase
    {
        public CreatePropertiesWindowMessage(IWorkstationObject selectedObject)
        {
            // Wraps the single object in a one-element list; a null object still gives a list with
            // one null entry.
            SelectedObjects = new List<IWorkstationObject> { selectedObject };
        }

        public CreatePropertiesWindowMessage(List<IWorkstationObject> selectedObjects)
        {
            // Keeps the caller's list itself, so later changes the caller makes to it show up
            // here.
            this.SelectedObjects = selectedObjects;
        }

        public List<IWorkstationObject> SelectedObjects { get; private set; }
        public string ParentWindowId { get; set; }
        public TabControlSelection TabControlSelectedValue { get; set; }
    }

    public class CreateAboutWindowMessage : WindowMessageBase
    {
        public CreateAboutWindowMessage() { }
        public string ParentWindowId { get; set; }
    }
}
