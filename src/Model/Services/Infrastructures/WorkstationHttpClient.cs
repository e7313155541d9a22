/*
 * Wraps HttpClient behind a replaceable inner instance and adds SendWithRetryAsync, which resends
 * a request until it succeeds, the retry rule says stop, or the retry limit is reached. Each
 * attempt sends a clone of the previous request and reads a RestError from the response headers or
 * body on failure. The final status, error and verb are reported through OnSendCompleted.
 * Subclasses change the rule and hooks by overriding ShouldRetry, OnBeforeRetry and
 * OnSendCompleted. CancelPendingRequests marks the cancellations it causes so that the loop
 * rethrows them instead of treating them as timeouts.
 */
using Common.Logging;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mail;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Workstation.Model.Exceptions;
using Workstation.Model.Extensions;
using Workstation.Model.Services.Rest;
using Workstation.Utils;
using Workstation.Utils.Extensions;

namespace Workstation.Model.Services.Infrastructures
{
    public class WorkstationHttpClient : IWorkstationHttpClient, IDisposable
    {
        private HttpClient _innerClient;
        private bool _isCancelingPendingRequest;
        protected static ILog _logger;

        /// <summary>
        /// With the default of 3 the loop allows up to four attempts: the first send plus three
        /// retries.
        /// </summary>
        private const uint DEFAULT_NUMBER_OF_RETRIES = 3;

        protected uint MaxRetries { get; set; } = DEFAULT_NUMBER_OF_RETRIES;

        private readonly string ERROR_DELIMITER = " ";
        private readonly int RETRY_DELAY_MM = 1000;

        public WorkstationHttpClient(HttpMessageHandler handler) : this(handler, true)
        {
        }

        public WorkstationHttpClient(HttpMessageHandler handler, bool disposeHandler)
        {
            _logger = LogManager.GetLogger(GetType().FullName);
            ResetInnerClient(handler, disposeHandler);
        }

        public virtual void Reset(HttpMessageHandler handler, bool disposeHandler = true)
        {
            ResetInnerClient(handler, disposeHandler);
        }

        private void ResetInnerClient(HttpMessageHandler handler, bool disposeHandler)
        {
            // Exchange installs the new client before the old one is disposed. Only the old
            // Timeout is copied over, so other settings such as MaxResponseContentBufferSize take
            // the new client's default.
            var _oldClient = Interlocked.Exchange(ref _innerClient, new HttpClient(handler, disposeHandler));
            if (_oldClient != null)
            {
               _innerClient.Timeout = _oldClient.Timeout;
                _oldClient.Dispose();
            }

            SetContainer(handler);
            _isCancelingPendingRequest = false;
        }

        /// <summary>
        /// Walks down the DelegatingHandler chain to the innermost handler. If that handler is an
        /// HttpClientHandler (WebRequestHandler derives from it), its cookie container is exposed;
        /// otherwise CookieContainer keeps its previous value.
        /// </summary>
        private void SetContainer(HttpMessageHandler handler)
        {
            while (handler is DelegatingHandler)
            {
                handler = (handler as DelegatingHandler).InnerHandler;
            }

            var clientHandler = handler as HttpClientHandler;
            if (clientHandler != null)
            {
                CookieContainer = clientHandler.CookieContainer;
            }
        }

        public CookieContainer CookieContainer { get; protected set; }

        public long MaxResponseContentBufferSize
        {
            get { return _innerClient.MaxResponseContentBufferSize; }
            set { _innerClient.MaxResponseContentBufferSize = value; }
        }

        public TimeSpan Timeout
        {
            get
            {
                return _innerClient.Timeout;
            }
            set
            {
                _innerClient.Timeout = value;
            }
        }

        public HttpRequestHeaders DefaultRequestHeaders
        {
            get { return _innerClient.DefaultRequestHeaders; }
        }

        public Task<HttpResponseMessage> GetAsync(Uri requestUri, CancellationToken cancellationToken)
        {
            return _innerClient.GetAsync(requestUri, cancellationToken);
        }

        public Task<HttpResponseMessage> GetAsync(string requestUri)
        {
            return _innerClient.GetAsync(requestUri);
        }

        public Task<HttpResponseMessage> GetAsync(Uri requestUri)
        {
            return _innerClient.GetAsync(requestUri);
        }

        public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
        {
            return SendAsync(request, new CancellationToken());
        }

        public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return _innerClient.SendAsync(request, cancellationToken);
        }

        public void CancelPendingRequests()
        {
            _isCancelingPendingRequest = true;
            _innerClient.CancelPendingRequests();

            // The mark stays set for one second, so an OperationCanceledException from the
            // cancelled sends is rethrown by SendWithRetryAsync rather than turned into a 504
            // retry.
            Task.Run(async () =>
            {
                await Task.Delay(1000);
                _isCancelingPendingRequest = false;
            });
        }
        
        protected virtual bool ShouldRetry(HttpStatusCode statusCode, RestError restError, HttpMethod httpVerb)
        {
            // Default rule: there is no retry for 401 or whenever a RestError was parsed, and
            // otherwise only GET is retried. So a POST that gets a bare 500 fails at once, while a
            // GET that gets a 503 is resent.
            if (statusCode == HttpStatusCode.Unauthorized)
            {
                return false;
            }
            else if (restError != null)
            {
                return false;
            }

            return httpVerb == HttpMethod.Get;
        }

        protected virtual Task OnBeforeRetry(HttpRequestMessage request)
        {
            return Task.CompletedTask;
        }

        public Func<HttpStatusCode, RestError, HttpMethod, Task> OnCompletedCallback
        {
            get
            {
                return _callbackOnCompleted ?? (_callbackOnCompleted = (status, error, httpVerb) => { return Task.CompletedTask; });
            }
            set
            {
                _callbackOnCompleted = value;
            }
        }

        protected virtual Task OnSendCompleted(HttpStatusCode statusCode, RestError restError, HttpMethod httpVerb)
        {
            return OnCompletedCallback.Invoke(statusCode, restError, httpVerb);
        }
        

        public async Task<HttpResponseMessage> SendWithRetryAsync(HttpRequestMessage request, CancellationToken cancellationToken = default(CancellationToken))
        {
            request.EnsureObjectNotNull(nameof(request));
            // Unused stays as the reported status if no response is ever received, for example
            // when the caller cancels before the first send.
            var lastErrorCode = HttpStatusCode.Unused;
            HttpResponseMessage responseMessage = null;
            RestError error = null;
            var httpVerb = request.Method;
            var cloneRequest = request;
            var additionalErrors = new System.Collections.Generic.List<string>();
            try
            {
                for (int currentRetry = 0; currentRetry <= MaxRetries; currentRetry++)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    try
                    {
                        // A sent request message cannot be sent again, so each attempt sends the
                        // clone made on the previous pass and prepares a fresh clone for the next
                        // one. The first pass sends the caller's own request.
                        request = cloneRequest;
                        cloneRequest = await request.Clone();
                        responseMessage = await SendAsync(request, cancellationToken);
                    }
                    catch (OperationCanceledException ex)
                    {
                        // A cancellation not caused by the caller's token or by
                        // CancelPendingRequests is treated as the client timeout. It becomes a
                        // synthetic 504, and its message is kept for the final exception.
                        if (!_isCancelingPendingRequest &&
                            ex.CancellationToken != cancellationToken &&
                            !cancellationToken.IsCancellationRequested)
                        {
                            additionalErrors.Add(ex.Message);
                            responseMessage = new HttpResponseMessage(HttpStatusCode.GatewayTimeout);
                        }
                        else
                        {
                            throw;
                        }                                                                        
                    }
                    catch (HttpRequestException)
                    {
                        // The status is recorded so that the finally block reports 503 for
                        // transport failures before the exception is rethrown.
                        lastErrorCode = HttpStatusCode.ServiceUnavailable;
                        throw;
                    }

                    lastErrorCode = responseMessage.StatusCode;
                    // A 2xx is still treated as a failure when an HTML body answers a JSON
                    // request.
                    if (responseMessage.IsSuccessStatusCode && !IsInValidHTMLResponse(responseMessage))
                    {
                        error = null;
                        break;
                    }

                    if (error == null)
                    {
                        // Header values take precedence over the body, and a header message in
                        // MIME encoded-word form is decoded first.
                        error = TryGetErrorFromHeaders(responseMessage.Headers);
                        if (error?.Message != null)
                        {
                            error.Message = DecodeErrorMessage(error.Message);
                        }
                    }

                    if (error == null)
                    {
                        error = await responseMessage.TryGetErrorFromContent();
                    }

                    // The loop stops on the last allowed attempt, when the retry rule declines, or
                    // after cancellation; the last response and error are then handled below.
                    if ((int)currentRetry >= MaxRetries || !ShouldRetry(lastErrorCode, error, httpVerb) || cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    // The wait grows with the attempt index: 0 ms before the first retry, then
                    // 1000 ms, then 2000 ms.
                    await Task.Delay(RETRY_DELAY_MM * currentRetry);
                    await OnBeforeRetry(request);
                    // The error is cleared so that the next attempt's error is read fresh from its
                    // own response.
                    error = null;
                }

                if (error != null)
                {
                    if (error.Message == null)
                    {
                        // When there is no message, the status and reason phrase are used instead;
                        // for example, 404 and Not Found give "404 Not Found".
                        error.Message = $"{(int?)responseMessage?.StatusCode}{ERROR_DELIMITER}{responseMessage.ReasonPhrase}";
                    }

                    throw new WorkstationWebException(error, additionalErrors);
                }

                // This point is reached only with no parsed error, and a non-success status, such
                // as a 504 from repeated timeouts, throws HttpRequestException here.
                responseMessage.EnsureSuccessStatusCode();

                return responseMessage;
            }
            finally
            {
                // Disposes the clone that was prepared but never sent, and the completion hook
                // runs whether the send succeeded or threw.
                cloneRequest.Dispose();
                await OnSendCompleted(lastErrorCode, error, httpVerb);
            }
        }

        /// <summary>
        /// Returns true only for a response that the extension reports as HTML to a request that it
        /// reports as JSON.
        /// </summary>
        private bool IsInValidHTMLResponse(HttpResponseMessage responseMessage)
        {
            if (!responseMessage.IsHTMLMediaType())
            {
                return false;
            }

            return responseMessage.RequestMessage.IsJsonMediaType();
        }

        private RestError TryGetErrorFromHeaders(HttpResponseHeaders headers)
        {
            RestError error = null;
            var taskError = headers.TryGetValue("X-EVRELOR-TaskErrorCode");
            var taskFailureMsg = headers.TryGetValue("X-EVRELOR-TaskFailureMsg");
            if (!string.IsNullOrEmpty(taskError) || !string.IsNullOrEmpty(taskFailureMsg))
            {
                error = new RestError { Code = taskError, Message = taskFailureMsg };
            }

            return error;
        }

        private static string DecodeErrorMessage(string errorMsg)
        {
            // Only encoded-word values are rewritten. Each whitespace-separated piece is set as an
            // attachment name, and the names read back are joined without spaces; any other text
            // is returned unchanged.
            if (errorMsg.StartsWith("=?UTF-8?B?"))//use Mail class to decode the error message
            {
                var builder = new StringBuilder();
                foreach (var msg in errorMsg.Split(null))
                {
                    var attachment = Attachment.CreateAttachmentFromString("", msg);
                    builder.Append(attachment.Name);
                }

                return builder.ToString();
            }

            return errorMsg;
        }
        
        #region IDisposable Support

        private bool _disposeValue = false; 
        private Func<HttpStatusCode, RestError, HttpMethod, Task> _callbackOnCompleted;

        public void Dispose()
        {
            Dispose(true);
        }
        
        protected virtual void Dispose(bool disposing)
        {
            // Guarded so that a second Dispose call does nothing. The inner client is released,
            // and with it the handler when disposeHandler was true.
            if (!_disposeValue)
            {
                _disposeValue = true;

                _innerClient.Dispose();
                _innerClient = null;
            }
        }
        #endregion
    }
}
