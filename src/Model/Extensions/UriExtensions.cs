/*
 * Builds an HttpRequestMessage for a URI with a method, an optional body, an optional Accept value
 * and optional extra headers; the request is returned without being sent.
 */
using System;
using System.Collections.Specialized;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Workstation.Model.Extensions
{
    public static class UriExtensions
    {
        public static HttpRequestMessage GetHttpRequestMessage(this Uri requestUri, HttpMethod method, HttpContent content = null, NameValueCollection additionalHeaders = null, MediaTypeWithQualityHeaderValue acceptableMediaType = null)
        {
            HttpRequestMessage request = new HttpRequestMessage() { Method = method, RequestUri = requestUri };
            
            if (content != null)
            {
                request.Content = content;
            }

            if (acceptableMediaType != null)
            {
                // Appends to any Accept values already present rather than replacing them.
                request.Headers.Accept.Add(acceptableMediaType);
            }

            if (additionalHeaders != null)
            {
                //Add any additional headers
                foreach (string key in additionalHeaders.AllKeys)
                {
                    // Every value stored under a key is sent. Request headers reject content
                    // header names such as Content-Type with InvalidOperationException.
                    request.Headers.Add(key, additionalHeaders.GetValues(key));
                }
            }

            return request;
        }
    }
}
