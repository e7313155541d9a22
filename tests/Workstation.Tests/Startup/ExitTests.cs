/*
 * Checks that StartupEnvironmentService.CloseAllSessionsUponExit closes the session of the
 * connected cached environment through the mocked REST service, leaves the disconnected one alone,
 * and returns a result that follows the logout status. The two theory rows pair Success with true
 * and Error with false.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Moq;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Model.Services;
using Workstation.Model.Services.Rest;
using Xunit;

namespace Workstation.Tests.Startup
{
    /// <summary>On exit every connected environment's session is closed, and only those.</summary>
    public class ExitTests
    {
        // The status goes in as an int: under Mono, dotnet test drops rows holding the program's enum when it lists them.
        [Theory]
        [InlineData((int)RestStatus.Success, true)]
        [InlineData((int)RestStatus.Error, false)]
        public async Task ExitClosesEveryConnectedSession(int logoutStatus, bool expected)
        {
            var connected = new EnvironmentDTO { Id = 1, DossierServerURL = "http://127.0.0.1:9/a", Status = ConnectionStatus.Connected };
            // This environment differs from the first only in id, URL and status, so the Never
            // check below rests on its Disconnected status.
            var disconnected = new EnvironmentDTO { Id = 2, DossierServerURL = "http://127.0.0.1:9/b", Status = ConnectionStatus.Disconnected };
            var rest = new Mock<IRestService>();
            // Every CloseSession call answers with the row's status, cast back to the enum.
            rest.Setup(r => r.CloseSession(It.IsAny<EnvironmentDTO>())).ReturnsAsync(new RestStatusResponse { Status = (RestStatus)logoutStatus });
            // The cache is keyed by each environment's id as text.
            var service = new StartupEnvironmentService(rest: rest.Object)
            {
                Cached = new Dictionary<string, IWorkstationEnvironment> { { "1", new RestEnvironment(connected) }, { "2", new RestEnvironment(disconnected) } }
            };

            Assert.Equal(expected, await service.CloseAllSessionsUponExit());
            // Once means exactly one close call for the connected session.
            rest.Verify(r => r.CloseSession(connected), Times.Once);
            rest.Verify(r => r.CloseSession(disconnected), Times.Never);
        }
    }
}
