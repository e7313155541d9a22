/*
 * Publishes dossiers to a REST server, either several existing server dossiers at once or a local
 * dossier file that must first be saved to a server. The batch publish checks its input, starts
 * one publish task per dossier at the same time, and waits for all of them before it throws any
 * failures together. The local-file path reads the file's binary, then sends a save-dialog
 * message; the dialog's callback saves the object, certifies it if asked, and then requests the
 * send-to-libraries dialog. Unpublish calls the server and returns whether it worked. The
 * local-file and unpublish flows report problems as message-box messages sent on the messenger, so
 * their callers get no exception for the failures they catch.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Local;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Model.Services;
using Workstation.Model.Services.RestServer;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.View.Services.BrowsingDialogMessages;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Utils;
using Workstation_Integration;

namespace Workstation.ViewModel.Services.Operations
{
    public class PublishDossierService : IPublishDossierService
    {
        private readonly IEditingDossierService _dossierService;
        private readonly IMessenger _messenger;
        private readonly IAPIDataServiceActions _apiServiceActions;
        private readonly ILocalizedConstantsService _localizedConstantsService;
        private readonly ICertifyRestObjectService _certifyRestObjectService;

        public PublishDossierService(IMessenger messenger,
                                     IEditingDossierService dossierService,
                                     IAPIDataServiceActions restAPIActions,
                                     ILocalizedConstantsService localizedConstantsService,
                                     ICertifyRestObjectService certifyRestObjectService)
        {
            _messenger = messenger;
            _dossierService = dossierService;
            _apiServiceActions = restAPIActions;
            _localizedConstantsService = localizedConstantsService;
            _certifyRestObjectService = certifyRestObjectService;
        }

        /// <summary>
        /// The checks run in this order: an empty or null list, then too many dossiers, then
        /// dossiers from different environments, then missing recipients. The first check that
        /// fails throws. Although recipients defaults to null, a null value is always rejected, so
        /// callers must pass a list.
        /// </summary>
        public async Task Publish(List<RestObject> restDossiers, List<IOwner> recipients = null)
        {
            if (restDossiers == null || restDossiers.Count == 0)
                throw new ArgumentNullException("restDossiers", _localizedConstantsService.PUBLISH_OBJECTS_NO_DOSSIERS);

            if (restDossiers.Count > Constants.MAX_OBJECTS_TO_PUBLISH)
                throw new ArgumentOutOfRangeException("restDossiers", _localizedConstantsService.PUBLISH_OBJECTS_EXCEED_MAX);

            if (!restDossiers.Select(p => p as IWorkstationObject).AreWithinSameEnvironment())
                throw new ArgumentException(_localizedConstantsService.PUBLISH_OBJECTS_ENVIRONMENT_DIFFERENT, "restDossiers");

            if (recipients == null)
                throw new ArgumentNullException(string.Format(_localizedConstantsService.PUBLISH_ARGUMENTS_MISSING,
                                                              restDossiers.FirstOrDefault()?.Name));

            // ToList runs the Select at once, so every publish task starts here. DoPublishDossier
            // is async, so its argument check fails inside the returned task and not during this
            // Select.
            List<Task> TaskList = restDossiers.Select(restDossier => DoPublishDossier(restDossier, recipients)).ToList();
            List<Exception> exceptionList = new List<Exception>();
            // Each task is removed once it finishes and is then awaited on its own, so a faulted
            // task rethrows here and is recorded without stopping the others. For example, with
            // three dossiers where the second fails, the loop still waits for the first and third,
            // and then throws an AggregateException that holds one inner exception.
            while (TaskList.Any())
            {
                Task finishedTask = await Task.WhenAny(TaskList);
                TaskList.Remove(finishedTask);
                try
                {
                    await finishedTask;
                }
                catch (Exception ex)
                {
                    exceptionList.Add(ex);
                }
            }
            if (exceptionList.Any())
            {
                throw new AggregateException(exceptionList);
            }
        }

        /// <summary>
        /// A dossier needs an environment DTO, a project DTO and a non-empty id. If any is missing,
        /// the returned task faults with a localized message that names the dossier.
        /// </summary>
        private async Task DoPublishDossier(RestObject restDossier, IEnumerable<IOwner> publishRecipients)
        {
            EnvironmentDTO environment = restDossier?.Project?.EnvironmentDTO;
            ProjectDTO project = restDossier?.Project?.ProjectDTO;
            string dossierId = restDossier?.Id;
            if (environment == null || project == null || string.IsNullOrEmpty(dossierId))
                throw new ArgumentNullException(string.Format(_localizedConstantsService.PUBLISH_ARGUMENTS_MISSING,
                                                              restDossier?.Name));

            try
            {
                await _apiServiceActions.PublishObject(environment, project, dossierId, publishRecipients);
            }
            catch (Exception e)
            {
                // Any server failure is rethrown as a plain Exception whose message holds the
                // dossier name and the original message. The original exception is not attached as
                // the inner exception.
                throw new Exception(string.Format(_localizedConstantsService.PUBLISH_FAILED, restDossier?.Name, e.Message));
            }
        }

        /// <summary>
        /// The binary is read under a modal wait. The synchronous overload then only sends the save
        /// dialog, so this task finishes before the user saves anything. A failure while reading,
        /// or while setting up the dialog, becomes a CANNOT_PUBLISH_SELECTED_DOSSIER message box.
        /// </summary>
        public async Task Publish(LocalFileInfo localDossier, IEnumerable<IWorkstationEnvironment> availableEnvironments, string windowToken = null,
                                  Action<RestObject> callback = null, IDossierEditor dossierEditor = null)
        {
            try
            {
                var binary = await _dossierService.GetBinary(localDossier).RunModal(windowToken, _messenger);
                Publish(binary, availableEnvironments, windowToken, callback, localDossier.Name, dossierEditor);
            }
            catch (Exception ex)
            {
                var m = new CreateMessageBoxMessage(windowToken, _localizedConstantsService.CANNOT_PUBLISH_SELECTED_DOSSIER)
                {
                    AdditionalInformation = ex.Message
                };
                _messenger.Send(m);
            }
        }

        public void Publish(string binary, IEnumerable<IWorkstationEnvironment> availableEnvironments, string windowToken = null, Action<RestObject> saveAndPublishCallback = null, string initialName = null, IDossierEditor dossierEditor = null)
        {
            // The save dialog calls this callback with the chosen parent container, name and
            // certify choice. Because the callback is an Action, the async lambda is not awaited
            // by whoever calls it, and DoSaveAndSend reports its own errors for that reason.
            Action<IWorkstationContainer, string, bool, PromptOption> onSaveCallback = async (parentNode, newDossierName, willBeCertified, promptOption) =>
            {
                // Creates a new dossier object under the chosen parent. The binary is stored into
                // it in DoSaveAndSend.
                RestObject dossier = EVRELORDataObjectHelper.CreateDossier(parentNode, newDossierName);
                await DoSaveAndSend(dossier, binary, windowToken, willBeCertified, saveAndPublishCallback)
                    .RunModal(windowToken, dossierEditor, _messenger);
            };
            PopupSaveDialog(initialName, availableEnvironments, windowToken, onSaveCallback);
        }

        /// <summary>
        /// The steps run in order: save the binary, certify it if the user asked for that, then ask
        /// for the send-to-libraries dialog for the saved object. If the save or the certification
        /// throws, the send dialog is never requested and a FAILED_SAVE_OBJECT error box names the
        /// target dossier.
        /// </summary>
        private async Task DoSaveAndSend(RestObject targetDossier, string binary, string windowToken, bool willBeCertified,
                                         Action<RestObject> saveAndPublishCallback = null)
        {
            try
            {
                var savedObject = await _dossierService.SaveRestObjectBinary(targetDossier, binary);
                if (willBeCertified)
                    await _certifyRestObjectService.CertifyRestObject(savedObject as RestObject, willBeCertified: true, windowToken);

                CreateSendToLibrariesDialogMessage m;
                // The callback is passed on only when one was given, so the send dialog can call
                // back with the published object.
                if (saveAndPublishCallback == null)
                    m = new CreateSendToLibrariesDialogMessage(savedObject) { ParentWindowId = windowToken };
                else
                    m = new CreateSendToLibrariesDialogMessage(savedObject, saveAndPublishCallback) { ParentWindowId = windowToken };
                _messenger.Send(m);
            }
            catch (Exception ex)
            {
                var message = string.Format(_localizedConstantsService.FAILED_SAVE_OBJECT, targetDossier.Name);
                var m = new CreateMessageBoxMessage(windowToken,
                                                    message, _localizedConstantsService.ERROR_CAPTION) { AdditionalInformation = ex.Message };
                _messenger.Send(m);
            }
        }

        private void PopupSaveDialog(string initialName, IEnumerable<IWorkstationEnvironment> availableEnvironments, string windowToken,
                                     Action<IWorkstationContainer, string, bool, PromptOption> callback)
        {
            // Only REST environments are offered as save targets.
            var restEnvironments = availableEnvironments?.Where(p => p is RestEnvironment);
            // The dialog is not shown if no REST environment exists or if none of the given
            // environments is connected. The connected check looks at every given environment, not
            // only the REST ones.
            if (restEnvironments.IsEmpty() || !availableEnvironments.Any(e => e.Status == ConnectionStatus.Connected))
            {
                MessageBoxHelpers.PopupInfoMessage(_localizedConstantsService.NO_AVAILABLE_ENVIRONMENT, windowToken, _messenger);
                return;
            }

            // Saving to a local location is turned off, and the button caption shows that saving
            // here also publishes.
            CreateSaveDossierDialogMessage msg = new CreateSaveDossierDialogMessage(windowToken, restEnvironments.ToList(), callback,
                                                                                    initialName)
            {
                CustomizeButtonCaption = _localizedConstantsService.SAVE_PUBLISH_BUTTON_CAPTION,
                CanSaveToLocal = false
            };
            _messenger.Send(msg);
        }

        /// <summary>
        /// Returns true only after the server call succeeds. Every failure path shows an error box
        /// and returns false.
        /// </summary>
        public async Task<bool> Unpublish(RestObject restDossier, string windowToken = null, Action unpublishCallback = null)
        {
            RestProject project = restDossier?.Project;
            // Without a project there is no environment or project to send, so the call fails
            // before it reaches the server.
            if (project == null)
            {
                var m = new CreateMessageBoxMessage(windowToken, string.Format(_localizedConstantsService.UnpublishObjectFailedFormat,
                                                                                restDossier?.Name))
                {
                    AdditionalInformation = string.Format(_localizedConstantsService.ArgumentsMissingAdditional, "restProject")
                };
                _messenger.Send(m);
                return false;
            }

            try
            {
                var result =
                    await _apiServiceActions.UnpublishObject(project.EnvironmentDTO, project.ProjectDTO, restDossier.Id)
                                            .RunModal(windowToken, _messenger);
                // Only a result whose status is explicitly Error counts as a failure. A null
                // result is treated as success.
                if (result == null || result.Status != Model.Services.Rest.RestStatus.Error)
                {
                    var m = new CreateMessageBoxMessage(windowToken, string.Format(_localizedConstantsService.UNPUBLISH_SUCCEED, restDossier.Name),
                                                        _localizedConstantsService.INFO_CAPTION, WorkstationMessageBoxButton.OK,
                                                        MessageBoxImage.Information);
                    _messenger.Send(m);
                    // The callback runs only on success, after the success message has been sent.
                    unpublishCallback?.DynamicInvoke();
                    return true;
                }
                else
                {
                    var m = new CreateMessageBoxMessage(windowToken, string.Format(_localizedConstantsService.UnpublishObjectFailedFormat,
                                                                                    restDossier?.Name),
                                                        _localizedConstantsService.ERROR_CAPTION)
                    {
                        AdditionalInformation = result.Message
                    };
                    _messenger.Send(m);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the server call or the modal wait end here, and the method then
                // returns false.
                var m = new CreateMessageBoxMessage(windowToken, string.Format(_localizedConstantsService.UnpublishObjectFailedFormat,
                                                                                restDossier?.Name))
                {
                    AdditionalInformation = ex.Message
                };
                _messenger.Send(m);
            }

            return false;
        }
    }
}
