#region using

using Workstation.Model.DTO.Plugin;
using Workstation.Utils;
using Workstation.ViewModel;
using Workstation.ViewModel.Utils.Plugin;
using Common.Logging;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;

#endregion using

namespace Workstation.View.Services
{
    /// <summary>
    /// A message a plugin page posts to every window of the same plugin.
    /// </summary>
    public class PluginBroadcastMessage : WindowMessageCallBackBase
    {
        public PluginBroadcastMessage(string pluginId, object message)
        {
            PluginId = pluginId;
            Message = message;
        }

        public string PluginId { get; private set; }

        public object Message { get; set; }
    }
}
