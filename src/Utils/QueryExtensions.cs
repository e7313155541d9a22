namespace Workstation.Utils
{
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;

    public static class QueryExtensions
    {
        /// <summary>
        /// Converts the NameValueCollection query dictionary into a string WITHOUT a leading '?'.
        /// Parameters are properly encoded for URI transmission.
        /// </summary>
        public static string ToQueryString(this NameValueCollection parameters)
        {
            if (parameters != null)
            {
                // A key with several values yields one pair per value, so "a" holding 1 and 2
                // becomes "a=1&a=2". A null key, from Add(null, ...), reaches EscapeDataString and
                // throws.
                var queryString = parameters.AllKeys
                    .SelectMany(key => parameters.GetValues(key),
                        (key, value) => $"{ System.Uri.EscapeDataString(key) }={ System.Uri.EscapeDataString(value) }")
                    .ToArray();

                return string.Join("&", queryString);
            }
            // A null collection yields an empty string rather than an exception; an empty
            // collection also yields an empty string through the join.
            return string.Empty;
        }

        /// <summary>
        /// Converts the IEnumerable Key/Value parameter paris into a string WITHOUT a leading '?'.
        /// Parameters are properly encoded for URI transmission.
        /// </summary>
        public static string ToQueryString(this IEnumerable<KeyValuePair<string, string>> parameters)
        {
            if (parameters != null)
            {
                // Pairs keep their enumeration order, and a repeated key is emitted once per pair.
                // A null key or value throws in EscapeDataString.
                var queryString = parameters
                    .Select(p => $"{ System.Uri.EscapeDataString(p.Key) }={ System.Uri.EscapeDataString(p.Value) }")
                    .ToArray();

                return string.Join("&", queryString);
            }
            return string.Empty;
        }
    }
}
