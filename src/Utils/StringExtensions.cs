/*
 * String helpers for middle truncation, URI construction and validation, email checks, orderings
 * that can compare embedded numbers by value, color parsing, deriving GUIDs from text, and
 * checking that a relative path stays inside the application folder. The members are static and
 * share only read-only state: one email validator, the truncation divider and a compiled digit
 * regex.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Collections.Specialized;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Media;
using Workstation.ViewModel.Enums;
using Workstation.Utils.WebHandlers;

namespace Workstation.Utils
{
    public static class StringExtensions
    {
        /// <summary>
        /// One shared validator instance serves every IsValidEmail call.
        /// </summary>
        private static EmailAddressAttribute _emailValidator = new EmailAddressAttribute();
        private const string TRUNCATE_DIVIDER = "...";
        /// <summary>
        /// Matches each run of digits; in .NET, \d also matches non-ASCII Unicode digits.
        /// </summary>
        static readonly Regex integerMatch = new Regex(@"\d+", RegexOptions.Compiled);

        public static string TruncateString(this string sourceString)
        {
            // Uses a default maximum of 25 characters.
            return sourceString.TruncateString(25);
        }

        public static int GetMinTruncateLength()
        {
            // The divider plus at least one character on each side: 3 + 2 = 5.
            return TRUNCATE_DIVIDER.Length + 2;
        }

        public static string TruncateString(this string sourceString, int maxLength)
        {
            // Strings that already fit are returned before maxLength is validated, so a too-small
            // maxLength throws only when truncation is actually needed.
            if (string.IsNullOrEmpty(sourceString) || sourceString.Length <= maxLength)
            {
                return sourceString;
            }

            var minTruncateLength = GetMinTruncateLength();

            if (maxLength < minTruncateLength)
            {
                throw new ArgumentException(
                    string.Format("Maximum length for truncation should be at least {0}", minTruncateLength));
            }

            // Keeps about the first two thirds and the tail: for maxLength 25, titleLength =
            // ceil(50 / 3) - 3 = 14 and the tail gets 25 - 3 - 14 = 8, giving 14 + 3 + 8 = 25
            // characters. At maxLength 5 each side gets one character.
            var titleLength = (int)Math.Ceiling((maxLength * 2) / 3.0) - TRUNCATE_DIVIDER.Length;
            var nameLenegth = maxLength - TRUNCATE_DIVIDER.Length - titleLength;
            return string.Format("{0}{1}{2}", sourceString.Substring(0, titleLength), TRUNCATE_DIVIDER,
                sourceString.Substring(sourceString.Length - nameLenegth));
        }

        /// <summary>
        /// pathValues fill the {0}, {1} placeholders of pathBase through string.Format before the
        /// path is appended to the server URL.
        /// </summary>
        public static Uri ToURI(this string serverUrl, string pathBase, NameValueCollection queryStringParameters = null,
            params object[] pathValues)
        {
            var queryString = queryStringParameters.ToQueryString();

            return GenerateURI(serverUrl, pathBase, queryString, pathValues);
        }

        /// <summary>
        /// Does the same as the overload above but takes key/value pairs, and its query parameters
        /// come before pathBase in the argument list.
        /// </summary>
        public static Uri ToURI(this string serverUrl, IEnumerable<KeyValuePair<string, string>> queryStringParameters,
            string pathBase,
            params object[] pathValues)
        {
            var queryString = queryStringParameters.ToQueryString();

            return GenerateURI(serverUrl, pathBase, queryString, pathValues);
        }

        private static Uri GenerateURI(string serverUrl, string pathBase, string queryString, object[] pathValues)
        {
            UriBuilder builder = null;

            if (string.IsNullOrWhiteSpace(serverUrl))
            {
                builder = new UriBuilder();
            }
            else
            {
                builder = new UriBuilder(serverUrl);
            }
            // The formatted path is appended to any path already in serverUrl; the next line
            // collapses the double slash that forms when both sides supply one, so /api/ plus
            // /items becomes /api/items.
            builder.Path += string.Format(pathBase, pathValues);
            builder.Path = builder.Path.Replace("//", "/");
            // UriBuilder.Query returns the existing query with its leading '?', which Substring(1)
            // strips before joining with '&': a server URL ending ?a=1 plus b=2 gives ?a=1&b=2.
            if (!string.IsNullOrEmpty(builder.Query))
            {
                builder.Query = string.Format("{0}&{1}", builder.Query.Substring(1), queryString);
            }
            else
            {
                builder.Query = queryString;
            }

            return builder.Uri;
        }

        /// <summary>
        /// Accepts only absolute URIs whose scheme is http, https or the scheme named by
        /// LocalSchemeHandlerFactory; relative paths and schemes such as file or ftp return false.
        /// </summary>
        public static bool IsValidUri(this string uriString)
        {
            return Uri.TryCreate(uriString, UriKind.Absolute, out var result)
                && (result.Scheme == Uri.UriSchemeHttp || result.Scheme == Uri.UriSchemeHttps || result.Scheme == LocalSchemeHandlerFactory.SchemeName);
        }

        public static bool IsValidRelativeUri(this string uriString)
        {
            // Null or empty text fails before the well-formedness check, which then rejects
            // unescaped characters such as spaces.
            return !uriString.IsNullOrEmpty() && Uri.IsWellFormedUriString(uriString, UriKind.Relative);
        }

        public static bool IsValidEmail(this string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return false;
            }
            return _emailValidator.IsValid(email);
        }

        /// <summary>
        /// Null sorts before any string. With intSensitive set and digits on both sides, copies
        /// with each digit run left-padded to eight characters are compared first, so file2 sorts
        /// before file10 (file00000002 &lt; file00000010); otherwise the plain culture-sensitive
        /// CompareTo decides.
        /// </summary>
        public static int CompareToString(this string firstString, string secondString, bool intSensitive = false)
        {
            if (firstString == secondString)
            {
                return 0;
            }

            if (firstString == null)
            {
                return -1;
            }

            if (secondString == null)
            {
                return 1;
            }

            if (intSensitive && firstString.hasDigits() && secondString.hasDigits())
            {
                string firstStringPadded = PadEachIntegerLeft(firstString, 8);
                string secondStringPadded = PadEachIntegerLeft(secondString, 8);
                // Padded forms can tie while the originals differ, for example a1 and a01 both
                // become a00000001; the plain comparison below then breaks the tie.
                int padResult = firstStringPadded.CompareTo(secondStringPadded);
                if (padResult != 0)
                {
                    return padResult;
                }
            }


            return firstString.CompareTo(secondString);
        }

        private static bool hasDigits(this string str)
        {
            foreach (char c in str)
            {
                if (c >= '0' && c <= '9')
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// PadLeft only widens, so digit runs of eight or more characters are left as they are.
        /// </summary>
        private static string PadEachIntegerLeft(string source, int width, char paddingChar = '0')
        {
            return integerMatch.Replace(source, (m) => m.Value.PadLeft(width, paddingChar));
        }

        /// <summary>
        /// Two non-integers, including nulls, compare as equal; a non-integer sorts before an
        /// integer; for two integers a lower or equal number on the left returns -1.
        /// </summary>
        public static int CompareAsInt(this string firstString, string secondString)
        {
            if (firstString == secondString)
            {
                return 0;
            }

            int intFirstString, intSecondString;
            bool isFirstInt = int.TryParse(firstString, out intFirstString);
            bool isSecondInt = int.TryParse(secondString, out intSecondString);

            if (!isFirstInt && !isSecondInt)
            {
                //both are not int
                return 0;
            }

            if (!isFirstInt)
            {
                return -1;
            }

            if (!isSecondInt)
            {
                return 1;
            }

            if (intFirstString <= intSecondString)
            {
                return -1;
            }

            return 1;
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// Blank names come back unchanged; otherwise the directory part and the last extension are
        /// dropped, so C:\data\report.v2.csv becomes report.v2.
        /// </summary>
        public static string GetFileNameWithoutExtension(this string fileName)
        {
            if (fileName.IsNullOrWhiteSpace())
            {
                return fileName;
            }
            else
            {
                return Path.GetFileNameWithoutExtension(fileName);
            }
        }

        public static bool Contains(this string source, string toCheck, StringComparison option)
        {
            // source?.IndexOf() >= 0 covers empty string (keyword), source empty string, and source null as a result of return false cases
            return source?.IndexOf(toCheck, option) >= 0;
        }

        /// <summary>
        /// An empty keyword matches any source, even null; otherwise the CaseSensitive flag selects
        /// ordinal matching, and without it ordinal ignore-case matching is used.
        /// </summary>
        public static bool Contains(this string source, string keyWord, SearchOptions searchOptions)
        {
            // Doesn't check if source is empty
            if (string.IsNullOrEmpty(keyWord))
            {
                return true;
            }

            if (!string.IsNullOrEmpty(source))
            {
                if (searchOptions.HasFlag(SearchOptions.CaseSensitive))
                {
                    return source.Contains(keyWord, StringComparison.Ordinal);
                }
                else
                {
                    return source.Contains(keyWord, StringComparison.OrdinalIgnoreCase);
                }
            }

            return false;
        }

        public static void EnsureValidId(this string id, string propertyName)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentException(Constants.INVALID_ID_PROVIDED, propertyName);
            }
        }

        /// <summary>
        /// Ex. #FFFFFFFF, 0xFFFFFFFF
        /// </summary>
        /// <param name="rgbString"></param>
        /// <param name="throwException"></param>
        /// <returns></returns>
        public static Color ToColor(this string rgbString, bool throwException = false)
        {
            // Stays 0, which is black once alpha is applied, for blank or unparsable input when
            // throwException is false. Only the low three bytes reach the color, so on
            // little-endian machines 0x80FF0000 gives opaque red: any alpha byte in the input is
            // replaced by 0xFF.
            int rgbValue = 0;
            if (!string.IsNullOrWhiteSpace(rgbString))
            {
                if (rgbString.StartsWith("#"))
                {
                    // Rewrites #RRGGBB into the 0x form, which Convert.ToInt32 with base 16
                    // accepts.
                    rgbString = rgbString.Replace("#", "0x");
                }
                try
                {
                    if (rgbString.StartsWith("0x"))
                    {
                        rgbValue = Convert.ToInt32(rgbString, 16);
                    }
                    else
                    {
                        // Text without a 0x prefix is tried first as a decimal integer, then by
                        // ColorConverter, for example "Red"; only the ColorConverter path keeps
                        // the parsed alpha.
                        if(!int.TryParse(rgbString, out rgbValue))
                        {
                            return (Color)ColorConverter.ConvertFromString(rgbString);
                        }
                    }
                }
                catch
                {
                    // Parse errors are swallowed unless throwException is set, in which case the
                    // original exception is rethrown.
                    if (throwException)
                    {
                        throw;
                    }
                }
            }
            else
            {
                if (throwException)
                {
                    throw new ArgumentNullException();
                }
            }

            // apply opacity = 100%
            return Color.FromArgb(0xFF,
                BitConverter.GetBytes(rgbValue)[2],
                BitConverter.GetBytes(rgbValue)[1],
                BitConverter.GetBytes(rgbValue)[0]);
        }


        /// <summary>
        /// Derives a GUID string from text, so equal input gives an equal GUID. Each byte of the
        /// MD5 hash of the UTF-8 bytes is formatted with Constants.HexStringFormat; the Guid
        /// constructor needs the joined text to be 32 hex digits, which holds when that format
        /// yields two digits per byte. The result is lower-case, in hyphenated 8-4-4-4-12 form.
        /// </summary>
        public static string ToGuidWithMd5Hash(this string source)
        {
            if (String.IsNullOrWhiteSpace(source))
            {
                throw new ArgumentException(Constants.INVALID_ID_PROVIDED);
            }

            using (var md5 = MD5.Create())
            {
                byte[] data = UTF8Encoding.UTF8.GetBytes(source);
                byte[] blockHash = md5.ComputeHash(data);
                StringBuilder sb = new StringBuilder();
                foreach (byte bitHash in blockHash)
                {
                    sb.Append(bitHash.ToString(Constants.HexStringFormat));
                }

                Guid g = new Guid(sb.ToString());

                return g.ToString();
            }
        }

        /// <summary>
        /// Check if the path to a file it's included in current app package
        /// 
        /// Example CheckPathInPackage("./dataSetDesigner.html", 0) 
        /// </summary>
        /// <param name="path"> 
        /// path local for the file 
        /// </param>
        /// <param name="packageLevel"> 
        /// package level that is used to increase security , by default is 0
        /// </param>
        /// <returns>
        /// path.StartWiths()== true => it is included in package
        /// otherwise =>  file is outside of app package
        /// </returns>
        public static bool CheckPathInPackage(this string path, ushort packageLevel = 0)
        {
            // depth should be less or equal to 5 increased security
            if (packageLevel > 5 )
            {
                // Levels above 5 are capped, so at most five extra directory names are inserted.
                packageLevel = 5;
            }
            string tempPath = AssemblyUtilities.AssemblyDirectory;
            string secret = string.Empty;
            //generate a secrete string to increase security
            if (packageLevel >= 0)
            {
                // Builds packageLevel random eight-character directory names joined by '/', such
                // as aaaaaaaa/bbbbbbbb for level 2. Putting them in front of path lets it climb
                // that many levels with .. and still land inside the app folder: ../../x.html
                // under two such levels resolves back to the folder itself.
                string[] tempValue = new string[packageLevel];
                for (ushort i = 0; i < packageLevel; i++)
                {
                    tempValue[i] = Guid.NewGuid().ToString("N").Substring(0,8);
                }
                secret = string.Join("/", tempValue);
            }
            

            // The app folder is compared with a trailing separator, so a sibling folder whose name
            // starts with the app folder's name does not pass.
            string root = Path.GetFullPath(tempPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFullPath resolves .. segments as text without touching the disk; an absolute path
            // argument makes Path.Combine drop the parts before it, so that path is judged on its
            // own.
            return Path.GetFullPath(Path.Combine(tempPath, secret, path)).StartsWith(root);
        }

        /// <summary>
        /// Trims surrounding whitespace only when a slash is added; a URL already ending in / after
        /// trimming is returned with its original whitespace.
        /// </summary>
        public static string AppendSlashIfNecessary(this string url)
        {
            if (String.IsNullOrWhiteSpace(url))
            {
                return url;
            }

            string trimmedUrl = url.Trim();

            if (!trimmedUrl.EndsWith("/"))
            {
                url = string.Format("{0}/", trimmedUrl);
            }

            return url;
        }

        /// <summary>
        /// Split breaks at each invalid file-name character and Join puts '_' in its place, so
        /// a:b?c becomes a_b_c.
        /// </summary>
        public static string ConvertToValidFileName(this string name)
        {
            return string.Join("_", name.Split(Path.GetInvalidFileNameChars()));
        }
    }
}
