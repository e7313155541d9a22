using System.Collections.Generic;
using Workstation.Utils;

namespace Workstation.i18N
{
    /// <summary>
    /// Defines some special keys for which receive translations.
    /// </summary>
    public static class TranslatedKeys
    {
        private const string DECORATE_PREFIX = "ww_";

        /// <summary>
        /// Decorate the key by prepending a unique string ("ww_").
        /// </summary>
        /// <param name="resourceKey">The key.</param>
        /// <returns>Decorated key.</returns>
        public static string GetDecoratedKey(string resourceKey)
        {
            // Lower-casing makes "Save" and "SAVE" both become "ww_save"; null or empty input
            // comes back as given, without the prefix.
            return resourceKey.IsNullOrEmpty() ? resourceKey : DECORATE_PREFIX + resourceKey.ToLower();
        }

        /// <summary>
        /// Decorate the key by prepending a unique string ("ww_").
        /// </summary>
        /// <param name="resourceKey">The key.</param>
        /// <returns>Decorated key.</returns>
        public static string GetDefaultDecoratedKey(string resourceKey)
        {
            // Produces exactly the same result as GetDecoratedKey.
            return resourceKey.IsNullOrEmpty() ? resourceKey : DECORATE_PREFIX + resourceKey.ToLower();
        }

        /// <summary>
        /// Return the original resource key from the given <paramref name="decoratedKey"/>.
        /// </summary>
        /// <param name="decoratedKey">The decorated key.</param>
        /// <returns>The resource key, with a leading "ww_" removed, or an empty collection if parameter is null or empty.</returns>
        public static List<string> GetResourceKeys(string decoratedKey)
        {
            var result = new List<string>();
            if (decoratedKey.IsNullOrEmpty())
                return result;
            var key = decoratedKey;
            // The match is case-sensitive and ordinal only for the exact lower-case prefix, so a
            // key starting with "WW_" keeps its prefix.
            if (decoratedKey.StartsWith(DECORATE_PREFIX))
            {
                // 3 is the length of DECORATE_PREFIX; "ww_save" yields "save". The lower-casing
                // from decoration is not undone.
                key = decoratedKey.Substring(3);
            }
            // The list always holds exactly one key for non-empty input.
            result.Add(key);
            
            return result;
        }
    }
}
