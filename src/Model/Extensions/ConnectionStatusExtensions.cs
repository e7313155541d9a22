/*
 * Turns a ConnectionStatus into what the UI needs: whether disconnecting makes sense, and which
 * EnvironmentAction follows from the status.
 */
using Workstation.Model.Enums;

namespace Workstation.Model.Extensions
{
    public static class ConnectionStatusExtensions
    {
        public static bool CanBeDisconnected(this ConnectionStatus connectStatus)
        {
            return connectStatus != ConnectionStatus.Disconnected;
        }

        public static EnvironmentAction ToEnvironmentAction(this ConnectionStatus connectStatus)
        {
            switch (connectStatus)
            {
                case ConnectionStatus.Disconnected:
                    return EnvironmentAction.Disconnect;
                case ConnectionStatus.Connected:
                    return EnvironmentAction.Connect;
                default:
                    // Any status other than Disconnected or Connected maps to Update.
                    return EnvironmentAction.Update;
            }
        }
    }
}
