/*
 * Subclasses the program's EnvironmentService so tests can build it with mocks for its
 * dependencies. A test can pass an optional DB service, and can set a REST service and a
 * cached-environment map straight into the base class's protected members.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Workstation.Model.Domain;
using Workstation.Model.Services;
using Workstation.Model.Services.Cloud;
using Workstation.Model.Services.DB;
using Workstation.ViewModel.Services;
using Xunit;

namespace Workstation.Tests.Startup
{
    /// <summary>The program's EnvironmentService, with the REST service and cached environments a test gives it.</summary>
    internal class StartupEnvironmentService : EnvironmentService
    {
        public StartupEnvironmentService(IDBAPIService db = null, IRestService rest = null)
            : base(Mock.Of<ISettings>(), db ?? Mock.Of<IDBAPIService>(), new Messenger(), Mock.Of<ICloudManagerServices>(),
                   Mock.Of<ILocalizedConstantsService>(), Mock.Of<IRestEnvironmentPAManageService>())
        {
            // Assigned after the base constructor has run; it is null when the test passes no REST
            // service.
            _protectedRestService = rest;
        }

        public Dictionary<string, IWorkstationEnvironment> Cached
        {
            set { CachedEnvironments = value; }
        }
    }
}
