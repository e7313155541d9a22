/*
 * Changes the certification status of server objects through the API service and broadcasts a
 * DataObjectOperation on the messenger so views can refresh. The single-object path updates the
 * object in place and reports failure through an error popup and a false result. The batch path
 * calls the server once per object and asks the user after each failure whether to skip or stop.
 * It then sends one notification that holds only the objects that succeeded.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Threading.Tasks;
using Workstation.Model.DTO;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Exceptions;
using Workstation.Model.Services;
using System.Linq;
using Workstation.Utils;
using System.Collections.Generic;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Utils;
using Workstation.Model.Domain;
using Workstation.ViewModel.Classes;
using Workstation.Model.Services.Rest;
using Workstation.Model.Services.RestServer;
using Workstation.ViewModel.Extensions;

namespace Workstation.ViewModel.Services.Operations
{
    /// <summary>
    /// Handle the certify REST object operation.
    /// </summary>
    public class CertifyRestObjectService : ICertifyRestObjectService
    {
        /// <summary>
        /// Carries the DataObjectOperation notifications and is also handed to the error popups so
        /// they open on the window named by the token.
        /// </summary>
        private readonly IMessenger _messenger;
        private readonly IAPIDataServiceActions _apiServiceActions;

        public CertifyRestObjectService(IMessenger messenger, IAPIDataServiceActions apiServiceActions)
        {
            this._messenger = messenger;
            this._apiServiceActions = apiServiceActions;
        }

        /// <summary>
        /// Returns true once the server call succeeds and the notification is sent. On any
        /// exception it shows an error popup for the given window and returns false instead of
        /// rethrowing.
        /// </summary>
        public async Task<bool> CertifyRestObject(RestObject restObject, bool willBeCertified, string windowToken = null)
        {
            try
            {
                RestProject restProject = restObject?.Project;
                // Snapshot built from the DTO before the server call, so the notification's
                // SourceList keeps the pre-change state while restObject itself is overwritten
                // below.
                var oldRestObject = EVRELORDataObjectHelper.Create(restObject.EVRELORObjectDTO, restProject, restObject.ParentDataObject);

                //1. Start to change the status
                EVRELORObjectDTO result = await _apiServiceActions.CertifyEVRELORObject(restProject?.EnvironmentDTO, restProject?.ProjectDTO, restObject?.EVRELORObjectDTO, willBeCertified);
                // The caller's object is mutated in place, so anything holding this reference sees
                // the new certification state at once.
                restObject.EVRELORObjectDTO = result;
                //2. Send notification for UI refreshing purpose.
                var operation = new DataObjectOperation(willBeCertified ? WorkStationObjectAction.Certify : WorkStationObjectAction.Decertify)
                {
                    SourceList = new List<IWorkstationObject>() { oldRestObject},
                    TargetList = new List<IWorkstationObject> { restObject },
                    ExpectedSmartFolder = restObject.ValidSmartFolder(),
                    ExpectedParentBrowsingNode = restObject.ParentDataObject
                };
                // Sent with an empty token, so it reaches recipients registered for
                // DataObjectOperation under that token.
                _messenger.Send<DataObjectOperation>(operation, string.Empty);
                return true;
            }
            catch (WorkstationWebException ex)
            {
                var message = string.Format(Constants.CHANGE_CERTIFICATION_FAILED, restObject?.Name);
                //Special handle with no privilege issue.
                if (ex.Code == Model.Services.Rest.RestIServerErrorCode.INSUFFICIENT_PRIVILEGE_CERTIFY)
                {
                    // Wraps the original error as the inner exception so the popup can show the
                    // dedicated privilege message instead of the raw server text.
                    WorkstationWebException exception = new WorkstationWebException(Constants.INSUFFICIENT_CERTIFICATION_PRIVILEGE, ex);
                    MessageBoxHelpers.PopupErrorMessage(exception, message, windowToken, _messenger);
                }
                else
                {
                    MessageBoxHelpers.PopupErrorMessage(ex, message, windowToken, _messenger);
                }
                return false;
            }
            catch (Exception ex)
            {
                var message = string.Format(Constants.CHANGE_CERTIFICATION_FAILED, restObject?.Name);
                MessageBoxHelpers.PopupErrorMessage(ex, message, windowToken, _messenger);
                return false;
            }
        }

        /// <summary>
        /// Certify the batch of objects
        /// </summary>
        /// <param name="objectsToChange">The objects whose certification changes.</param>
        /// <param name="willBeCertified">Whether the objects become certified.</param>
        /// <param name="windowToken">The token of the window showing error messages.</param>
        public async Task CertifyRestObjects(IEnumerable<IWorkstationObject> objectsToChange, bool willBeCertified, string windowToken)
        {
            // An empty input returns before any notification is sent.
            if (objectsToChange.IsEmpty())
            {
                return;
            }

            List<IWorkstationObject> originalObjects = new List<IWorkstationObject>();
            List<IWorkstationObject> newObjects = new List<IWorkstationObject>();
            // Used only to pick the popup buttons. Identity is compared by UniqueId, not by
            // reference.
            var lastObject = objectsToChange.LastOrDefault();

            foreach (IWorkstationObject workstationObject in objectsToChange)
            {
                try
                {
                    // Unlike the single-object path, the input object is left untouched. A fresh
                    // object is built from the server result and the original is kept as the
                    // source.
                    RestObject restObject = workstationObject as RestObject;
                    RestProject restProject = restObject?.Project;
                    var result = await _apiServiceActions.CertifyEVRELORObject(restProject?.EnvironmentDTO, restProject?.ProjectDTO, restObject?.EVRELORObjectDTO, willBeCertified);
                    //Update the object's certified status.
                    RestObject updatedObejct = EVRELORDataObjectHelper.Create(result, restProject, restObject?.ParentDataObject);

                    originalObjects.Add(restObject);
                    newObjects.Add(updatedObejct);
                }
                catch (Exception ex)
                {
                    var message = string.Format(Constants.CHANGE_CERTIFICATION_FAILED, workstationObject?.Name);

                    // The last object gets ExitOperation because there is nothing left to skip to.
                    // Any earlier object offers SkipStop.
                    var button = workstationObject?.UniqueId == lastObject?.UniqueId ? WorkstationMessageBoxButton.ExitOperation : WorkstationMessageBoxButton.SkipStop;
                    // Turns the callback-based popup into something awaitable, so the loop pauses
                    // until the user answers.
                    var callBackTask = new TaskCompletionSource<WorkstationMessageBoxResult>();
                    MessageBoxHelpers.PopupErrorMessage(result => callBackTask.TrySetResult(result),
                        message, button, ex.Message, windowToken, _messenger);
                    var popResult = await callBackTask.Task;
                    //If user select to skip, then do nothing and continue the left objects
                    if (popResult == WorkstationMessageBoxResult.Skip)
                    {
                        continue;
                    }
                    else
                    {
                        // Any answer other than Skip ends the loop. Objects already processed are
                        // still reported below.
                        break;
                    }
                }
            }
            //2. Send notification for UI refreshing purpose.
            var operation = new DataObjectOperation(willBeCertified ? WorkStationObjectAction.Certify : WorkStationObjectAction.Decertify)
            {
                SourceList = originalObjects,
                TargetList = newObjects
            };
            // Example: with three objects where the second fails, Skip gives lists of objects 1
            // and 3, while Stop gives lists of object 1 only.
            _messenger.Send<DataObjectOperation>(operation, string.Empty);

        }
    }
}
