/*
 * Declares one call that returns a message bundle as a string.
 */
using Newtonsoft.Json;

namespace Workstation.ViewModel.WebBrowserBridges
{
    public interface IMessageBundleHandler
    {
        string GetMessageBundle();
    }
}
