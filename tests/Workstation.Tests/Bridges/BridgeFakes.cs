using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CefSharp;
using Moq;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.Infrastructures;

namespace Workstation.Tests.Bridges
{
    /// <summary>A page's resolve or reject function: keeps what the handler answers.</summary>
    public class Callback : IJavascriptCallback
    {
        /// <summary>
        /// Only the first ExecuteAsync completes this; TrySetResult ignores later calls, so Answer
        /// shows the first reply.
        /// </summary>
        private readonly TaskCompletionSource<object[]> _answer = new TaskCompletionSource<object[]>();

        public bool CanExecute => true;

        public Task<JavascriptResponse> ExecuteAsync(params object[] parms)
        {
            _answer.TrySetResult(parms);
            return Task.FromResult(new JavascriptResponse { Success = true });
        }

        public bool Called => _answer.Task.IsCompleted;

        /// <summary>
        /// Blocks the test thread until the handler answers, and throws TimeoutException after ten
        /// seconds rather than hanging the run.
        /// </summary>
        public object[] Answer => _answer.Task.Wait(TimeSpan.FromSeconds(10)) ? _answer.Task.Result : throw new TimeoutException("No answer");
    }

    /// <summary>The page a handler is bound into: keeps each script the host runs in it.</summary>
    public class Page
    {
        public List<string> Scripts { get; } = new List<string>();
        public Mock<IWebBrowserBridge> Bridge { get; } = new Mock<IWebBrowserBridge>();

        public Page(string windowId = "w1")
        {
            var frame = new Mock<IFrame>();
            // Every script evaluated on the main frame is recorded and answered with success, so
            // each handler call sees its script succeed.
            frame.Setup(f => f.EvaluateScriptAsync(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<int>(), It.IsAny<TimeSpan?>()))
                .Returns((string s, string u, int l, TimeSpan? t) =>
                {
                    // This lock pairs with the one in Snapshot, so a test reading the list while
                    // scripts arrive gets a consistent copy.
                    lock (Scripts) { Scripts.Add(s); }
                    return Task.FromResult(new JavascriptResponse { Success = true, Result = true });
                });
            var browser = new Mock<IBrowser>();
            browser.Setup(b => b.MainFrame).Returns(frame.Object);
            var webBrowser = new Mock<IWebBrowser>();
            webBrowser.Setup(w => w.GetBrowser()).Returns(browser.Object);
            Bridge.Setup(b => b.WebBrowser).Returns(webBrowser.Object);
            Bridge.Setup(b => b.WindowId).Returns(windowId);
        }

        public string[] Snapshot() { lock (Scripts) { return Scripts.ToArray(); } }
    }

    /// <summary>The browser's object repository: page script asks for a name, the host binds an object.</summary>
    public class Repository : IJavascriptObjectRepository
    {
        public event EventHandler<JavascriptBindingEventArgs> ResolveObject;
        public event EventHandler<JavascriptBindingCompleteEventArgs> ObjectBoundInJavascript;
        public Dictionary<string, object> Bound { get; } = new Dictionary<string, object>();

        public void Register(string name, object objectToBind, bool isAsync = false, object options = null) => Bound[name] = objectToBind;

        public object BindObjectAsync(string name)
        {
            // Raising ResolveObject first lets a listener call Register for this name, so the
            // lookup after it finds the object; with no listener or no registration the answer is
            // null.
            ResolveObject?.Invoke(this, new JavascriptBindingEventArgs(this, name));
            return Bound.TryGetValue(name, out var o) ? o : null;
        }
    }

    /// <summary>
    /// Fixed server data for handlers: environment id 3 named Prod, and a project P1 in it unless
    /// another environment is given.
    /// </summary>
    public static class Server
    {
        public static EnvironmentDTO Environment(int id = 3) =>
            new EnvironmentDTO { Id = id, EnvironmentName = "Prod", DossierServerURL = "https://127.0.0.1:1/Library" };

        public static RestProject Project(EnvironmentDTO env = null) =>
            new RestProject(new RestEnvironment(env ?? Environment()), new ProjectDTO { Id = "P1", Name = "Tutorial" });
    }
}
