using System;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Workstation.Model.DTO;
using Workstation.Model.Services;
using Workstation.Model.Services.Infrastructures;
using Workstation.Model.Services.Rest;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Services;

namespace Workstation.Tests.Applications
{
    /// <summary>The program's RestService with the real ClientFactory; the rest mocked.</summary>
    public static class RestServices
    {
        public static RestService Create()
        {
            var settings = new Mock<ISettings>();
            settings.Setup(s => s.ClientTimeout).Returns(TimeSpan.FromSeconds(30));
            return new RestService(new Mock<IEnvironmentService>().Object, new ClientFactory(), new Messenger(),
                new Mock<IGlobalizationService>().Object, Constants().Object, new Mock<IApplicationData>().Object, settings.Object);
        }

        /// <summary>A connected session to the server at url (as after B2's login).</summary>
        public static RestService Connected(EnvironmentDTO env)
        {
            var rest = Create();
            rest.SetSessionTokens(env, new RestSecurityTokens(null, "tok"));
            return rest;
        }

        public static EnvironmentDTO Env(string url) => new EnvironmentDTO { Id = 3, EnvironmentName = "E", DossierServerURL = url, Status = Model.Enums.ConnectionStatus.Connected };

        public static Mock<ILocalizedConstantsService> Constants()
        {
            var c = new Mock<ILocalizedConstantsService>();
            c.Setup(x => x.Unlimited).Returns("Unlimited");
            c.Setup(x => x.DefaultQuota).Returns("Default");
            c.Setup(x => x.INVALID_VALUE_PROVIDED).Returns("invalid value");
            c.Setup(x => x.APPLICATION_NAME_EMPTY).Returns("name empty");
            c.Setup(x => x.APPLICATION_NAME_EXISTS).Returns("name exists");
            c.Setup(x => x.ProjectSettingNotExist).Returns("setting {0} missing");
            return c;
        }
    }
}
