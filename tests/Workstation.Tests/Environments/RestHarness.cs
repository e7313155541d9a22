using System.Globalization;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Model.Services.Infrastructures;
using Workstation.Model.Services.Rest;
using Workstation.Utils.Secure;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Services;

namespace Workstation.Tests.Environments
{
    /// <summary>The program's RestService over the real ClientFactory, with mocks for the services around it.</summary>
    internal sealed class RestHarness
    {
        public readonly Mock<IEnvironmentService> Environments = new Mock<IEnvironmentService>();
        public readonly Messenger Messenger;
        public readonly RestService Rest;

        public RestHarness(IEnvironmentService environments = null, Messenger messenger = null)
        {
            Messenger = messenger ?? new Messenger();
            var globalization = new Mock<IGlobalizationService>();
            var us = CultureInfo.GetCultureInfo("en-US");
            globalization.SetupGet(g => g.MetadataLocale).Returns(us);
            globalization.SetupGet(g => g.WarehouseDataLocale).Returns(us);
            globalization.SetupGet(g => g.DisplayLocale).Returns(us);
            globalization.SetupGet(g => g.MessagesLocale).Returns(us);
            globalization.SetupGet(g => g.NumberLocale).Returns(us);
            var settings = new Mock<ISettings>();
            settings.SetupGet(s => s.ClientTimeout).Returns(System.TimeSpan.FromSeconds(20));
            var appData = new Mock<IApplicationData>();
            Rest = new RestService(environments ?? Environments.Object, new ClientFactory(), Messenger, globalization.Object,
                Texts(), appData.Object, settings.Object);
        }

        /// <summary>Localized texts: every string is its own non-empty placeholder (the validators need one).</summary>
        public static ILocalizedConstantsService Texts()
        {
            return new Mock<ILocalizedConstantsService> { DefaultValueProvider = new TextProvider() }.Object;
        }

        private sealed class TextProvider : LookupOrFallbackDefaultValueProvider
        {
            public TextProvider() { Register(typeof(string), (type, mock) => "text"); }
        }

        public static EnvironmentDTO Env(string url, AuthenticationMode mode = AuthenticationMode.Standard, int id = 1)
        {
            return new EnvironmentDTO
            {
                Id = id, EnvironmentName = "test", DossierServerURL = url, AuthenticationMode = mode,
                UserName = "alice", EncryptedPassword = "pw".ToSecureString().Encrypt(), Status = ConnectionStatus.Connecting,
            };
        }
    }
}
