/*
 * Extends the retrying HTTP client with per-session hooks. The environment held in SessionDTO is
 * passed to a pluggable retry rule and to a completion callback, and another pluggable callback
 * runs before each retry. SendWithRetryAsync in the base class calls ShouldRetry, OnBeforeRetry
 * and OnSendCompleted, which are overridden here to forward to these delegates.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System;
using Workstation.Model.DTO;
using Workstation.Model.Services.Rest;
using Workstation.Utils.Extensions;
using Common.Logging;
using Workstation.Model.Extensions;
using Workstation.Utils;
using Workstation.Model.Exceptions;
using System.Net.Mail;

namespace Workstation.Model.Services.Infrastructures
{
    public class RestHttpClient : WorkstationHttpClient
    {
        public RestHttpClient(HttpMessageHandler handler) : base(handler)
        {
        }

        public EnvironmentDTO SessionDTO { get; set; }
        private Func<HttpStatusCode, RestError, HttpMethod, EnvironmentDTO, bool> _shouldRetryPredicate;
        public Func<HttpStatusCode, RestError, HttpMethod, EnvironmentDTO, bool> ShouldRetryPredicate
        {
            get
            {
                return _shouldRetryPredicate;
            }
            set
            {
                _shouldRetryPredicate = value;
            }
        }

        protected override bool ShouldRetry(HttpStatusCode statusCode, RestError restError, HttpMethod httpVerb)
        {
            // When a predicate is set it replaces the base rule entirely, so the 401, RestError
            // and GET-only checks no longer apply unless the predicate repeats them.
            if (ShouldRetryPredicate != null)
            {
                return ShouldRetryPredicate(statusCode, restError, httpVerb, SessionDTO) ;
            }
            else
            {
                return base.ShouldRetry(statusCode, restError, httpVerb);
            }
        }

        private Func<RestHttpClient, HttpRequestMessage, Task> _callbackBeforeRetry;

        public Func<RestHttpClient, HttpRequestMessage, Task> CallbackBeforeRetry
        {
            get
            {
                // The field is lazily filled with a no-op, and assigning null makes the next read
                // create a fresh no-op, so invoking it never hits a null delegate.
                return _callbackBeforeRetry ?? (_callbackBeforeRetry = (client, request) => { return Task.CompletedTask; });
            }
            set
            {
                _callbackBeforeRetry = value;
            }
        }

        protected override Task OnBeforeRetry(HttpRequestMessage request)
        {
            return CallbackBeforeRetry.Invoke(this, request);
        }

        private Func<HttpStatusCode, RestError, HttpMethod, EnvironmentDTO, Task> _callbackOnCompleted;

        public Func<HttpStatusCode, RestError, HttpMethod, EnvironmentDTO, Task> CallbackOnCompleted
        {
            get
            {
                return _callbackOnCompleted ?? (_callbackOnCompleted = (status, error, httpVerb, sessionDTO) => { return Task.CompletedTask; });
            }
            set
            {
                _callbackOnCompleted = value;
            }
        }

        protected override Task OnSendCompleted(HttpStatusCode statusCode, RestError restError, HttpMethod httpVerb)
        {
            // Because this override calls CallbackOnCompleted, the base OnCompletedCallback is not
            // invoked for REST clients.
            return CallbackOnCompleted.Invoke(statusCode, restError, httpVerb, SessionDTO);
        }
    }
}
