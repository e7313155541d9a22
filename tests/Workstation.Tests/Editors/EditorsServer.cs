using System;
using System.Net;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Model.Services.Infrastructures;
using Workstation.Model.Services.Rest;
using Workstation.Tests.Support;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Interfaces;

namespace Workstation.Tests.Editors
{
    /// <summary>
    /// The program's RestService against a LocalServer, with a connected environment whose session
    /// is already open, and one project of it.
    /// </summary>
    internal sealed class EditorsServer : IDisposable
    {
        public readonly LocalServer Server = new LocalServer();
        public readonly Mock<IEnvironmentService> Environments = new Mock<IEnvironmentService>();
        public readonly RestService Rest;
        public readonly RestEnvironment Environment;
        public readonly RestProject Project;

        public EditorsServer()
        {
            var settings = new Mock<ISettings>();
            settings.SetupGet(s => s.ClientTimeout).Returns(TimeSpan.FromSeconds(20));
            Rest = new RestService(Environments.Object, new ClientFactory(), new Messenger(), new Mock<IGlobalizationService>().Object,
                new Mock<ILocalizedConstantsService>().Object, new Mock<IApplicationData>().Object, settings.Object);
            var envDTO = new EnvironmentDTO { Id = 7, EnvironmentName = "env", DossierServerURL = Server.BaseUrl, Status = ConnectionStatus.Connected };
            Environment = new RestEnvironment(envDTO);
            Project = new RestProject(Environment, new ProjectDTO { Id = "P1", Name = "Project" });
            Environment.Children.Add(Project);
            Rest.SetSessionTokens(envDTO, new RestSecurityTokens(new CookieCollection(), "token-1"));
        }

        public void Dispose() => Server.Dispose();
    }
}
