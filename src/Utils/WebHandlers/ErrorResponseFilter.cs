using CefSharp;
using Common.Logging;
using System;
using System.IO;

namespace Workstation.Utils.WebHandlers
{
    /// <summary>
    /// Provides a response filter to resolve any invalid HTTP status codes to valid HTML.
    /// See http://cefsharp.github.io/api/37.1.0/html/T_CefSharp_IResponseFilter.htm
    /// </summary>
    public sealed class ErrorResponseFilter : IResponseFilter
    {

        /// <summary>
        /// The logger is static but reassigned by every constructor, so all instances share the
        /// logger of the most recently created filter.
        /// </summary>
        private static ILog _logger;
        private readonly IAssemblyHelpers _assemblyHelper;

        public ErrorResponseFilter(IAssemblyHelpers assemblyHelper)
        {
            _logger = LogManager.GetLogger(GetType().FullName);
            _assemblyHelper = assemblyHelper;
        }
        /// <summary>
        /// Perform an inline modification of the resource contents as they are read from the network and before they are written to cache.
        /// </summary>
        /// <param name="dataIn">Used for reading resource response contents. A NULL value indicates that no input data is available.</param>
        /// <param name="dataInRead">Must be set to the number of bytes that were read from this input buffer.</param>
        /// <param name="dataOut">Used for writing resource response contents.</param>
        /// <param name="dataOutWritten">Must be set to the number of bytes that were written to this output buffer.</param>
        /// <returns>Return RESPONSE_FILTER_DONE if all output has been written, RESPONSE_FILTER_NEED_MORE_DATA if the input buffer was consumed but more output is needed, or RESPONSE_FILTER_ERROR if filtering failed. This method may be called multiple times until all output has been written. Do not keep a reference to the buffers passed to this method.</returns>
        public FilterStatus Filter(Stream dataIn, out long dataInRead, Stream dataOut, out long dataOutWritten)
        {
            const string ERROR_PAGE_LOCATION = "Assets/Embedded/WebError.html";
            try
            {
                // The whole input buffer is reported as consumed, so the original response body is
                // discarded rather than passed through.
                dataInRead = dataIn?.Length ?? 0;
                var resource = $"Workstation.{ERROR_PAGE_LOCATION.Replace("/", ".")}";
                // When the error page is embedded, it replaces the response body in full.
                // Otherwise the original bytes are copied through unchanged.
                if (_assemblyHelper.GetManifestResourceInfo(resource) != null)
                {
                    using (var devNull = _assemblyHelper.GetManifestResourceStream(resource))
                    {
                        devNull.CopyTo(dataOut);
                        dataOutWritten = devNull.Length;
                    }
                }
                else
                {
                    dataIn?.CopyTo(dataOut);
                    dataOutWritten = dataIn?.Length ?? 0;
                }
                // Done is returned after one call, so the error page must fit in the output buffer
                // handed to this call.
                return FilterStatus.Done;
            }
            catch (Exception ex)
            {
                _logger.Error("Error while reading response data ", ex);
                // The out parameters must be assigned on every path, including this one, before
                // returning.
                dataInRead = dataIn?.Length ?? 0;
                dataOutWritten = dataIn?.Length ?? 0;
                return FilterStatus.Error;
            }
        }

        /// <summary>
        /// Returning true makes the filter active for every response it is attached to.
        /// </summary>
        bool IResponseFilter.InitFilter()
        {
            return true;
        }

        public void Dispose()
        {

        }
    }
}
