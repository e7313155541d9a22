/*
 * Creates a fresh LocalSchemeHandler for every request to the local scheme, so per-request
 * response state is never shared.
 */
using CefSharp;

namespace Workstation.Utils.WebHandlers
{
    public class LocalSchemeHandlerFactory : ISchemeHandlerFactory
    {
        public IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request)
        {
            return new LocalSchemeHandler();
        }

        /// <summary>
        /// The same name is used to build the rewritten Origin in DefaultRequestHandler.
        /// </summary>
        public static string SchemeName
        {
            get
            {
                return "local";
            }
        }
    }
}
