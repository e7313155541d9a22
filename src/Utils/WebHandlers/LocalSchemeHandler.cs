/*
 * Serves files from the application's assembly directory to the embedded browser. Each request URL
 * is mapped to a path under that directory and checked to resolve inside it. A matching file is
 * read whole into memory with a MIME type taken from its extension; otherwise, a 404 is returned.
 */
using CefSharp;
using System;
using System.IO;

namespace Workstation.Utils.WebHandlers
{
    public class LocalSchemeHandler : ResourceHandler
    {
        /// <summary>
        /// Every outcome calls Continue and returns true, so the request is always answered here,
        /// with either content or an error.
        /// </summary>
        public override bool ProcessRequestAsync(IRequest request, ICallback requestCompletedCallback)
        {
            if (!Uri.TryCreate(request.Url, UriKind.RelativeOrAbsolute, out Uri uri))
            {
                ResponseLength = 0;
                ErrorCode = CefErrorCode.InvalidUrl;
                requestCompletedCallback.Continue();
                return true;
            }

            // Get the local resource path
            string localResourcePath = GetResourcePath(uri);

            // Get MIME type and status code
            string extension = Path.GetExtension(localResourcePath);
            // The MIME type is set before the existence check, so a 404 response also carries it.
            MimeType = GetMimeType(extension);

            // Both checks are needed. The containment check stops paths that resolve outside the
            // directory, for example through .. segments, and the existence check turns missing
            // files into a 404.
            if (IsWithinAssemblyDirectory(localResourcePath) && File.Exists(localResourcePath))
            {
                // Load the file
                byte[] bytes = File.ReadAllBytes(localResourcePath);
                // The body is held in memory so that its length is known for ResponseLength.
                MemoryStream ms = new MemoryStream(bytes);
                ms.Position = 0;
                Stream = ms;
                ResponseLength = ms.Length;
                StatusCode = 200;
                requestCompletedCallback.Continue();
                return true;
            }
            else
            {
                // Raise a file not found error
                ResponseLength = 0;
                StatusCode = 404;
                ErrorCode = CefErrorCode.FileNotFound;
            }

            requestCompletedCallback.Continue();
            return true;
        }

        private string GetResourcePath(Uri uri)
        {
            string path = string.Empty;
            var localDirName = "local/";
            var extensionDir = uri.AbsolutePath;
            if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
            {
                if (extensionDir.Contains(localDirName))
                {
                    path = $"{extensionDir.Substring(extensionDir.IndexOf(localDirName) + localDirName.Length)}";
                }
                else
                {
                    path = $"{uri.Authority}{extensionDir}";
                }
            }
            else
            {
                path = $"{uri.Authority}{extensionDir}";
            }
            return $"{AssemblyUtilities.AssemblyDirectory}/{path}";
        }

        /// <summary>
        /// The trailing separator ensures that a sibling directory sharing the prefix, such as app2
        /// next to app, does not count as inside. The comparison ignores case.
        /// </summary>
        private static bool IsWithinAssemblyDirectory(string path)
        {
            try
            {
                string baseDir = Path.GetFullPath(AssemblyUtilities.AssemblyDirectory)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Paths that GetFullPath cannot handle count as outside, which leads to a 404.
                return false;
            }
        }

        /// <summary>
        /// The handler starts as text/html with no stream, and ProcessRequestAsync sets the real
        /// values per request.
        /// </summary>
        public LocalSchemeHandler() : base("text/html", null, false)
        {
        }
    }
}
