/*
 * Turns escaped single quotes, which JSON does not allow, back into plain quotes.
 */
using System;
using System.Text.RegularExpressions;
using static System.Text.RegularExpressions.RegexOptions;

namespace Workstation.Model.Extensions
{
    public static class StringExtensions
    {
        public static string ReplaceInvalidJsonEscapeChars(this string source)
        {
            if (!String.IsNullOrWhiteSpace(source) && source.Contains(@"\'"))
            {
                // Only a quote preceded by an odd run of backslashes is unescaped. One backslash
                // is removed, three become two, and two are left alone because they escape each
                // other.
                return Regex.Replace(source, @"(?<!\\)((\\\\)*)\\\'", "$1\'", None, TimeSpan.FromSeconds(600));
            }

            return source;
        }
    }
}
