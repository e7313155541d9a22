/*
 * Backs a dialog that creates and opens a share link for a REST object. Setting RestObject
 * rebuilds the dialog title. GetShareLinkCommand validates the current object and stores the
 * created link in ShareLink, which then refreshes whether OpenURLCommand may run. OpenURLCommand
 * passes that link and the object's project environment to the injected browser service.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Diagnostics.CodeAnalysis;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Extensions;
using Workstation.Utils;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Utils;

namespace Workstation.ViewModel
{
    public class GetShareLinkDialogViewModel : WorkstationViewModelBase
    {
        readonly IOpenWebBrowserService _openExternalWebBrowser;
        RestObject _restObject;
        string     _shareLink;

        RelayCommand _getShareLinkCommand;
        RelayCommand _openURLCommand;

        string _title = string.Empty;

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public GetShareLinkDialogViewModel(IOpenExternalWebBrowserService openExternalWebBrowser, IMessenger messenger)
        {
            _openExternalWebBrowser = openExternalWebBrowser;
            MessengerInstance = messenger;
        }

        public RestObject RestObject
        {
            get { return _restObject; }
            set
            {
                // The title is rebuilt only when a different object is assigned; a null object
                // formats its name as empty text.
                if (_restObject != value)
                {
                    _restObject = value;
                    Title = string.Format(Constants.GET_LINK_FOR, _restObject?.Name);
                    RaisePropertyChanged();
                }
            }
        }

        public string ShareLink
        {
            get { return _shareLink; }
            set
            {
                _shareLink = value;
                RaisePropertyChanged();
                // Without this signal, a bound control would not re-query CanOpenURL and would
                // keep OpenURLCommand disabled after a link is created.
                OpenURLCommand.RaiseCanExecuteChanged();
            }
        }

        public string Title
        {
            get { return _title; }
            private set
            {
                if (_title != value)
                {
                    _title = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Created lazily on first access and then reused; each run acts on whatever RestObject
        /// holds at that moment.
        /// </summary>
        public RelayCommand GetShareLinkCommand => _getShareLinkCommand ?? (_getShareLinkCommand = new RelayCommand(() => { GetShareLink(RestObject); }));

        bool GetShareLink(RestObject restObject)
        {
            // If validation throws, an error naming the object is shown, ShareLink keeps its old
            // value and false is returned.
            try
            {
                    RestObjectEditorHelpers.EnsureRestObjectValidation(restObject);
            }
            catch (Exception e)
            {
                var message = string.Format(Constants.PUBLISH_ARGUMENTS_MISSING, restObject?.Name);
                MessageBoxHelpers.PopupErrorMessage(e, message, WindowId, MessengerInstance);
                return false;
            }

            this.ShareLink = restObject.CreateShareLink();
            return true;
        }

        public RelayCommand OpenURLCommand => _openURLCommand ?? (_openURLCommand = new RelayCommand(OpenURL, CanOpenURL));

        void OpenURL()
        {
            // The environment comes from the object's project; a missing object or project passes
            // null instead.
            this._openExternalWebBrowser.OpenWebBrowser(RestObject?.Project?.EnvironmentDTO, ShareLink, false, WindowId, null);
        }

        bool CanOpenURL()
        {
            // Any non-null link, even an empty one, enables opening.
            return ShareLink != null;
        }
    }
}
