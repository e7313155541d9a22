// Stand-in for CefSharp (the Chromium embedding library), written from the program's callers:
// what a browser control holds in place of the engine.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CefSharp.Internals
{
    /// <summary>
    /// Keeps the objects registered for page script by name. Bind does what a page asking for a
    /// name does: it raises ResolveObject when the name is not registered yet, then hands out
    /// the registered object.
    /// </summary>
    public class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();

        public event EventHandler<JavascriptBindingEventArgs> ResolveObject;
        public event EventHandler<JavascriptBindingCompleteEventArgs> ObjectBoundInJavascript;

        public IReadOnlyDictionary<string, object> Objects => _objects;

        public void Register(string name, object objectToBind, bool isAsync = false, object options = null)
        {
            _objects[name] = objectToBind;
        }

        public object Bind(string name)
        {
            if (!_objects.ContainsKey(name))
            {
                ResolveObject?.Invoke(this, new JavascriptBindingEventArgs(this, name));
            }
            if (!_objects.TryGetValue(name, out object bound))
            {
                return null;
            }
            ObjectBoundInJavascript?.Invoke(this, new JavascriptBindingCompleteEventArgs(name));
            return bound;
        }
    }

    /// <summary>
    /// Browser and main frame of a control with no engine: it remembers the address it was sent
    /// to, runs no script and answers every evaluation with a failure.
    /// </summary>
    internal class BrowserStandIn : IBrowser, IFrame
    {
        public IFrame MainFrame => this;
        public bool IsMain => true;
        public string Url { get; private set; }

        public void LoadUrl(string url)
        {
            Url = url;
        }

        public void Reload(bool ignoreCache = false)
        {
            // Nothing was rendered, so there is nothing to render again.
        }

        public void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1)
        {
            // No script engine runs here; fire-and-forget scripts are dropped.
        }

        public Task<JavascriptResponse> EvaluateScriptAsync(string script, string scriptUrl = "about:blank", int startLine = 1, TimeSpan? timeout = null)
        {
            return Task.FromResult(new JavascriptResponse { Success = false, Message = "No JavaScript engine behind the CefSharp stand-in." });
        }
    }
}
