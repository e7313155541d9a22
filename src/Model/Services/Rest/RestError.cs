/*
 * Holds one REST error: a code string, server error code and message.
 */
namespace Workstation.Model.Services.Rest
{
    public class RestError
    {
        public string Code { get; set; }

        public RestIServerErrorCode IServerCode { get; set; }
        public string Message { get; set; }
    }
}
