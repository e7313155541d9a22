/*
 * Turns raw strings and exceptions into WorkstationResponse objects. The Exception overload
 * dispatches on runtime type to the onetier or web-exception overload, and otherwise wraps the
 * message as JSON with an error field and IsSuccess false. UnknownResponse is built once through
 * that same error path and cached.
 */
using System;
using Newtonsoft.Json;
using Workstation.Model.Exceptions;
using Workstation.Model.Services.Rest;
using Workstation.Utils;
using Workstation_Integration;

namespace Workstation.ViewModel.Utils
{
    public static class WorkstationResponseHelpers
    {
        private const string SDK_E_PROMPT_DATE_TIME = "-2147205027";
        private static WorkstationResponse _unknownResponse;
        public static WorkstationResponse CreateResponse(string response)
        {
            return new WorkstationResponse(response);
        }

        public static WorkstationResponse CreateResponse(Exception ex)
        {
            // IOnetierException is tested first, so an exception that also derives from
            // WorkstationWebException takes the onetier path.
            if (ex is IOnetierException)
            {
                return CreateResponse(ex as IOnetierException);
            }

            if (ex is WorkstationWebException)
            {
                return CreateResponse(ex as WorkstationWebException);
            }

            return CreateErrorResponse(ex.Message);
        }

        public static WorkstationResponse CreateResponse(WorkstationWebException ex)
        {
            string errorMessageContent;
            // Application errors leave the code out of the JSON; any other RestCode is included,
            // so message "Timeout" gives an error field of "Timeout" plus a code field holding
            // RestCode. Code on the response is the numeric ex.Code, separate from RestCode.
            if (Equals(ex.RestCode, RestErrorConstants.ERR_APPLICATION))
            {
                errorMessageContent = JsonConvert.SerializeObject(new { error = ex.Message });
            }
            else
            {
                errorMessageContent = JsonConvert.SerializeObject(new { error = ex.Message, code = ex.RestCode });
            }

            return new WorkstationResponse(errorMessageContent)
            {
                IsSuccess = Equals(ex.RestCode, SDK_E_PROMPT_DATE_TIME), //Show the custom message when the error code is SDK_E_PROMPT_DATE_TIME 
                Code = (int)ex.Code
            };
        }

        public static WorkstationResponse CreateResponse(IOnetierException onetierException)
        {
            return new WorkstationResponse(onetierException.ErrorCode);
        }

        private static WorkstationResponse CreateErrorResponse(string message)
        {
            return new WorkstationResponse(JsonConvert.SerializeObject(new { error = message }))
            {
                IsSuccess = false
            };
        }

        /// <summary>
        /// Every later read returns the same cached object, so changes to its properties are seen
        /// by all callers.
        /// </summary>
        public static WorkstationResponse UnknownResponse => _unknownResponse ?? (_unknownResponse = CreateUnknownResponse());

        private static WorkstationResponse CreateUnknownResponse()
        {
            return CreateErrorResponse(Constants.UNKNOWN);

        }
    }
}
