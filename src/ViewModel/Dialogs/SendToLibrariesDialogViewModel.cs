/*
 * Lets the user publish one or more workstation objects to the libraries of chosen users and
 * groups, and notify them by email. Typing keywords starts a search in the first source object's
 * REST environment. Picking a result adds it to the selected list unless it is already selected or
 * already a recipient. GetShareLinkCommand works on a single SourceObject: it builds the share
 * link and fills AlreadyBeenSharedTo from the server's publish information. SendToLibrariesCommand
 * publishes every source object to the selection plus the current user, optionally emails
 * everyone, and on success closes the window through the messenger addressed by WindowId.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Model.Services;
using Workstation.Model.Services.Rest;
using Workstation.Model.Utils;
using Workstation.Model.Utils.EmailTemplates;
using Workstation.Utils;
using Workstation.Utils.Extensions;
using Workstation.View.Services;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Utils;

namespace Workstation.ViewModel.Dialogs
{
    /// <summary>
    /// SourceObjects should be set before any command or search runs, because the search and
    /// publish paths read the first element.
    /// </summary>
    public class SendToLibrariesDialogViewModel : WorkstationViewModelBase, IDisposable
    {
        private readonly IAPIDataServiceActions _apiDataServiceActions;
        private readonly IAPIUserGroupsServiceLookups _apiUserGroupsServiceLookups;
        private readonly ILocalizedConstantsService _localizedConstantsService;
        private IPublishDossierService _publishDossierService;
        /// <summary>
        /// Supplies the token that each keyword search runs under and is released in Dispose.
        /// </summary>
        private CancellationTokenHelper _cancellationTokenHelper;

        public SendToLibrariesDialogViewModel(IAPIDataServiceActions apiDataServiceActions, IMessenger messenger, IAPIUserGroupsServiceLookups apiUserGroupsServiceLookups, IPublishDossierService publishDossierService, ILocalizedConstantsService localizedConstantsService)
        {
            _apiDataServiceActions = apiDataServiceActions;
            _apiUserGroupsServiceLookups = apiUserGroupsServiceLookups;
            _localizedConstantsService = localizedConstantsService;
            _publishDossierService = publishDossierService;
            MessengerInstance = messenger;
            _cancellationTokenHelper = new CancellationTokenHelper();
        }

        private List<IWorkstationObject> _sourceObjects;
        /// <summary>
        /// Non-null only when exactly one object is being shared. With two or more source objects
        /// it is null, so the share link, unpublish and confirmation paths have no single object to
        /// work on.
        /// </summary>
        public IWorkstationObject SourceObject => _sourceObjects?.Count == 1 ? _sourceObjects.First() : null;

        public List<IWorkstationObject> SourceObjects
        {
            // Created lazily, so the getter never returns null; after assigning null, the next
            // read yields a fresh empty list.
            get => _sourceObjects ?? (_sourceObjects = new List<IWorkstationObject>());
            set
            {
                _sourceObjects = value;
                RaisePropertyChanged(nameof(SourceObjects));
            }
        }

        private string _parentWindowId;
        public string ParentWindowId
        {
            get => _parentWindowId;
            set => _parentWindowId = value;
        }

        private string _shareLink;
        public string ShareLink
        {
            get => _shareLink;
            set
            {
                _shareLink = value;
                RaisePropertyChanged(nameof(ShareLink));
            }
        }

        private ObservableCollection<EVRELORObjectDTO> _searchResultUsersAndUserGroups;
        public ObservableCollection<EVRELORObjectDTO> SearchResultUsersAndUserGroups
        {
            get => _searchResultUsersAndUserGroups;
            set
            {
                _searchResultUsersAndUserGroups = value;
                RaisePropertyChanged(nameof(SearchResultUsersAndUserGroups));
            }
        }

        private EVRELORObjectDTO _selectedUserOrUserGroup;
        public EVRELORObjectDTO SelectedUserOrUserGroup
        {
            get => _selectedUserOrUserGroup;
            set
            {
                _selectedUserOrUserGroup = value;

                // A pick is added only if it is non-null, its Id is not already in the selected
                // list, and its Id is not among the existing recipients. For example, picking Id
                // "g7" twice adds it once, and picking a user already in AlreadyBeenSharedTo adds
                // nothing. The property still stores the pick and raises its change notification
                // in every case.
                if (_selectedUserOrUserGroup != null && !SelectedUsersOrUserGroups.Any(u => u.Id == _selectedUserOrUserGroup.Id) && !AlreadyBeenSharedTo.Any(u=>u.Id == _selectedUserOrUserGroup.Id))
                {
                    SelectedUsersOrUserGroups.Add(_selectedUserOrUserGroup);
                    RaisePropertyChanged(nameof(SelectedUsersOrUserGroups));
                }

                RaisePropertyChanged(nameof(SelectedUserOrUserGroup));
            }
        }

        private ObservableCollection<EVRELORObjectDTO> _selectedUsersOrUserGroups = new ObservableCollection<EVRELORObjectDTO>();
        public ObservableCollection<EVRELORObjectDTO> SelectedUsersOrUserGroups
        {
            get => _selectedUsersOrUserGroups;
            set
            {
                _selectedUsersOrUserGroups = value;
                RaisePropertyChanged(nameof(SelectedUsersOrUserGroups));
            }
        }

        private ObservableCollection<EVRELORObjectDTO> _alreadyBeenSharedTo = new ObservableCollection<EVRELORObjectDTO>();
        public ObservableCollection<EVRELORObjectDTO> AlreadyBeenSharedTo
        {
            get => _alreadyBeenSharedTo;
            set
            {
                _alreadyBeenSharedTo = value;
                RaisePropertyChanged(nameof(AlreadyBeenSharedTo));
            }
        }

        private bool _isSearching;
        public bool IsSearching
        {
            get => _isSearching;
            set
            {
                _isSearching = value;
                RaisePropertyChanged(nameof(IsSearching));
            }
        }

        private bool _canShareToOthers = true;
        public bool CanShareToOthers
        {
            get => _canShareToOthers;
            set
            {
                _canShareToOthers = value;
                RaisePropertyChanged(nameof(CanShareToOthers));
            }
        }

        private string _searchKeyWords = string.Empty;
        public string SearchKeyWords
        {
            get => _searchKeyWords;
            set
            {
                _searchKeyWords = value;

                // Empty or whitespace-only text starts no search, and the previous results stay in
                // place. The search is fire-and-forget, so the setter returns at once while
                // results arrive later.
                if (!string.IsNullOrWhiteSpace(_searchKeyWords))
                    GetSearchResults(_cancellationTokenHelper.MutexCancellationToken).RunAsyncNoAwait();

                RaisePropertyChanged(nameof(SearchKeyWords));
            }
        }

        private async Task GetSearchResults(CancellationToken token)
        {
            // ShowBusy flips IsSearching on for the duration, and the using scope turns it off
            // again even if the lookup throws.
            using (new ShowBusy(WindowId, show => IsSearching = show))
            {
                // Only the first source object's environment is searched. If that environment is
                // not a RestEnvironment, no request is made.
                var environment = (SourceObjects.First().GetEnvironment() as RestEnvironment)?.EnvironmentDTO;

                if (environment != null)
                {
                    // SearchKeyWords is read when the call starts, so the request uses the text
                    // current at that moment.
                    var userOrUserGroup = await _apiUserGroupsServiceLookups.SearchUsersAndUserGroupsByName(environment, SearchKeyWords, SearchPattern.ContainsAnyWord, token).ConfigureAwait(false);

                    // A search whose token was cancelled by the time it returns does not overwrite
                    // the result list.
                    if (!token.IsCancellationRequested)
                        SearchResultUsersAndUserGroups = new ObservableCollection<EVRELORObjectDTO>(userOrUserGroup);
                }
            }
        }

        public RelayCommand SearchCommand => null;

        private bool _isFocused;
        public bool IsFocused
        {
            get => _isFocused;

            set
            {
                _isFocused = value;
                RaisePropertyChanged(nameof(IsFocused));
            }
        }
        

        private bool _isEmailEnabled = true;
        public bool IsEmailEnabled
        {
            get => _isEmailEnabled;
            set
            {
                if (_isEmailEnabled == value)
                    return;

                _isEmailEnabled = value;
                RaisePropertyChanged(nameof(IsEmailEnabled));
            }

        }

        private RelayCommand _getShareLinkCommand;
        /// <summary>
        /// Passes SourceObject, which is null when more than one object is selected.
        /// </summary>
        public RelayCommand GetShareLinkCommand => _getShareLinkCommand ?? (_getShareLinkCommand = new RelayCommand(async () => await GetShareLink(SourceObject)));


        /// <summary>
        /// Returns true once the link is set and every recipient lookup has finished. Any exception
        /// in the body is caught, shown in a popup that names the object, and turned into false.
        /// </summary>
        private async Task<bool> GetShareLink(IWorkstationObject restObject)
        {
            try
            {
                restObject.EnsureObjectNotNull(nameof(restObject));
                var project = restObject.Project as RestProject;
                project.EnsureObjectNotNull(nameof(project));
                var envDTO = project.EnvironmentDTO;
                var projectDto = project.ProjectDTO;

                envDTO.EnsureObjectNotNull("envDTO");

                string objectId = restObject.Id;
                // The share link is set before the publish information is requested, so it stays
                // in place even if that request fails.
                ShareLink = (restObject as RestObject).CreateShareLink();

                var publishInfo = await _apiDataServiceActions.GetPublishInformation(envDTO, projectDto, objectId);

                // If the publish information or its recipient list is null, AlreadyBeenSharedTo is
                // left as it was.
                var recipients = publishInfo?.Recipients;

                if (recipients != null)
                {
                    var envObject = SourceObject;

                 var restProject =  (envObject as RestObject).Project;

                    // A fresh collection on each call keeps repeated calls from adding the same
                    // recipients twice.
                    AlreadyBeenSharedTo = new ObservableCollection<EVRELORObjectDTO>();
                    var tasks = new List<Task>();

                    foreach(RecipientDTO recipient in recipients)
                    {
                        // One user lookup per recipient is started without awaiting, so the
                        // lookups run concurrently and entries appear in completion order rather
                        // than recipient order. Null lookups are skipped. If a lookup faults,
                        // reading Result inside the continuation throws; that fault is rethrown by
                        // Task.WhenAll and reaches the catch.
                        var task = _apiUserGroupsServiceLookups.GetUser(restProject.EnvironmentDTO,recipient.Id)
                            .ContinueWith(userOrUserGroup =>
                            {
                                if (userOrUserGroup.Result != null)
                                {
                                    // The continuation is not guaranteed to run on the UI thread,
                                    // so the bound collection is changed through the dispatcher.
                                    WorkstationDispatcher.Invoke(() =>
                                    {
                                        AlreadyBeenSharedTo.Add(userOrUserGroup.Result);
                                    });
                                }
                            });
                        tasks.Add(task);
                    }

                    // Waiting here means true is returned only after every lookup and its addition
                    // have finished.
                    await Task.WhenAll(tasks);
                }

                return true;
            }
            catch (Exception ex)
            {
                var msg = string.Format(_localizedConstantsService.PUBLISH_ARGUMENTS_MISSING, restObject?.Name);
                MessageBoxHelpers.PopupErrorMessage(ex, msg, WindowId, MessengerInstance);

                return false;
            }
        }

        private RelayCommand _cancelCommand;
        /// <summary>
        /// The message is addressed with WindowId, so only the window registered under that id
        /// reacts.
        /// </summary>
        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(() => MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Cancel), WindowId)));


        private RelayCommand _sendToLibrariesCommand;
        public RelayCommand SendToLibrariesCommand => _sendToLibrariesCommand ?? (_sendToLibrariesCommand = new RelayCommand(async () =>
        {
            // With nothing selected, the dialog simply closes and no publish or email happens.
            if (SelectedUsersOrUserGroups.IsEmpty())
            {
                MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Close), WindowId);
                return;
            }

            // Each selected entry becomes a RecipientDTO that carries only Id and Name. RunModal
            // runs the whole publish-and-notify sequence against this window.
            await PublishAndSendNotification(SelectedUsersOrUserGroups.Select(u => new RecipientDTO("", "") { Id = u.Id, Name = u.Name })).RunModal(WindowId, MessengerInstance);
        }));

        private async Task PublishAndSendNotification(IEnumerable<IOwner> selectedRecipients)
        {
            // Items that are not RestObject become null in this list. The environment is taken
            // from the first item only.
            var restObjects = SourceObjects.Select(p => p as RestObject).ToList();
            var restObject = restObjects?.First().GetEnvironment();

            // Without a REST environment the method returns early, and the dialog stays open.
            if (!(restObject is RestEnvironment env))
            {
                _logger.Debug("Escape the publish because there is no valid rest object selected.");
                return;
            }

            var envDTO = env.EnvironmentDTO;
            var currentUser = env.Owner;
            // Publishing goes to the selection plus the current user, but the emails below use
            // only the selection.
            var publishRecipients = GetPublishRecipients(currentUser, selectedRecipients);

            var publishSucceed = true;

            try
            {
                // If publishing fails, the error is shown and the method returns before any email
                // is sent, leaving the dialog open.
                await _publishDossierService.Publish(restObjects, publishRecipients);
            }
            catch(Exception ex)
            {
                MessageBoxHelpers.PopupErrorMessage(ex, _localizedConstantsService.SEND_TO_LIBRARIES_FAILED, WindowId, MessengerInstance);

                return;
            }

            if (IsEmailEnabled)
            {
                publishSucceed = await SendEmailNotifications(envDTO, restObjects, currentUser, selectedRecipients);
            }
            else
            {
                _logger.Info("Publish dossier is successful but email notification is disabled.");
                _logger.Info($"Shared Objects: {string.Join(", ", restObjects.Select(p => p.Name)).TruncateString(50)}");
                _logger.Info($"Recipients: {string.Join(", ", publishRecipients.Select(p => p.Name)).TruncateString(50)}");
            }

            // The dialog closes only after a successful publish, and only if emails are disabled
            // or were all sent. An email failure therefore keeps the dialog open even though
            // publishing already succeeded.
            if (publishSucceed)
            {
                MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Close), WindowId);
            }
        }

        /// <summary>
        /// Builds a new list from the given recipients, so the caller's sequence is not changed.
        /// </summary>
        private List<IOwner> GetPublishRecipients(IOwner currentUser, IEnumerable<IOwner> recipients)
        {
            var publishRecipients = new List<IOwner>(recipients);

            // The current user is appended only if they are neither an existing recipient nor
            // already in the list. For example, with current user "u1", selection [u2] and no
            // existing recipients, the result is [u2, u1]; if "u1" is already in
            // AlreadyBeenSharedTo, the result is [u2].
            if (currentUser != null && !AlreadyBeenSharedTo.Any(p => p.Id == currentUser.Id) && !publishRecipients.Any(p => p.Id == currentUser.Id))
            {
                publishRecipients.Add(currentUser);
            }

            return publishRecipients;
        }

        private async Task<bool> SendEmailNotifications(EnvironmentDTO envDTO, List<RestObject> restObjects, IOwner currentUser, IEnumerable<IOwner> recipients)
        {
            try
            {
                // A null server URL makes the Uri constructor throw, and the catch below reports
                // that failure.
                var serverUri = new Uri(envDTO?.DossierServerURL);
                // The share link is preferred. The fallback resolves "app/publish" against the
                // server URL as a relative reference, so a server path without a trailing slash
                // loses its last segment.
                var webLink = ShareLink ?? new Uri(serverUri, "app/publish").ToString();

                var publisherName = currentUser?.Name;

                // The publisher gets a confirmation mail only when the recipients include someone
                // other than themselves.
                if (currentUser != null && recipients.Any(p => p.Id != currentUser.Id))
                {
                    var publisherTemplate = SendEmailHelper.GenerateDossierPublisherEmailTemplate(restObjects, webLink);
                    var subject1 = publisherTemplate.Subject;
                    var body = publisherTemplate.TransformText();

                    await _apiDataServiceActions.SendEmail(envDTO, new List<string> { currentUser.Id }, EmailNotificationType.DOSSIER_PUBLICATION, subject1, body);
                }

                var receiverTemplate = SendEmailHelper.GenerateDossierReceiverEmailTemplate(restObjects, publisherName, webLink);
                var subject2 = receiverTemplate.Subject;
                var body2 = receiverTemplate.TransformText();

                // Every recipient, including the current user if they were selected, receives the
                // same receiver mail in one call.
                var receivers = recipients.Select(p => p.Id).ToList();
                await _apiDataServiceActions.SendEmail(envDTO, receivers, EmailNotificationType.DOSSIER_PUBLICATION, subject2, body2);

                return true;
            }
            catch (Exception ex)
            {
                // A sending failure is shown and reported as false, which keeps the dialog open.
                var msg = _localizedConstantsService.CANNOT_SEND_PUBLISH_EMAIL;
                MessageBoxHelpers.PopupErrorMessage(ex, msg, WindowId, MessengerInstance);

                return false;
            }
        }

        private RelayCommand<EVRELORObjectDTO> _removeFromSelectedListCommand;
        public RelayCommand<EVRELORObjectDTO> RemoveFromSelectedListCommand => _removeFromSelectedListCommand ?? (_removeFromSelectedListCommand = new RelayCommand<EVRELORObjectDTO>((user) =>
        {
            // The current pick is cleared next; because the setter ignores null, nothing is
            // re-added.
            SelectedUsersOrUserGroups.Remove(user);
            SelectedUserOrUserGroup = null;
        }));


        private RelayCommand<EVRELORObjectDTO> _unpublishObjectFromUserLibraryCommand;
        public RelayCommand<EVRELORObjectDTO> UnpublishObjectFromUserLibraryCommand => _unpublishObjectFromUserLibraryCommand ??
                                                                                    (_unpublishObjectFromUserLibraryCommand =
                                                                                        new RelayCommand<EVRELORObjectDTO>(
                                                                                            (user) =>
                                                                                            {
                                                                                                // The unpublish runs only if the user accepts the
                                                                                                // confirmation. Its task is not observed by the
                                                                                                // command.
                                                                                                Action confirmAction = async () => await ExecuteUnpublish(user);

                                                                                                // The object name is null when several objects are
                                                                                                // selected, but the command cannot execute in that
                                                                                                // case.
                                                                                                var msg = string.Format(_localizedConstantsService.UnPublishFromUserConfirmationFormat, SourceObject?.Name, user.Name);
                                                                                                MessageBoxHelpers.PopupConfirmation(msg, WindowId, confirmAction,null, MessengerInstance);
                                                                                            },
                                                                                            (user) => CanExecuteUnpublish(user)));

        private async Task ExecuteUnpublish(EVRELORObjectDTO user)
        {
            // This guard covers both an unset source and a multi-object selection, where
            // SourceObject is null.
            if (SourceObject == null)
            {
                _logger.Error("Attempt to unpublish empty object");
                return;
            }

            var env = (SourceObject.Project as RestProject)?.EnvironmentDTO;
            var proj = (SourceObject.Project as RestProject)?.ProjectDTO;
            var objectId = SourceObject.Id;

            try
            {
                await _apiDataServiceActions.UnpublishObjectFromUserLibrary(env, proj, objectId, user.Id);

                // The entry is removed from the shown recipients only after the server call
                // succeeds. On failure the list is left unchanged and an error naming the object
                // is shown.
                AlreadyBeenSharedTo.Remove(user);
            }
            catch (Exception ex)
            {
                var msg = string.Format(_localizedConstantsService.UnpublishObjectFailedFormat, SourceObject.Name);
                MessageBoxHelpers.PopupErrorMessage(ex, msg, WindowId, MessengerInstance);
            }
        }

        /// <summary>
        /// Enables unpublishing only for a single source object with a non-empty Id and a user with
        /// a non-empty Id.
        /// </summary>
        private bool CanExecuteUnpublish(EVRELORObjectDTO user)
        {
            return !string.IsNullOrEmpty(SourceObject?.Id) &&
                   !string.IsNullOrEmpty(user?.Id);
        }



        private RelayCommand _cleanKeyWordsCommand;
        /// <summary>
        /// Clearing sets an empty string, which the setter treats as no search, so the last results
        /// remain.
        /// </summary>
        public RelayCommand CleanKeyWordsCommand => _cleanKeyWordsCommand ?? (_cleanKeyWordsCommand =
                                                        new RelayCommand(() => SearchKeyWords = string.Empty));


        private RelayCommand _focusCommand;
        public RelayCommand FocusCommand => _focusCommand ?? (_focusCommand = new RelayCommand(() => IsFocused = true));


        private RelayCommand _lostFocusCommand;
        /// <summary>
        /// Losing focus also clears the keywords, with the same no-search effect.
        /// </summary>
        public RelayCommand LostFocusCommand => _lostFocusCommand ?? (_lostFocusCommand = new RelayCommand(() =>
        {
            IsFocused = false;
            SearchKeyWords = string.Empty;
        }));

        /// <summary>
        /// Standard dispose pattern. There is no finalizer, so the suppress call has no finalizer
        /// to skip.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the managed cancellation helper needs releasing, and only on an explicit
            // Dispose call.
            if (disposing)
                _cancellationTokenHelper.Dispose();
        }
    }
}
