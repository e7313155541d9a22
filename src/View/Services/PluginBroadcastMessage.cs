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
    /// Neither a constructor nor a setter assigns PluginId, so it stays null for this class.
    /// </summary>
    public class PluginBroadcastMessage : WindowMessageCallBackBase
    {
        public string PluginId { get; private set; }

        public object Message { get; set; }
    }
}
