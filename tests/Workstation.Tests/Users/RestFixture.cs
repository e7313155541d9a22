using System;
using System.Linq;
using System.Net;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Model.Services.Infrastructures;
using Workstation.Model.Services.Rest;
using Workstation.Tests.Support;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Services;

namespace Workstation.Tests.Users
{
    /// <summary>The program's RestService on the real ClientFactory, logged in to a LocalServer by a session token.</summary>
    public sealed class RestFixture : IDisposable
    {
        public LocalServer Server { get; } = new LocalServer();
        public EnvironmentDTO Env { get; }
        public RestService Rest { get; }
        public Mock<ILocalizedConstantsService> Texts { get; } = new Mock<ILocalizedConstantsService>();

        public RestFixture()
        {
            Texts.SetupGet(t => t.INVALID_LIST_PROVIDED).Returns("invalid list");
            Texts.SetupGet(t => t.INVALID_VALUE_PROVIDED).Returns("invalid value");
            Texts.SetupGet(t => t.INVALID_ID_PROVIDED).Returns("invalid id");
            var settings = new Mock<ISettings>();
            settings.SetupGet(s => s.ClientTimeout).Returns(TimeSpan.FromSeconds(20));
            Env = new EnvironmentDTO { Id = 7, DossierServerURL = Server.BaseUrl + "Library/", Status = ConnectionStatus.Connected };
            Rest = new RestService(new Mock<IEnvironmentService>().Object, new ClientFactory(), new Messenger(),
                new Mock<IGlobalizationService>().Object, Texts.Object, new Mock<IApplicationData>().Object, settings.Object);
            Rest.SetSessionTokens(Env, new RestSecurityTokens(new CookieCollection(), "token-1"), true);
        }

        public LocalServer.Request Last(string method) => Server.Requests.Last(r => r.Method == method);

        public void Dispose() => Server.Dispose();
    }
}
