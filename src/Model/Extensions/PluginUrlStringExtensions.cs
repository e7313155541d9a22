/*
 * Turns a plugin's URL string into a Uri. Absolute URIs are returned as given. Other paths must
 * pass the package check and are rebuilt as an absolute URI under the local scheme, the root
 * folder and the plugin folder. Every failure, including a thrown exception, is logged and yields
 * null rather than propagating.
 */
using System;
using Common.Logging;
using Workstation.Utils;
using Workstation.Utils.Extensions;
using Workstation.Utils.WebHandlers;

namespace Workstation.Model.Extensions
{
    public static class PluginUrlStringExtensions
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(PluginUrlStringExtensions).FullName);

        public static Uri ConvertToUri(this string url, string rootFolder, string pluginFolder)
        {
            return GetValidURI(url, rootFolder, pluginFolder);
        }

        private static Uri GetValidURI(string url, string rootFolder, string pluginFolder)
        {
            try
            {
                if (url.IsNullOrEmpty())
                {
                    _logger.Error(String.Format("GetValidURL for '{0}' failed! Empty path is not supported!", url));
                    return null;
                }

                if (url.IsValidUri())
                {
                    return url.ConvertToUri();
                }

                // Only the part before any query string is checked, and a missing plugin folder
                // also rejects the path.
                if (pluginFolder == null || !GetLeftPartPath(url).CheckPathInPackage(0))
                {
                    _logger.Error(String.Format("GetValidURL for '{0}/{1}' failed! Don't support upper level relative path.", pluginFolder, url));
                    return null;
                }

                if (url.StartsWith("/"))
                {
                    // TrimStart removes every leading slash, so the path joins the plugin folder
                    // without an empty segment.
                    url = url.TrimStart('/');
                }

                Uri packageUri = null;
                // Example: root "r", plugin "p" and "/img/a.png?x=1" give the scheme name followed
                // by ://r/p/img/a.png?x=1.
                if (!Uri.TryCreate(string.Format("{0}://{1}/{2}/{3}", LocalSchemeHandlerFactory.SchemeName, rootFolder, pluginFolder, url), UriKind.Absolute, out packageUri))
                {
                    _logger.Error(String.Format("GetValidURL for '{0}/{1}' failed!", pluginFolder, url));
                    return null;
                }
                return packageUri;
            }
            catch (Exception ex)
            {
                _logger.Error(String.Format("GetValidURL for '{0}' failed! Invalid path", url), ex);
                return null;
            }
        }

        private static string GetLeftPartPath(string url)
        {
            return url.Split('?')[0];
        }

        /// <summary>
        /// GetValidURI calls this only after IsValidUri has passed, so from there it always takes
        /// the absolute branch.
        /// </summary>
        private static Uri ConvertToUri(this string url)
        {
            // Absolute path - use it as it is
            if (url.IsValidUri())
            {
                return new Uri(url);
            }
            // Relative path
            else if (url.IsValidRelativeUri())
            {
                return new Uri(url, UriKind.Relative);
            }
            else
            {
                return null;
            }
        }

    }
}
