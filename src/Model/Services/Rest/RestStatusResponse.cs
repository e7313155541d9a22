using System.Linq;

namespace Workstation.Model.Services.Rest
{
    public class RestStatusResponse
    {
        public RestStatus Status { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Reduces a bulk result to a single status, for example two failures with messages "a" and
        /// "b" give Error with message "a b".
        /// </summary>
        public static explicit operator RestStatusResponse(RestStatusBulkResponse v)
        {
            RestStatusResponse restStatusResponse = new RestStatusResponse();
            restStatusResponse.Status = v.Status;
            // Message stays null unless the status is Error and at least one failed element
            // exists; a null FailedElements throws here when the status is Error.
            if (v.Status == RestStatus.Error && v.FailedElements.Length > 0)
            {
                restStatusResponse.Message = string.Join(" ", v.FailedElements.Select(e => e.Message).ToArray());
            }

            return restStatusResponse;
        }
    }
}
