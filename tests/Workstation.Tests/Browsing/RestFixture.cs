using System;
using System.Globalization;
using System.Net;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Workstation.Model.DTO;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Model.Services.Infrastructures;
using Workstation.Model.Services.Rest;
using Workstation.Tests.Support;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Services;

namespace Workstation.Tests.Browsing
{
    /// <summary>A real RestService with a session against a LocalServer, and the data services over it.</summary>
    public sealed class RestFixture : IDisposable
    {
        public readonly LocalServer Server = new LocalServer();
        public readonly RestService Rest;
        public readonly EnvironmentDTO Env;
        public readonly ProjectDTO Project = new ProjectDTO { Id = "P1", Name = "Tutorial" };
        public readonly Mock<ILocalizedConstantsService> Texts = new Mock<ILocalizedConstantsService>();
        public readonly RestAPIDataServiceLookups Lookups;
        public readonly RestAPIDataServiceActions Actions;
        public readonly RestEnvironment RestEnv;
        public readonly RestProject RestProject;

        public RestFixture()
        {
            Env = new EnvironmentDTO { Id = 7, EnvironmentName = "Local", DossierServerURL = Server.BaseUrl.TrimEnd('/'), Status = ConnectionStatus.Connected, UserName = "u" };
            var settings = new Mock<ISettings>();
            settings.Setup(s => s.ClientTimeout).Returns(TimeSpan.FromSeconds(20));
            var glob = new Mock<IGlobalizationService>();
            glob.SetReturnsDefault(CultureInfo.GetCultureInfo("en-US"));
            Texts.SetReturnsDefault("text {0}");
            Workstation.Utils.Constants.LocalizedConstantsService = Texts.Object;
            Rest = new RestService(new Mock<IEnvironmentService>().Object, new ClientFactory(), new Messenger(), glob.Object,
                Texts.Object, new Mock<IApplicationData>().Object, settings.Object);
            Rest.SetSessionTokens(Env, new RestSecurityTokens(new CookieCollection(), "tok"));
            Lookups = new RestAPIDataServiceLookups(Rest);
            Actions = new RestAPIDataServiceActions(Rest, Texts.Object);
            RestEnv = new RestEnvironment(Env);
            RestProject = new RestProject(RestEnv, Project);
        }

        public LocalServer.Request Last(string method)
        {
            LocalServer.Request found = null;
            foreach (var r in Server.Requests) if (r.Method == method) found = r;
            return found;
        }

        public void Dispose() => Server.Dispose();
    }
}
