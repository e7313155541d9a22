/*
 * Runs an HttpListener on a free loopback port and serves it from a background loop. Each incoming
 * request is copied into a Request, queued in Requests, and matched by method and path against the
 * routes registered through On. It is answered with that route's Reply, or with a JSON 404 when no
 * route matches. Tests register routes first, make their calls, then inspect the queue; Dispose
 * stops the listener, which ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Workstation.Tests.Support
{
    /// <summary>
    /// A small HTTP server on 127.0.0.1 that answers the paths a test registers and records every request.
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        public sealed class Request
        {
            public string Method;
            public string PathAndQuery;
            public string Body;
            public WebHeaderCollection Headers;
        }

        public sealed class Reply
        {
            public int Status = 200;
            public string Body = "";
            public string ContentType = "application/json";
            public Dictionary<string, string> Headers = new Dictionary<string, string>();
        }

        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Keys are "METHOD /path" strings compared case-insensitively. Locks on this dictionary
        /// are needed because On runs on the test's thread while lookups run on the loop's thread.
        /// </summary>
        private readonly Dictionary<string, Func<Request, Reply>> _routes = new Dictionary<string, Func<Request, Reply>>(StringComparer.OrdinalIgnoreCase);
        public ConcurrentQueue<Request> Requests { get; } = new ConcurrentQueue<Request>();
        public string BaseUrl { get; }

        public LocalServer()
        {
            // Starting a TcpListener on port 0 makes the OS pick a free port. The probe is then
            // stopped so the HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            Task.Run(Loop);
        }

        /// <summary>Answers "METHOD /path" (path without query); the last registration wins.</summary>
        public LocalServer On(string methodAndPath, Func<Request, Reply> answer)
        {
            lock (_routes) { _routes[methodAndPath] = answer; }
            return this;
        }

        public LocalServer On(string methodAndPath, int status, string body)
        {
            return On(methodAndPath, r => new Reply { Status = status, Body = body });
        }

        private async Task Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                // GetContextAsync throws once the listener is stopped or closed, and that is how
                // the loop ends after Dispose.
                try { ctx = await _listener.GetContextAsync(); }
                catch { return; }
                var req = new Request
                {
                    Method = ctx.Request.HttpMethod,
                    PathAndQuery = ctx.Request.Url.PathAndQuery,
                    Headers = (WebHeaderCollection)ctx.Request.Headers,
                    Body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd(),
                };
                // Enqueued before routing, so requests that get a 404 are recorded too.
                Requests.Enqueue(req);
                Func<Request, Reply> answer;
                // The key uses AbsolutePath, so the query plays no part: GET
                // /Library/api/users/?abbreviationBegins=ann matches the route "GET
                // /Library/api/users/".
                lock (_routes) { _routes.TryGetValue(req.Method + " " + ctx.Request.Url.AbsolutePath, out answer); }
                var reply = answer != null ? answer(req) : new Reply { Status = 404, Body = "{\"code\":\"ERR004\",\"message\":\"not found\"}" };
                ctx.Response.StatusCode = reply.Status;
                ctx.Response.ContentType = reply.ContentType;
                foreach (var h in reply.Headers) ctx.Response.Headers[h.Key] = h.Value;
                var bytes = Encoding.UTF8.GetBytes(reply.Body ?? "");
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            try { _listener.Stop(); _listener.Close(); } catch { }
        }
    }
}
