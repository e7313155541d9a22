/*
 * Copies an HttpRequestMessage so that it can be sent again, and tests whether its body is JSON.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace Workstation.Utils.Extensions
{
    public static class HttpRequestMessageExtensions
    {
        private const string JSON_MEDIA_TYPE = "application/json";

        public static async Task<HttpRequestMessage> Clone(this HttpRequestMessage request)
        {
            // Content is cloned through the HttpContent table, so null or unlisted content leaves
            // the clone without a body. Properties and request headers are copied afterwards, the
            // headers without validation.
            var clone = new HttpRequestMessage(request.Method, request.RequestUri)
            {
                Content = await request.Content.Clone(),
                Version = request.Version
            };
            foreach (var prop in request.Properties)
            {
                clone.Properties.Add(prop);
            }

            foreach (var header in request.Headers)
            {
                clone.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            return clone;
        }

        public static bool IsJsonMediaType(this HttpRequestMessage requestMessage)
        {
            // This is an exact, case-sensitive match on the media type alone, so charset
            // parameters do not affect the result.
            return requestMessage?.Content?.GetMediaType() == JSON_MEDIA_TYPE;
        }
    }
}
