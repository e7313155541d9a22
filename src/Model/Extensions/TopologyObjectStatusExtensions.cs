/*
 * Maps a topology object's health status to the actions allowed on it: only Critical can be
 * started, only Passing or Warning can be stopped, and any other status allows neither.
 */
using Workstation.Model.Enums;

namespace Workstation.Model.Extensions
{
    public static class TopologyObjectStatusExtensions
    {
        public static bool CanBeStarted(this TopologyObjectStatus topologyObjectStatus)
        {
            if (topologyObjectStatus == TopologyObjectStatus.Critical)
            {
                return true;
            }

            return false;
        }

        public static bool CanBeStopped(this TopologyObjectStatus topologyObjectStatus)
        {
            if (topologyObjectStatus == TopologyObjectStatus.Passing || topologyObjectStatus == TopologyObjectStatus.Warning)
            {
                return true;
            }

            return false;
        }
    }
}
