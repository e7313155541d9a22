// Stand-in for CefSharp (the Chromium embedding library), written from the program's callers:
// the enumerations it names. Types only used as parameters of handler methods have no members.
namespace CefSharp
{
    public enum LogSeverity { Verbose, Disable }

    public enum CefErrorCode { Aborted = -3, FileNotFound = -6, InvalidUrl = -300 }

    public enum CefReturnValue { Continue }

    public enum CefTerminationStatus { ProcessCrashed }

    public enum FilterStatus { Done, Error }

    public enum ResourceType { SubFrame }

    public enum TransitionType { LinkClicked }

    public enum CefEventFlags { }

    public enum CefMenuCommand { }

    public enum WindowOpenDisposition { }

    public enum UrlRequestStatus { }

    public enum PluginPolicy { }
}

namespace CefSharp.Enums
{
    public enum DragOperationsMask { }
}
