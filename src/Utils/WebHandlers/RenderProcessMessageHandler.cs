/*
 * Relays CefSharp render-process notifications to .NET events. Context creation and release are
 * forwarded together with their browser and frame. Uncaught JavaScript exceptions are logged and
 * then raised as Exception objects.
 */
using CefSharp;
using Common.Logging;
using System;
using System.Linq;

namespace Workstation.Utils.WebHandlers
{
    public class RenderProcessMessageHandler : IRenderProcessMessageHandler
    {
        public event EventHandler<OnContextChangeEventArgs> OnContextCreatedEvent;

        public event EventHandler<OnContextChangeEventArgs> OnContextReleasedEvent;

        public event EventHandler<Exception> OnUncaughtExceptionEvent;
        private readonly static ILog _logger = LogManager.GetLogger(typeof(RenderProcessMessageHandler).FullName);
        public void OnContextCreated(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {
            OnContextCreatedEvent?.Invoke(this, new OnContextChangeEventArgs(browserControl, browser, frame));
        }

        public void OnContextReleased(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {
            OnContextReleasedEvent?.Invoke(this, new OnContextChangeEventArgs(browserControl, browser, frame));
        }

        public void OnFocusedNodeChanged(IWebBrowser browserControl, IBrowser browser, IFrame frame, IDomNode node)
        {
        }

        public void OnUncaughtException(IWebBrowser browserControl, IBrowser browser, IFrame frame, JavascriptException exception)
        {
            // The JavaScript stack is flattened into Data[JSStackTrace] with no separator between
            // frames; for example, frames f at a.js:3 and g at b.js:9 give at f (a.js:3)at g
            // (b.js:9). Source holds the frame URL.
            Exception ex = new Exception(exception.Message)
            {
                Data = { ["JSStackTrace"] = string.Join("", exception?.StackTrace.Select(s => $"at {s.FunctionName} ({s.SourceName}:{s.LineNumber})")) },
                Source = frame.Url
            };
            _logger.Error($" Unexpected exception at {frame.Url}", ex);
            // Subscribers receive the same exception object that was logged.
            OnUncaughtExceptionEvent?.Invoke(this, ex);
        }
    }
}
