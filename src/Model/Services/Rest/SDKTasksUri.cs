/*
 * Holds the single task servlet path, which lies outside /api.
 */
namespace Workstation.Model.Services.Rest
{
    public static class SDKTasksURI
    {
        public static string TaskProc = "/servlet/taskProc";
    }
}
