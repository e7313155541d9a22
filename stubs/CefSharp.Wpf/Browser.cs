// Stand-in for CefSharp (the Chromium embedding library), written from the program's callers:
// the browser, frame, request and JavaScript objects the program receives, and its event data.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace CefSharp
{
    public interface IWebBrowser
    {
        event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        IJavascriptObjectRepository JavascriptObjectRepository { get; }
        IRenderProcessMessageHandler RenderProcessMessageHandler { get; }
        IRequestHandler RequestHandler { get; }
        void Load(string url);
        IBrowser GetBrowser();
    }

    public interface IBrowser
    {
        IFrame MainFrame { get; }
        void Reload(bool ignoreCache = false);
    }

    public interface IFrame
    {
        bool IsMain { get; }
        string Url { get; }
        void LoadUrl(string url);
        void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1);
        Task<JavascriptResponse> EvaluateScriptAsync(string script, string scriptUrl = "about:blank", int startLine = 1, TimeSpan? timeout = null);
    }

    public interface IRequest
    {
        string Url { get; }
        NameValueCollection Headers { get; set; }
        ResourceType ResourceType { get; }
        TransitionType TransitionType { get; }
    }

    public interface IResponse
    {
        string MimeType { get; }
        int StatusCode { get; }
    }

    public interface IJavascriptCallback
    {
        bool CanExecute { get; }
        Task<JavascriptResponse> ExecuteAsync(params object[] parms);
    }

    public interface IJavascriptObjectRepository
    {
        /// <summary>
        /// Raised when page script asks for a name that is not registered yet.
        /// </summary>
        event EventHandler<JavascriptBindingEventArgs> ResolveObject;
        event EventHandler<JavascriptBindingCompleteEventArgs> ObjectBoundInJavascript;
        void Register(string name, object objectToBind, bool isAsync = false, object options = null);
    }

    /// <summary>
    /// Script calls made on a browser go to its main frame.
    /// </summary>
    public static class WebBrowserExtensions
    {
        public static IFrame GetMainFrame(this IWebBrowser browser)
        {
            return browser.GetBrowser().MainFrame;
        }

        public static Task<JavascriptResponse> EvaluateScriptAsync(this IWebBrowser browser, string script, TimeSpan? timeout = null)
        {
            return browser.GetMainFrame().EvaluateScriptAsync(script, timeout: timeout);
        }

        public static Task<JavascriptResponse> EvaluateScriptAsync(this IWebBrowser browser, string methodName, params object[] args)
        {
            return browser.GetMainFrame().EvaluateScriptAsync(GetScriptForMethod(methodName, args));
        }

        public static void ExecuteScriptAsync(this IWebBrowser browser, string methodName, params object[] args)
        {
            browser.GetMainFrame().ExecuteJavaScriptAsync(GetScriptForMethod(methodName, args));
        }

        public static void ShowDevTools(this IWebBrowser browser)
        {
            // There is no engine behind the stand-in, hence no developer tools to open.
        }

        /// <summary>
        /// Writes the call of a script function with its arguments, e.g. f('a', 1, true).
        /// </summary>
        private static string GetScriptForMethod(string methodName, object[] args)
        {
            // Only strings are quoted here, and other values that are not null or bool go in bare
            // through Convert.ToString. CefSharp instead quotes every argument that is not null, a
            // number or a bool. For example, an enum value Red becomes Red here but 'Red' in
            // CefSharp, and a date is likewise written unquoted.
            var values = (args ?? new object[0]).Select(a =>
                a == null ? "null"
                : a is string s ? "'" + s.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\n", "\\n").Replace("\r", "\\r") + "'"
                : a is bool b ? (b ? "true" : "false")
                : Convert.ToString(a, CultureInfo.InvariantCulture));
            // No semicolon follows the call, so f('a', 1) comes out here where CefSharp writes
            // f('a', 1);.
            return $"{methodName}({string.Join(", ", values)})";
        }
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public object Result { get; set; }
    }

    public class JavascriptException
    {
        public string Message { get; set; }
        public List<JavascriptStackFrame> StackTrace { get; set; } = new List<JavascriptStackFrame>();
    }

    public class JavascriptStackFrame
    {
        public string FunctionName { get; set; }
        public string SourceName { get; set; }
        public int LineNumber { get; set; }
    }

    public class DownloadItem
    {
        public string SuggestedFileName { get; set; }
        public string FullPath { get; set; }
        public bool IsInProgress { get; set; }
        public bool IsComplete { get; set; }
    }

    public class FrameLoadStartEventArgs : EventArgs
    {
        public FrameLoadStartEventArgs(IFrame frame)
        {
            Frame = frame;
        }

        public IFrame Frame { get; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(IBrowser browser, IFrame frame, int httpStatusCode)
        {
            Browser = browser;
            Frame = frame;
            HttpStatusCode = httpStatusCode;
        }

        public IBrowser Browser { get; }
        public IFrame Frame { get; }
        public int HttpStatusCode { get; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(CefErrorCode errorCode, string errorText, string failedUrl)
        {
            ErrorCode = errorCode;
            ErrorText = errorText;
            FailedUrl = failedUrl;
        }

        public CefErrorCode ErrorCode { get; }
        public string ErrorText { get; }
        public string FailedUrl { get; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(bool isLoading)
        {
            IsLoading = isLoading;
        }

        public bool IsLoading { get; }
    }

    public class JavascriptBindingEventArgs : EventArgs
    {
        public JavascriptBindingEventArgs(IJavascriptObjectRepository objectRepository, string name)
        {
            ObjectRepository = objectRepository;
            ObjectName = name;
        }

        public IJavascriptObjectRepository ObjectRepository { get; }
        public string ObjectName { get; }
    }

    public class JavascriptBindingCompleteEventArgs : EventArgs
    {
        public JavascriptBindingCompleteEventArgs(string name)
        {
            ObjectName = name;
        }

        public string ObjectName { get; }
    }
}
