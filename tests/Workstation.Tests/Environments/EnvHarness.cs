using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Workstation.Model.DTO;
using Workstation.Model.Services;
using Workstation.Model.Services.Cloud;
using Workstation.Model.Services.DB;
using Workstation.Model.Services.Rest;
using Workstation.Tests.Support;
using Workstation.ViewModel.Services;

namespace Workstation.Tests.Environments
{
    /// <summary>
    /// The program's EnvironmentService over the real RestService; the database and the settings are mocks.
    /// (Its connect/test paths name WPF's MessageBoxImage, which Mono can't load: tests reach its other paths.)
    /// </summary>
    internal sealed class EnvHarness
    {
        private sealed class Located : EnvironmentService
        {
            public Located(ISettings s, IDBAPIService db, IMessenger m, ICloudManagerServices c,
                ILocalizedConstantsService l, IRestEnvironmentPAManageService pa, IWorkstationServiceLocator locator)
                : base(s, db, m, c, l, pa) { _workstationServiceLocator = locator; }
        }

        public readonly Messenger Messenger = new Messenger();
        public readonly RestService Rest;
        public readonly Mock<IDBAPIService> Db = new Mock<IDBAPIService>();
        public readonly List<EnvironmentDTO> Recent = new List<EnvironmentDTO>();
        public readonly EnvironmentService Service;

        static EnvHarness()
        {
            // The service's local environment and the dialog's titles read the localized texts through Constants.
            Workstation.Utils.Constants.LocalizedConstantsService = RestSession.PlaceholderTexts().Object;
        }

        /// <param name="cloud">The cloud service; a mock when none is given.</param>
        public EnvHarness(ICloudManagerServices cloud = null)
        {
            var constants = RestSession.PlaceholderTexts().Object;
            var settings = new Mock<ISettings>();
            settings.SetupGet(s => s.RecentEnvironments).Returns(Recent);
            Db.Setup(d => d.GetEnvironments()).ReturnsAsync(new List<EnvironmentDTO>());
            Db.Setup(d => d.UpsertEnvironmentDTO(It.IsAny<EnvironmentDTO>())).ReturnsAsync((EnvironmentDTO e) => new EnvironmentDTO(e) { Id = e.Id > 0 ? e.Id : 7 });
            var locator = new Mock<IWorkstationServiceLocator>();
            Service = new Located(settings.Object, Db.Object, Messenger, cloud ?? new Mock<ICloudManagerServices>().Object, constants,
                new RestEnvironmentPAManageService(constants, Messenger), locator.Object);
            Rest = RestSession.Service(Service, Messenger);
            locator.Setup(l => l.GetInstance<IRestService>()).Returns(Rest);
            locator.Setup(l => l.GetInstance<IConsulActionsService>()).Returns(new Mock<IConsulActionsService>().Object);
        }
    }
}
