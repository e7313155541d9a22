/*
 * Gives browser-hosted JavaScript, registered as "dialogHandler", a confirmation box, an error box
 * and a save dialog, each built as a message and sent through the messenger for the view layer to
 * display. When the user answers, the message's callback passes the answer to the base class
 * Promise helper together with the JavaScript resolve and reject callbacks. SelectedObject follows
 * SelectedObjectChangedMessage sent under WindowId, so RegisterMessages must run after WindowId is
 * set. The save dialog takes its original object, its object type and whether the certify option
 * is shown from that selection.
 */
using System.Windows;

using CefSharp;

using GalaSoft.MvvmLight.Messaging;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Workstation.Model;
using Workstation.Model.DTO;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Model.Infrastructures;
using Workstation.View.Services;
using Workstation.View.Services.BrowsingDialogMessages;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Services;

namespace Workstation.ViewModel.WebBrowserBridges
{
    public class DialogHandler : WebBrowserHandlerBase
    {
        private readonly ILocalizedConstantsService _localizedConstantsService;

        private readonly IMessenger _messenger;

        public DialogHandler(ILocalizedConstantsService localizedConstantsService, IMessenger messenger)
        {
            _localizedConstantsService = localizedConstantsService;
            _messenger = messenger;
        }

        public override string HandlerRegisterName => "dialogHandler";

        public EnvironmentDTO CurrentEnvironmentDto { get; internal set; }

        public IWorkstationObject SelectedObject { get; set; }

        public string WindowId { get; internal set; }

        public void RegisterMessages()
        {
            // Unregistering first keeps a second call from adding a duplicate handler for the same
            // WindowId token.
            _messenger.Unregister<SelectedObjectChangedMessage>(this, WindowId, UpdateSelectedObject);
            _messenger.Register<SelectedObjectChangedMessage>(this, WindowId, UpdateSelectedObject);
        }

        private void UpdateSelectedObject(SelectedObjectChangedMessage selectedObjectMessage)
        {
            // A null selection is ignored, so the last non-null object stays selected.
            if (selectedObjectMessage.SelectedObject == null)
            {
                return;
            }
            SelectedObject = selectedObjectMessage.SelectedObject;
        }

        public void PopUpConfirmation(
            string message,
            string additionalInformation,
            IJavascriptCallback resolveCallback,
            IJavascriptCallback rejectCallback)
        {
            var messageToShow =
                new CreateMessageBoxMessage(
                    async result =>
                    {
                        await Promise(resolveCallback, rejectCallback, () =>
                        {
                            // JavaScript receives one JSON string: id holds the result enum's
                            // integer value and caption holds its name, for example the caption
                            // "Yes".
                            var response = JsonConvert.SerializeObject(new { id = (int)result, caption = result.ToString() });
                            return new object[] { response };
                        });
                    }, WindowId, message, _localizedConstantsService.INFO_CAPTION,
                    WorkstationMessageBoxButton.YesNo,
                    MessageBoxImage.Question, WorkstationMessageBoxResult.Cancel, WorkstationMessageBoxResult.Yes)
                {
                    AdditionalInformation = additionalInformation,
                    IsAdditionInformationExpanded = false
                };

            _messenger.Send(messageToShow);
        }

        public void ShowSaveDialog(string fileName, string title, int subtype, bool showCertifyOption, IJavascriptCallback resolveCallback, IJavascriptCallback rejectCallback)
        {
            // The busy indicator stays on until the save or the cancel callback calls hideBusy.
            _messenger.Send(new GenericMessage<WindowActions>(WindowActions.ShowBusy), WindowId);

            var hideBusy = new System.Action(() => _messenger.Send(new GenericMessage<WindowActions>(WindowActions.HideBusy), WindowId));

            var saveMessage = new CreateGenericSaveDialogMessage(
                WebBrowserBridge.WindowId,
                null,
                async (container, filename, shouldCertify, promptOptions, canOverwrite) =>
                {
                    hideBusy();

                    await Promise(resolveCallback, rejectCallback, () =>
                        {
                            // Only a RestFolder container resolves with data; any other container
                            // makes the delegate return null instead of an argument array.
                            if (container is RestFolder folder)
                            {
                                // Ignoring reference loops lets a container DTO that refers back
                                // to itself serialize instead of throwing.
                                var parent = JsonConvert.SerializeObject(folder.ContainerDTO, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
                                // JavaScript receives the arguments in this order: serialized
                                // parent, file name, overwrite flag, certify flag.
                                return new object[] { parent, filename, canOverwrite, shouldCertify };
                            }

                            return null;
                        });
                });

            saveMessage.CancelCallback = async () =>
            {
                hideBusy();

                // Cancelling passes no resolve callback and the single argument true, so the
                // outcome goes through the reject callback.
                await Promise(null, rejectCallback, () => new object[] { true });
            };

            var clientObjectType = GetClientObjectType(subtype);
            saveMessage.OriginalObject = SelectedObject;
            saveMessage.OriginalClientObjectType = clientObjectType;
            saveMessage.FileName = fileName;
            saveMessage.IsShowFileName = true;
            saveMessage.OverwritePrompt = true;
            saveMessage.CanSaveToLocal = false;
            saveMessage.Title = title;
            // The certify option appears only when the caller asks for it and the selected object
            // implements IHasCertification.
            saveMessage.IsCertifyVisible = showCertifyOption && SelectedObject is IHasCertification;

            _messenger.Send(saveMessage);
        }

        /// <summary>
        /// Picks the object type in rising priority: Default, then the selected object's type, then
        /// the type derived from subtype. For example, a subtype that is not an ObjectSubtype value
        /// keeps the selected object's type, or Default when nothing is selected.
        /// </summary>
        private ClientObjectType GetClientObjectType(int subtype)
        {
            var clientObjectType = ClientObjectType.Default;
            if (SelectedObject != null)
            {
                clientObjectType = SelectedObject.WorkstationObjectType;
            }

            if (System.Enum.IsDefined(typeof(ObjectSubtype), subtype))
            {
                clientObjectType = new EVRELORObjectDTO { Subtype = (ObjectSubtype)subtype }.GetClientObjectType();
            }

            return clientObjectType;
        }

        /// <summary>
        /// Works like PopUpConfirmation, but the caller supplies the title and the button caption,
        /// and the box shows the error icon.
        /// </summary>
        public void ShowError(string message,
        string title,
        string additionalInformation,
        string buttonCaption,
        IJavascriptCallback resolveCallback,
        IJavascriptCallback rejectCallback)
        {
            var messageToShow =
               new CreateMessageBoxMessage(
                    async result =>
                    {
                        await Promise(resolveCallback, rejectCallback, () =>
                        {
                            var response = JsonConvert.SerializeObject(new { id = (int)result, caption = result.ToString() });
                            return new object[] { response };
                        });
                    }, WindowId, message, title,
                    buttonCaption,
                    MessageBoxImage.Error, WorkstationMessageBoxResult.Cancel, WorkstationMessageBoxResult.OK)
                {
                    AdditionalInformation = additionalInformation,
                    IsAdditionInformationExpanded = false
                };

            _messenger.Send(messageToShow);
        }
    }
}
