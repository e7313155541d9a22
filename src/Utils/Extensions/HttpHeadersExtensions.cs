/*
 * Null-tolerant header lookups. TryGetValues wraps the out-parameter form and returns null when
 * either the header or the collection is absent, and TryGetValue takes the first of those values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;

namespace Workstation.Utils.Extensions
{
    public static class HttpHeadersExtensions
    {
        public static string TryGetValue(this HttpHeaders header, string headerName)
        {
            // get value of the target header
            IEnumerable<string> cookies = header.TryGetValues(headerName);
            // Later values of a repeated header are ignored.
            return cookies?.FirstOrDefault();
        }

        public static IEnumerable<string> TryGetValues(this HttpHeaders header, string headerName)
        {
            // get value of the target header
            IEnumerable<string> values = null;
            header?.TryGetValues(headerName, out values);
            return values;
        }
    }
}
