/*
 * Builds the editor view models the way the program assembles them. Their REST-facing services
 * come from a RestSession, and the rest are Moq mocks. Infrastructure also installs the static
 * texts service, so any view model built through these helpers finds program texts in place.
 * TimeoutAfter lets tests await callbacks from mocks without risking a hang.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Workstation.Model.Services;
using Workstation.Model.Services.Rest;
using Workstation.Tests.Support;
using Workstation.ViewModel;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Operations;
using Workstation_Integration;

namespace Workstation.Tests.Editors
{
    /// <summary>The editor view models as the program joins them, over the REST services of a RestSession.</summary>
    internal static class EditorViewModels
    {
        /// <summary>
        /// One mock shared by every caller. The static constants point at it from the first
        /// UseProgramTexts call onward.
        /// </summary>
        private static readonly ILocalizedConstantsService Texts = new Mock<ILocalizedConstantsService>().Object;

        /// <summary>The program's constants read their texts (new-dossier, local-project names) through this service.</summary>
        public static void UseProgramTexts() => Workstation.Utils.Constants.LocalizedConstantsService = Texts;

        /// <summary>
        /// A caller's messenger lets a test catch the messages the view model sends. Without one, a
        /// fresh Messenger is used.
        /// </summary>
        public static IInfrastructureService Infrastructure(IMessenger messenger = null)
        {
            UseProgramTexts();
            var infrastructure = new Mock<IInfrastructureService>();
            infrastructure.SetupGet(i => i.Messenger).Returns(messenger ?? new Messenger());
            infrastructure.SetupGet(i => i.LocalizedConstantsService).Returns(new Mock<ILocalizedConstantsService>().Object);
            return infrastructure.Object;
        }

        public static DossierEditorViewModel Dossier(RestSession srv, IOnetierSingleInstance onetier, IMessenger messenger = null)
        {
            var actions = srv.Actions;
            var files = new Mock<IMSTRFileService>().Object;
            // The actions and the file service are shared between the view model and its editing
            // service, as the program does. The live adapters talk to the session's REST client.
            return new DossierEditorViewModel(actions, new EditingDossierService(actions, files), onetier,
                new Mock<IPublishDossierService>().Object, new Mock<ICertifyRestObjectService>().Object,
                new LiveDossierAdaptService(actions, new LiveDossierService(srv.Rest)),
                new LiveDataImportAdaptService(srv.Rest, srv.Environments.Object),
                Infrastructure(messenger), srv.Environments.Object, files);
        }

        /// <summary>
        /// Waits for the task or for the given number of seconds (20 by default), whichever
        /// finishes first.
        /// </summary>
        public static async Task<T> TimeoutAfter<T>(this Task<T> task, int seconds = 20)
        {
            // WhenAny returns the delay task if it finishes first, and that case is reported as a
            // TimeoutException.
            if (await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(seconds))) != task)
                throw new TimeoutException();
            // Awaiting the finished task again yields its result, or rethrows its exception.
            return await task;
        }
    }
}
