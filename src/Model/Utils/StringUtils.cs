/*
 * Joins path parts with Constants.JOINTOKEN and collapses doubled quotes, e.g. a""b becomes a"b; a
 * null list or a blank string gives an empty string.
 */
using System.Collections.Generic;
using Workstation.Utils;

namespace Workstation.Model.Utils
{
    public static class StringUtils
    {
        #region Methods

        public static string GetAppendedObjectLocation(List<string> pathList)
        {
            return (pathList != null) ? string.Join(Constants.JOINTOKEN, pathList) : string.Empty;
        }

        public static string RemoveExtraDoubleQuotes(this string textInput)
        {
            return !string.IsNullOrWhiteSpace(textInput) ? textInput.Replace("\"\"", "\"") : string.Empty;
        }
        #endregion
    }
}
