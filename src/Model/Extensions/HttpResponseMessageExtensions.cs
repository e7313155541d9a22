/*
 * Turns HTTP responses into typed results and error objects. GetInstance chooses a path from the
 * requested type: raw bytes, a made-up success status, the body as a string, or the body handed to
 * Deserialize. The outer Deserialize wraps the inner one, so any failure gets environment and
 * project details attached, is logged at debug level and is rethrown. The inner Deserialize either
 * stores the body unparsed in a JSON-data holder, with a total count for paged results, or parses
 * it with Json.NET. TryGetErrorFromContent turns an error body into a RestError and treats HTML
 * content separately.
 */
using Common.Logging;
using Newtonsoft.Json;
using System;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Model.Exceptions;
using Workstation.Model.Services.Rest;
using Workstation.Utils;
using Workstation.Utils.Extensions;

namespace Workstation.Model.Extensions
{
    public static class HttpResponseMessageExtensions
    {
        /// <summary>
        /// This response header carries the total item count for paged results and is parsed into
        /// the Size of a pagination holder.
        /// </summary>
        const string PAGINATION_SIZE_HEADER_NAME = "x-evrelor-total-count";
        const string HTML_MEDIA_TYPE = "text/html";
        static ILog _logger = LogManager.GetLogger(typeof(HttpResponseMessageExtensions).FullName);

        public static async Task<T> GetInstance<T>(this System.Net.Http.HttpResponseMessage responseMessage, EnvironmentDTO envDTO = null, ProjectDTO projectDTO = null, params JsonConverter[] converters)
        {
            if (typeof(T) == typeof(byte[]))
            {
                return (T)(object)await responseMessage.Content.ReadAsByteArrayAsync();
            }
            else if (typeof(T) == typeof(RestStatusResponse) && responseMessage.IsSuccessStatusCode)
            {
                // Only a successful response gets this fixed status. A failed response asked for
                // as RestStatusResponse goes to the else branch, where the server's own body is
                // parsed.
                return (T)(object)new RestStatusResponse
                {
                    Status = RestStatus.Success,
                    Message = "The operation was successful"
                };
            }
            else
            {
                var responseString = String.Empty;
                var responseHeader = responseMessage.Headers;

                // With no content the body stays empty. A string request then returns an empty
                // string, and any other type goes to Deserialize with an empty body.
                if (responseMessage.Content != null)
                    responseString = await responseMessage.Content?.ReadAsStringAsync();
                if (typeof(T) == typeof(String))
                    return (T)(Object)responseString;
                return Deserialize<T>(responseString, envDTO, projectDTO, responseHeader, converters);
            }
        }

        static T Deserialize<T>(string responseBody, EnvironmentDTO envDTO, ProjectDTO projectDTO, HttpResponseHeaders responseHeader, params JsonConverter[] converters)
        {
            try
            {
                return Deserialize<T>(responseBody, responseHeader, converters);
            }
            catch (Exception exc)
            {
                exc.AddExceptionDetails(envDTO, projectDTO);
                _logger.Debug($"An error occurred while de-serializing the object: {exc.Data[ExceptionsConstants.OBJECT_DETAILS]} from project: {exc.Data[ExceptionsConstants.PROJECT_NAME]} with message: {exc.Message} and response: {responseBody}");
                // A bare throw rethrows with the original stack trace, now carrying the details
                // added to exc.Data.
                throw;
            }
        }

        static T Deserialize<T>(string responseBody, HttpResponseHeaders responseHeader, params JsonConverter[] converters)
        {
            Type outputType = typeof(T);

            // The match comes from looking up the interface by its simple name on T. The
            // pagination case is tested first, so a type that implements both interfaces also gets
            // its Size set.
            if (outputType is IPaginationJsonDataDTO || outputType.GetInterface("IPaginationJsonDataDTO") != null)
            {
                if (responseHeader is null)
                    throw new WorkstationWebException("Could not get response header info ");

                // Activator.CreateInstance needs T to have a public parameterless constructor. The
                // body is kept as text after escape-character cleanup and is not parsed here.
                var jsonData = Activator.CreateInstance(outputType) as IPaginationJsonDataDTO;
                jsonData.Data = responseBody.ReplaceInvalidJsonEscapeChars();

                int totalItems = 0;
                // If the header is missing or not a number, TryParse leaves totalItems at 0. For
                // example, a header value of "125" gives Size 125, while no header gives 0.
                int.TryParse(responseHeader.TryGetValue(PAGINATION_SIZE_HEADER_NAME), out totalItems);
                jsonData.Size = totalItems;
                return (T)jsonData;
            }
            else if (outputType is IJsonDataDTO || outputType.GetInterface("IJsonDataDTO") != null)
            {
                var jsonData = Activator.CreateInstance(outputType) as IJsonDataDTO;
                jsonData.Data = responseBody.ReplaceInvalidJsonEscapeChars();
                return (T)jsonData;
            }
            else
            {
                return JsonConvert.DeserializeObject<T>(responseBody, converters);
            }
        }

        public static async Task<RestError> TryGetErrorFromContent(this System.Net.Http.HttpResponseMessage message, string responseContent = null)
        {
            RestError restError = null;

            if (message.Content != null)
            {
                var mediaType = message.Content.Headers?.ContentType?.MediaType;

                // An HTML body is never parsed as JSON. It becomes an error only when the status
                // is successful, so an HTML page returned with a failing status gives null.
                if (HTML_MEDIA_TYPE == mediaType )
                {
                    if(message.IsSuccessStatusCode)
                    {
                        _logger.Debug(str => str($"Response from {message.RequestMessage.RequestUri}is an HTML File with content"));
                        restError = new RestError
                        {
                            Code = "Unexpected HTML response",
                            IServerCode = RestIServerErrorCode.UNEXPECTED_HTML_RESPONSE,
                            Message = "The server returned and unexpected response"
                        };
                    }
                }
                else
                {
                    //Try to deserialize error message
                    try
                    {
                        // A caller that has already read the body passes it in as responseContent,
                        // which avoids reading the content a second time.
                        if (message.Content != null && responseContent == null)
                            responseContent = await message.Content.ReadAsStringAsync();

                        restError = JsonConvert.DeserializeObject<RestError>(responseContent);
                    }
                    catch (Exception exc)
                    {
                        // Parse failures are logged and swallowed, and the method returns null.
                        _logger.Debug(str => str($"Error response is not a json string message{responseContent}"), exc);
                    }
                }
            }

            return restError;
        }

        public static bool IsHTMLMediaType(this System.Net.Http.HttpResponseMessage responseMessage)
        {
            // A null response or null content compares as not HTML instead of throwing.
            return responseMessage?.Content?.GetMediaType() == HTML_MEDIA_TYPE;
        }
    }
}
