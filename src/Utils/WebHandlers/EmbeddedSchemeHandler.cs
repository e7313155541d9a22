/*
 * Serves browser requests from resources embedded in the application assembly, acting as a
 * CefSharp resource handler. Each request URL is turned into a manifest resource name by
 * GetResourcePath, checked through the assembly helper, and then streamed back with a MIME type
 * taken from its extension. While debugging, GetManifestResourceStream first looks for the same
 * file in the source folder beside the bin output and falls back to the embedded copy.
 * GetUriFromResource builds URLs in the reverse direction, from a dotted resource name to a URL on
 * the embedded scheme.
 */
using CefSharp;
using Common.Logging;
using System;
using System.IO;
using System.Linq;

namespace Workstation.Utils.WebHandlers
{
    /// <summary>
    /// A custom scheme handler reads resources local to the app and returns Streams that
    /// can then be displayed in the ChromiumBrowser.This particular example is based on
    /// the ResourceHandler.FromFileName method and will return 404 errors when the
    /// file doesn't exist.A more flexible implementation would add support for returning
    /// other http status codes. You could alternatively return an instance of the standard
    /// ResourceHandler here, like so. return ResourceHandler.FromFileName(file, GetMimeType(ext));
    /// </summary>
    public class EmbeddedSchemeHandler : ResourceHandler
    {
        private static ILog _logger;
        private readonly IAssemblyHelpers _assemblyHelper;
        /// <summary>
        /// Prefix added to every resource name GetResourcePath builds, so a path of "Assets/x.html"
        /// becomes "Workstation.Assets.x.html".
        /// </summary>
        private const string EMBEDDED_RESOURCE_NAMESPACE = "Workstation.";
        private string _contentsPathMatch;
        /// <summary>
        /// Marker searched for in the assembly directory while debugging; the text before it
        /// locates the source tree root.
        /// </summary>
        private const string WORKSTATION_OUTPUT_FOLDER_TOKEN = "\\Workstation\\bin\\";
        private const string WORKSTATION_SOURCE_FILES_ROOTFOLDER = "\\Workstation\\";

        /// <summary>
        /// Gets the URI from resource.
        /// </summary>
        /// <param name="resourcePath">The resource path.</param>
        /// <returns></returns>
        public static Uri GetUriFromResource(string resourcePath)
        {
            // Stays null, and null is returned, when the path is null, empty or has no dot, or
            // when the built string is not a valid absolute URI.
            Uri uri = null;
            if (!string.IsNullOrEmpty(resourcePath) && resourcePath.Contains("."))
            {
                var splitParts = resourcePath.Split('.');
                var extension = splitParts[splitParts.Length - 1];
                var hostParts = string.Join("/", splitParts, 1, splitParts.Length - 2);
                Uri.TryCreate($"{EmbeddedSchemeHandlerFactory.SchemeName}://{hostParts}.{extension}", UriKind.Absolute, out uri);
            }
            return uri;
        }
        /// <summary>
        /// Both arguments are optional: the helper defaults to AssemblyHelpers.GetInstance() and
        /// the path match to Constants.DEFAULT_EMBEDDED_INTERCEPTION_PATH; the base MIME type is
        /// replaced per request in ProcessRequestAsync.
        /// </summary>
        public EmbeddedSchemeHandler(IAssemblyHelpers platformDetector = null, string contentsPathMatch = null) : base("text/html", null, false)/// mimetype is overriden, default to html
        {
            if (contentsPathMatch == null)
            {
                contentsPathMatch = Constants.DEFAULT_EMBEDDED_INTERCEPTION_PATH;
            }
            _logger = LogManager.GetLogger(GetType().FullName);
            _assemblyHelper = platformDetector ?? AssemblyHelpers.GetInstance();
            _contentsPathMatch = contentsPathMatch;
        }

        public override bool ProcessRequestAsync(IRequest request, ICallback callback)
        {
            Uri uri = null;

            // Every branch calls callback.Continue() and returns true, so the request counts as
            // handled; failures are signalled only through ErrorCode.
            if (!Uri.TryCreate(request.Url, UriKind.RelativeOrAbsolute, out uri))
            {
                ErrorCode = CefErrorCode.InvalidUrl;
                callback.Continue();
                _logger.Error($"The request url {request.Url} is not valid");
                return true;
            }

            // The name is checked with GetManifestResourceInfo before any stream is opened, so a
            // missing resource goes to the FileNotFound branch rather than to an opened stream.
            var resourcePath = GetResourcePath(uri);
            if (_assemblyHelper.GetManifestResourceInfo(resourcePath) != null)
            {
                var stream = GetManifestResourceStream(resourcePath, uri);
                string extension = Path.GetExtension(resourcePath);

                MimeType = GetMimeType(extension);

                // Rewinds the stream so the whole body is sent and ResponseLength matches what is
                // read.
                stream.Position = 0;
                ResponseLength = stream.Length;
                StatusCode = 200;
                Stream = stream;

                callback.Continue();
                return true;
            }
            ErrorCode = CefErrorCode.FileNotFound;
            callback.Continue();
            _logger.Error($"The file {resourcePath} could not be found");
            return true;
        }

        private string GetResourcePath(Uri uri)
        {
            string resourcePath = string.Empty;
            string absolutePath = uri.AbsolutePath;
            if ((uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) && absolutePath.Contains(_contentsPathMatch))
            {
                resourcePath = uri.AbsolutePath.Substring(1);
            }
            else
            {
                resourcePath = string.Format("{0}{1}", uri.Authority, uri.AbsolutePath);
            }
            // Uppercases the first character, so "assets/x.js" becomes "Assets/x.js" before the
            // slashes turn into dots.
            resourcePath = resourcePath.First().ToString().ToUpper() + resourcePath.Substring(1);

            return EMBEDDED_RESOURCE_NAMESPACE + resourcePath.Replace("/", ".");
        }

        private Stream GetManifestResourceStream(string resourcePath, Uri requestUri)
        {
            // Only while debugging is the source tree tried; otherwise the embedded resource is
            // always used.
            if (_assemblyHelper.IsDebugging())
            {
                var assemblyDirectory = _assemblyHelper.GetAssemblyDirectory();
                int tokenPos = assemblyDirectory.IndexOf(WORKSTATION_OUTPUT_FOLDER_TOKEN);
                if (tokenPos != -1)
                {
                    // For an assembly directory "C:\src\Workstation\bin\Debug" this yields
                    // "C:\src\Workstation\", to which the URL authority and path are appended.
                    var workstationSourceFolder = assemblyDirectory.Substring(0, tokenPos) + WORKSTATION_SOURCE_FILES_ROOTFOLDER;
                    var filePath = workstationSourceFolder + requestUri.Authority + requestUri.AbsolutePath;
                    if (File.Exists(filePath))
                    {
                        // The file is read whole into memory, so edits in the source folder are
                        // served without a rebuild.
                        return new MemoryStream(File.ReadAllBytes(filePath));
                    }
                }
            }
            // Reached when not debugging, when the marker is absent or when the source file does
            // not exist.
            return _assemblyHelper.GetManifestResourceStream(resourcePath);
        }
    }
}
