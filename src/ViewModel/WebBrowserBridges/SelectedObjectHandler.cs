/*
 * Browser bridge handler exposed as "selectedObjectHandler" that gives page script the current
 * environment, project, selected object and its access permissions as JSON. The constructor
 * subscribes to selection-change messages and pushes each one as JSON into a page function. Host
 * code sets CurrentEnvironmentDto, CurrentProjectDto, SelectedObject and WindowId, which later
 * page calls read. NotifyObjectUpdated turns saved object JSON back into a rest object and
 * broadcasts a New or Update operation over the messenger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CefSharp;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Workstation.Model;
using Workstation.Model.DTO;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Model.Infrastructures;
using Workstation.Model.Services;
using Workstation.Model.Services.RestServer;
using Workstation.Utils.Extensions;
using Workstation.View.Services;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Services.Messages;
using Workstation.ViewModel.Utils;

namespace Workstation.ViewModel.WebBrowserBridges
{
    public class SelectedObjectHandler : WebBrowserHandlerBase
    {
        private readonly IMessenger _messenger;
        private readonly IAPIDataServiceActions _apiServiceLookup;

        private const string ACCESS_CONTROL_PREAPPEND = "can";

        public SelectedObjectHandler(IMessenger messenger, IAPIDataServiceActions apiServiceLookup)
        {
            _messenger = messenger;
            // The subscription is made in the constructor with this instance as recipient, so
            // messenger must not be null.
            _messenger.Register<BrowsingSelectionChangedMsg>(this, TriggerEvent);
            _apiServiceLookup = apiServiceLookup;
        }

        private void TriggerEvent(BrowsingSelectionChangedMsg message)
        {
            // Ignoring reference loops lets the serializer skip cyclic references in the message
            // graph instead of throwing.
            var settings = new JsonSerializerSettings()
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };

            var jsonStr = JsonConvert.SerializeObject(message, settings);

            // The page function "_SelectedObjectHandler.BrowsingSelectionChangedMsg" is called
            // with the JSON and not awaited; failures are only logged.
            EvaluateScriptAsync($"_{nameof(SelectedObjectHandler)}.{nameof(BrowsingSelectionChangedMsg)}", jsonStr).
                    RunAsyncNoAwait(ex => { _logger.Error("Unexpected error happened triggering the event", ex); });
        }

        public override string HandlerRegisterName => "selectedObjectHandler";

        public EnvironmentDTO CurrentEnvironmentDto { get; set; }

        public ProjectDTO CurrentProjectDto { get; set; }

        public IWorkstationObject SelectedObject { get; set; }

        /// <summary>
        /// When the selection is not a RestObject, the empty dictionary serializes as "{}".
        /// Otherwise each AccessPermission member becomes a key made of "can" plus the member name,
        /// set to whether the object's access control allows it.
        /// </summary>
        public string GetAccessPermissionsJson()
        {
            var selectedObject = SelectedObject as RestObject;
            var accessPermissions = new Dictionary<string, bool>();

            if (selectedObject != null)
            {
                var accessControl = selectedObject.EVRELORObjectDTO.AccessControl;
                foreach (AccessPermission accessPerm in Enum.GetValues(typeof(AccessPermission)))
                {
                    accessPermissions.Add(accessPerm.ToString(),
                                          PermissibleActionChecker.CheckAccessControl(accessControl, accessPerm));
                }
            }

            return JsonConvert.SerializeObject(GetUpdatedDictionary(accessPermissions));
        }

        static Dictionary<string, bool> GetUpdatedDictionary(Dictionary<string, bool> accessDict)
        {
            return accessDict.ToDictionary(kv => ACCESS_CONTROL_PREAPPEND + kv.Key, kv => kv.Value);
        }

        /// <summary>
        /// A null DTO serializes as the JSON literal "null"; the same holds for the project below.
        /// </summary>
        public string GetCurrentEnvironmentJson()
        {
            return JsonConvert.SerializeObject(CurrentEnvironmentDto);
        }

        public string GetCurrentProjectJson()
        {
            return JsonConvert.SerializeObject(CurrentProjectDto);
        }

        public string GetSelectedObjectJson()
        {
            // A selection that is not a RestObject yields "null".
            var converted = SelectedObject as RestObject;
            EVRELORObjectDTO foo = null;
            if (converted != null)
            {
                foo = converted.EVRELORObjectDTO;
            }

            return JsonConvert.SerializeObject(foo);
        }

        /// <summary>
        /// Being async void, errors after an await cannot reach the caller. A non-rest selection
        /// gets the "null" JSON through the success callback. A rest object uses its own project's
        /// DTOs, not the Current properties, and its fetched extra information goes to Promise with
        /// both callbacks.
        /// </summary>
        public async void GetAdditionalInformation(IJavascriptCallback successCallback, IJavascriptCallback failureCallback)
        {
            var restObject = SelectedObject as RestObject;
            if (restObject == null)
            {
                await successCallback.ExecuteAsync(GetSelectedObjectJson());
            }
            else
            {
                var envDto = restObject.Project.EnvironmentDTO;
                var projectDto = restObject.Project.ProjectDTO;
                await Promise(successCallback, failureCallback, async () =>
                {
                    var extraInfo = await _apiServiceLookup.GetExtraInformation(envDto, projectDto,
                                                                                    restObject.EVRELORObjectDTO);
                    return JsonConvert.SerializeObject(extraInfo);
                });
            }
        }

        /// <summary>
        /// The selection must implement IPreviewObject, and the text must be valid Base64, or this
        /// call throws.
        /// </summary>
        public void SetCachedImage(string base64Data)
        {
            ((IPreviewObject)SelectedObject).CoverPage = Convert.FromBase64String(base64Data);
        }

        public byte[] GetCachedImage()
        {
            return ((IPreviewObject)SelectedObject).CoverPage;
        }

        /// <summary>
        /// Gets the id of the window
        /// </summary>
        public string WindowId { get; set; }

        /// <summary>
        /// Create a new rest object and update the new one to the object list
        /// </summary>
        /// <param name="objectJson">object in json format</param>
        public async void NotifyObjectUpdated(string objectJson)
        {
            // Null JSON is ignored without logging.
            if (objectJson == null)
            {
                return;
            }

            try
            {
                // Both current DTOs are checked before use. Any failure in this block, including a
                // null SelectedObject at the Id check, ends in the catch and is only logged.
                CurrentEnvironmentDto.EnsureObjectNotNull(nameof(CurrentEnvironmentDto));
                CurrentProjectDto.EnsureObjectNotNull(nameof(CurrentProjectDto));
                var obj = JsonConvert.DeserializeObject<EVRELORObjectDTO>(objectJson);

                // The project of the current rest selection is reused; otherwise one is built from
                // the current environment and project DTOs.
                var restProject = (SelectedObject as RestObject)?.Project ??
                                    new RestProject(new RestEnvironment(CurrentEnvironmentDto), CurrentProjectDto);


                // The deserialized object is replaced by the instance returned with the extra
                // information, and that instance is what gets compared and wrapped.
                var extraInfo = await _apiServiceLookup.GetExtraInformation(CurrentEnvironmentDto, CurrentProjectDto, obj);
                obj = extraInfo.Instance;

                var newRestObject =
                    EVRELORDataObjectHelper.Create(
                                    extraInfo.Instance, restProject, CreateNewRestContainer(restProject, extraInfo));

                // The operation starts as New and becomes Update only when the ids match.
                var operation = new DataObjectOperation(WorkStationObjectAction.New);

                // If the current selected object does not match the id we received
                // then it's SaveAs operation for dossier. 
                if (SelectedObject.Id != obj.Id)
                {
                    // Update the object within the datsource
                    SelectedObject = newRestObject;

                    var selectionChangedMsg = new SelectedObjectChangedMessage(SelectedObject);
                    _messenger.Send(selectionChangedMsg, WindowId);
                }
                else // Not a SaveAs, it's a regular save, we should just update the name of the existing one.
                {
                    // An update carries the old selection as the source and the rebuilt object as
                    // the target.
                    operation.SourceList = new List<IWorkstationObject> { SelectedObject };
                    operation.OperationType = WorkStationObjectAction.Update;
                }

                operation.TargetList = new List<IWorkstationObject> { newRestObject };


                // The operation is sent with an empty token, unlike the selection change, which is
                // sent under WindowId.
                _messenger.Send(operation, string.Empty);
            }
            catch (Exception ex)
            {
                _logger.Error("An exception occurred while refreshing the object", ex);
            }
        }

        /// <summary>
        /// Picks the ancestor with the lowest Level: levels 1, 2 and 3 sort to 3, 2, 1, and
        /// LastOrDefault takes level 1. A null result, null ancestors or no ancestors give a null
        /// container. The new folder DTO carries only that ancestor's Id.
        /// </summary>
        static RestFolder CreateNewRestContainer(
            RestProject restProject,
            FullObjectInfo<EVRELORObjectDTO> extraInfo)
        {
            var restObject = extraInfo?.Ancestors?.
                                        OrderByDescending(p => p.Level)
                                       .LastOrDefault();

            var restFolder = restObject != null
                            ? new RestFolder(restProject, new FolderDTO(ObjectSubtype.Folder) { Id = restObject?.Id })
                            : null;

            return restFolder;
        }
    }
}
