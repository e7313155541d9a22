/*
 * Contract for reading and assigning the platform analytics configuration project of a REST
 * environment.
 */
namespace Workstation.Model.Services
{
    using Domain.RestServer;

    public interface IRestEnvironmentPAManageService
    {
        RestProject GetPlatformAnalyticsConfigProject(RestEnvironment restEnvironment);
        void AddPlatformAnalyticsConfigProject(RestEnvironment restEnvironment, RestProject restProject);
    }
}
