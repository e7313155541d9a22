using CefSharp;
using System;
using System.Text.RegularExpressions;

namespace Workstation.Utils.WebHandlers
{
    /// <summary>
    /// A class to produce an Embedded scheme handling 
    /// </summary>
    /// <remarks>
    /// https://github.com/cefsharp/CefSharp.MinimalExample/blob/master/MinimalMvvmExampleWpf/Logic/CustomSchemes.cs
    /// </remarks>
    /// <seealso cref="CefSharp.ISchemeHandlerFactory" />
    /// <seealso cref="CefSharp.IResourceHandlerFactory" />
    public class EmbeddedSchemeHandlerFactory : ISchemeHandlerFactory, IResourceHandlerFactory
    {
        private string _embeddedContentsPathMatch;

        /// <summary>
        /// Initializes a new instance of the <see cref="EmbeddedSchemeHandlerFactory"/> class.
        /// </summary>
        /// <param name="embeddedContentsPathMatch">The embedded contents path match.</param>
        public EmbeddedSchemeHandlerFactory(string embeddedContentsPathMatch = null)
        {
            // With no pattern given, the scheme name "embedded" is used as a regex, so any
            // absolute URI containing that text matches.
            if (embeddedContentsPathMatch == null)
            {
                embeddedContentsPathMatch = SchemeName;
            }
            _embeddedContentsPathMatch = embeddedContentsPathMatch;
        }
        /// <summary>
        /// Gets the scheme name.
        /// </summary>
        /// <value>
        /// The name of the scheme.
        /// </value>
        public static string SchemeName => "embedded";

        /// <summary>
        /// Creates the specified browser.
        /// </summary>
        /// <param name="browser">The browser.</param>
        /// <param name="frame">The frame.</param>
        /// <param name="schemeName">Name of the scheme.</param>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        public IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request)
        {
            // Requests routed through the registered scheme always get an embedded handler,
            // whatever their path.
            return new EmbeddedSchemeHandler();
        }

        /// <summary>
        /// Gets an existing instance of <see cref="T:CefSharp.ResourceHandler" /> or
        /// creates a new one if <paramref name="request" />
        /// uri matches the specified embedded path in <see cref="M:CefSharp.IResourceHandlerFactory.GetResourceHandler(CefSharp.IWebBrowser,CefSharp.IBrowser,CefSharp.IFrame,CefSharp.IRequest)" />
        /// </summary>
        /// <param name="browserControl">The browser control.</param>
        /// <param name="browser">The browser. <remarks>May be null, see https://github.com/cefsharp/CefSharp/issues/1466 for details.</remarks></param>
        /// <param name="frame">
        /// The frame <remarks>May be null, see https://github.com/cefsharp/CefSharp/issues/1466 for details.</remarks>
        /// </param>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        public IResourceHandler GetResourceHandler(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request)
        {
            Uri requestUri = null;

            // An unparsable URL gets no handler, which leaves the request to default processing.
            if (!Uri.TryCreate(request.Url, UriKind.RelativeOrAbsolute, out requestUri))
            {
                return null;
            }
            // The order of the checks matters. A URI that matches the embedded pattern is served
            // from resources even if it also contains "/local/Plugins/".
            if (Regex.IsMatch(requestUri.AbsoluteUri, _embeddedContentsPathMatch))
            {
                return new EmbeddedSchemeHandler();
            }
            // Plugin requests must access local files
            else if (Regex.IsMatch(requestUri.AbsoluteUri, "/local/Plugins/"))
            {
                return new LocalSchemeHandler();
            }
            else if (requestUri.Scheme == LocalSchemeHandlerFactory.SchemeName)
            {
                return new LocalSchemeHandler();
            }
            return null;
        }


        /// <summary>
        /// Always true, so every request is sent through GetResourceHandler.
        /// </summary>
        public bool HasHandlers
        {
            get { return true; }
        }
    }
}
