/*
 * Drives a cover page editing window for a preview object that is either a REST-backed object or a
 * local file. SaveChanges applies the new cover page URL through the path matching the object's
 * type and closes the window only when that succeeds. Failures are shown in an error popup and
 * logged, and the window stays open. SourceObject must be set before GetOriginalUrl or GetBaseUrl
 * is called.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Threading.Tasks;
using Workstation.Model.Domain;
using Workstation.Model.Services;
using Workstation.Model.Services.RestServer;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation_Integration;
using MessageBoxHelpers = Workstation.ViewModel.Utils.MessageBoxHelpers;
using Workstation.ViewModel.WebBrowserBridges;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.Domain.Local;

namespace Workstation.ViewModel.Widgets
{
    public class CoverPageViewModel : BrowserViewModel, ICoverPageWindowServiceProvider
    {
        IOnetierSingleInstance _onetierSingleInstance;
        IAPIDataServiceActions _apiDataServiceActions;

        public CoverPageViewModel(IMessenger localMessenger, IAPIDataServiceActions apiDataServiceActions, IOnetierSingleInstance onetierSingleInstance)
        {
            MessengerInstance = localMessenger;

            _apiDataServiceActions = apiDataServiceActions;
            _onetierSingleInstance = onetierSingleInstance;
        }

        public string ParentWindowId { get; set; }

        public IPreviewObject SourceObject { get; set; }

        public string GetOriginalUrl()
        {
            return SourceObject.OriginalCoverPageUrl;
        }

        public string GetBaseUrl()
        {
            return SourceObject.BaseUrl;
        }

        public async Task SaveChanges(string coverPageUrl)
        {
            bool isChangeApplied = await ApplyCoverPageChanges(coverPageUrl);
            if (isChangeApplied)
            {
                MessengerInstance.Send(new GalaSoft.MvvmLight.Messaging.GenericMessage<WindowActions>(WindowActions.Close), WindowId);
            }
        }

        private async Task<bool> ApplyCoverPageChanges(string coverPageUrl)
        {
            try
            {
                // RestObject is checked first; a source of any other type, including null, skips
                // both branches and counts as applied, so the window closes.
                if (SourceObject is RestObject)
                {
                    await UpdateRestObjectCoverPage(SourceObject as RestObject, coverPageUrl);
                }
                else if (SourceObject is LocalFileInfo)
                {
                    return UpdateLocalFileCoverPage(SourceObject as LocalFileInfo, coverPageUrl);
                }

                return true;
            }
            catch (System.Exception ex)
            {
                // Both update paths report failure by throwing, and this handler turns any
                // exception into a popup and a log entry; the name is null in the message when the
                // source is not an IWorkstationObject.
                string errorMessage = string.Format(Constants.CHANGE_COVERPAGE_FAILED, (SourceObject as IWorkstationObject)?.Name);
                MessageBoxHelpers.PopupErrorMessage(ex, errorMessage, WindowId, MessengerInstance);
                _logger.Error(errorMessage);
                return false;
            }
        }

        private bool UpdateLocalFileCoverPage(LocalFileInfo localFileInfo, string coverPageUrl)
        {
            // A null URL becomes an empty string; otherwise surrounding whitespace is removed
            // before it is passed on.
            var coverPagePath = coverPageUrl?.Trim() ?? string.Empty;

            string errorMessage = null;
            if(!_onetierSingleInstance.UpdateLocalCoverPage(localFileInfo.Location, coverPagePath, out errorMessage))
            {
                // A false result becomes an exception carrying the returned error text, so
                // ApplyCoverPageChanges reports it like any other failure.
                throw new System.Exception(errorMessage);
            }

            //reset local cover page
            localFileInfo.CoverPage = null;
            localFileInfo.CoverPageUri = null;

            return true;
        }

        private async Task UpdateRestObjectCoverPage(RestObject restObject, string coverPageUrl)
        {
            // Builds a data object from the REST object's DTO, project and parent, then sends its
            // environment, project and object DTOs with the new URL. The DTO returned by the
            // update replaces the one on that built object, not on restObject.
            var originalObject = EVRELORDataObjectHelper.Create(restObject.EVRELORObjectDTO, restObject.Project, restObject.ParentDataObject);
            var project = originalObject.Project;
            var environmentDTO = project.Environment.EnvironmentDTO;
            var projectDTO = project.ProjectDTO;
            var objectDTO = originalObject.EVRELORObjectDTO;
            objectDTO = await _apiDataServiceActions.UpdateEVRELORObject(environmentDTO, projectDTO, objectDTO, null, null, null, coverPageUrl);
            // update object DTO
            originalObject.EVRELORObjectDTO = objectDTO;
        }

        public void CancelWindow()
        {
            // Sends on this instance's messenger keyed by WindowId, the same way the Close action
            // is sent after a successful save.
            MessengerInstance.Send(new GalaSoft.MvvmLight.Messaging.GenericMessage<WindowActions>(WindowActions.Cancel), WindowId);
        }
    }
}
