using System;
using System.Globalization;
using System.Linq;
using System.Net;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Model.Services.Infrastructures;
using Workstation.Model.Services.Rest;
using Workstation.Utils.Secure;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Services;

namespace Workstation.Tests.Support
{
    /// <summary>
    /// The program's RestService over the real ClientFactory, logged in to a LocalServer by a session token, with mocks
    /// for the services around it; the data services over it, and its environment with one project as the tree holds them.
    /// </summary>
    public sealed class RestSession : IDisposable
    {
        public LocalServer Server { get; } = new LocalServer();
        /// <summary>The localized texts the services are built with: a placeholder for every string (a test that checks a text sets it up).</summary>
        public Mock<ILocalizedConstantsService> Texts { get; } = PlaceholderTexts();
        public Mock<IEnvironmentService> Environments { get; } = new Mock<IEnvironmentService>();
        public Messenger Messenger { get; } = new Messenger();
        public EnvironmentDTO Env { get; }
        public RestService Rest { get; }
        public RestAPIDataServiceLookups Lookups { get; }
        public RestAPIDataServiceActions Actions { get; }
        public RestEnvironment Environment { get; }
        public RestProject Project { get; }

        /// <param name="path">The path of the REST server in the environment's URL (as "Library/").</param>
        public RestSession(string path = "")
        {
            Env = EnvironmentAt(Server.BaseUrl + path, id: 7);
            Env.Status = ConnectionStatus.Connected;
            Rest = Service(Environments.Object, Messenger, Texts.Object);
            Rest.SetSessionTokens(Env, new RestSecurityTokens(new CookieCollection(), "token-1"));
            Lookups = new RestAPIDataServiceLookups(Rest);
            Actions = new RestAPIDataServiceActions(Rest, Texts.Object);
            Environment = new RestEnvironment(Env);
            Project = new RestProject(Environment, new ProjectDTO { Id = "P1", Name = "Tutorial" });
            Environment.Children.Add(Project);
        }

        /// <summary>The last request of that method the server got.</summary>
        public LocalServer.Request Last(string method) => Server.Requests.Last(r => r.Method == method);

        public void Dispose() => Server.Dispose();

        /// <summary>The program's RestService with no session (it logs in when a request needs one); the services around it mocked.</summary>
        public static RestService Service(IEnvironmentService environments = null, IMessenger messenger = null, ILocalizedConstantsService texts = null)
        {
            var settings = new Mock<ISettings>();
            settings.SetupGet(s => s.ClientTimeout).Returns(TimeSpan.FromSeconds(20));
            var globalization = new Mock<IGlobalizationService>();
            globalization.SetReturnsDefault(CultureInfo.GetCultureInfo("en-US"));
            return new RestService(environments ?? new Mock<IEnvironmentService>().Object, new ClientFactory(), messenger ?? new Messenger(),
                globalization.Object, texts ?? PlaceholderTexts().Object, new Mock<IApplicationData>().Object, settings.Object);
        }

        /// <summary>Localized texts where every string is a non-empty placeholder (the validators need one).</summary>
        public static Mock<ILocalizedConstantsService> PlaceholderTexts()
        {
            var texts = new Mock<ILocalizedConstantsService>();
            texts.SetReturnsDefault("text {0}");
            return texts;
        }

        /// <summary>An environment of the server at url as the connection dialog saves it: user alice, password pw.</summary>
        public static EnvironmentDTO EnvironmentAt(string url, AuthenticationMode mode = AuthenticationMode.Standard, int id = 1)
        {
            return new EnvironmentDTO
            {
                Id = id, EnvironmentName = "test", DossierServerURL = url, AuthenticationMode = mode,
                UserName = "alice", EncryptedPassword = "pw".ToSecureString().Encrypt(), Status = ConnectionStatus.Connecting,
            };
        }
    }
}
