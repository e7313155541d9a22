/*
 * Backs a dialog for creating or editing a server connection: the wrapper properties read and
 * write one EnvironmentDTO, and each edit re-runs validation and refreshes whether saving or
 * continuing is allowed. Entering a new server URL, or swapping in a whole DTO from a file or an
 * existing environment, starts a background check of the server version and then loads the
 * server's authentication modes. That check either fills AvailableAuthenticationModes or clears it
 * and attaches an error to ServerUrl. The dialog ends by sending a Close or Cancel window message
 * under WindowId: after a successful save, on continue, on cancel or after connecting to a found
 * environment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using Newtonsoft.Json;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.Services;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Utils;

namespace Workstation.ViewModel
{
    /// <summary>
    /// Validation state, the messenger, WindowId and the logger are used but not declared in this
    /// class, so they come from the generic base.
    /// </summary>
    public class ConnectionViewModel : ValidateWorkstationViewModelBase<ConnectionViewModel>, IDisposable
    {
        private readonly IRestService _restService;
        private RelayCommand _saveConnection;
        private RelayCommand _continueCommand;
        private bool _isEditing;
        /// <summary>
        /// Stays false until a successful authentication lookup sets it from the server's answer.
        /// </summary>
        private bool _useUsherAsSamlProvider = false;
        private readonly IEnvironmentService _environmentService;
        private RelayCommand _cancelCmd;
        private readonly CancellationTokenHelper _cancellationTokenHelper;
        private RelayCommand _clearRecentCmd;
        private RelayCommand _connectFoundEnvironmentCmd;
        private EnvironmentDTO _environment;
        private Uri _fileLocation;
        private RelayCommand _browseCommand;
        private string _guiTitle = string.Empty;
        private RelayCommand<string> _loadValuesFromURICommand;
        private readonly ILocalizedConstantsService _localizedConstantsService;
        /// <summary>
        /// Has three states. An empty list means a lookup is pending after a URL edit, null means
        /// there is no usable URL or the lookup failed, and a filled list holds the modes the
        /// server reported.
        /// </summary>
        private List<AuthenticationMode> _availableAuthenticationModes = new List<AuthenticationMode>();

        public ConnectionViewModel(IEnvironmentService envService,
            IMessenger messenger,
            IRestService restService,
            AbstractValidator<ConnectionViewModel> validator,
            ILocalizedConstantsService localizedConstantsService)
        {
            _environmentService = envService;
            MessengerInstance = messenger;
            _restService = restService;
            _guiTitle = Constants.CONNECT_TO_NEW_ENVIRONMENT;
            _validator = validator;
            _localizedConstantsService = localizedConstantsService;

            _cancellationTokenHelper = new CancellationTokenHelper();
            // Only these two property names are added to the base filter; AuthenticationMode is
            // left out.
            ValidationErrorsFilter.Add("EnvironmentName");
            ValidationErrorsFilter.Add("ServerUrl");
        }

        public string GuiTitle
        {
            get
            {
                return _guiTitle;
            }
            set
            {
                if (_guiTitle == value)
                {
                    return;
                }

                _guiTitle = value;
                RaisePropertyChanged(nameof(GuiTitle));
            }
        }

        public RelayCommand SaveConnection
        {
            get
            {
                // Created once on first access, so every later call returns the same instance. Its
                // RaiseCanExecuteChanged is called after each validation pass.
                return _saveConnection ?? (_saveConnection = new RelayCommand(
                                               ExecuteSaveConnection,
                                               () => !HasErrors));
            }
        }

        public RelayCommand ContinueCommand
        {
            get
            {
                return _continueCommand ?? (_continueCommand = new RelayCommand(
                CloseWindowAndReturnEnv, () => !HasErrors));
            }
        }

        public bool IsEditing
        {
            get
            {
                return _isEditing;
            }
            private set
            {
                _isEditing = value;
                if (value)
                {
                    // Only a true value changes the title; setting false leaves the current title
                    // as it is.
                    GuiTitle = _localizedConstantsService.CONNECTION_EDIT_ENV_TITLE;
                }
            }
        }

        public bool IsSendDiagnosticsConnection { get; set; }

        #region EnvironmentDTO Properties
        public string EnvironmentName
        {
            get
            {
                // Reading EnvironmentDto creates an empty DTO on first use, so the wrappers never
                // see null.
                return EnvironmentDto.EnvironmentName;
            }
            set
            {
                if (EnvironmentDto.EnvironmentName == value)
                {
                    return;
                }

                EnvironmentDto.EnvironmentName = value;
                RaisePropertyChanged(nameof(EnvironmentName));
                Validate();
            }
        }

        #region Serverless URLs

        public string ServerUrl
        {
            get
            {
                return EnvironmentDto?.DossierServerURL;
            }
            set
            {
                var refinedUrl = value?.Trim();
                if (EnvironmentDto.DossierServerURL == refinedUrl)
                {
                    return;
                }

                EnvironmentDto.DossierServerURL = refinedUrl;
                RaisePropertyChanged(nameof(ServerUrl));
                Validate();

                // Reads the validation results right after Validate() has been started. The URL
                // check is gated on whether they hold a ServerUrl error.
                var urlValidationError = _validationResults?.Errors.FirstOrDefault(ve => ve.PropertyName.Equals(nameof(ServerUrl)));

                // Clearing to an empty list, not null, tells bindings a lookup is under way. The
                // error branch below replaces it with null.
                AvailableAuthenticationModes =  new List<AuthenticationMode>();

                if (urlValidationError == null)
                {
                    CheckServerVersionAndRefreshAuthModes(refinedUrl, _cancellationTokenHelper.MutexCancellationToken)
                            .RunAsyncNoAwait();
                }
                else
                {
                    AvailableAuthenticationModes = null;
                }
            }
        }

        public List<AuthenticationMode> AvailableAuthenticationModes
        {
            get { return _availableAuthenticationModes; }
            private set
            {
                if(_availableAuthenticationModes == value)
                    return;
                _availableAuthenticationModes = value;
                RaisePropertyChanged(nameof(AvailableAuthenticationModes));
            }
        }

        public bool UseUsherAsSamlProvider
        {
            get { return _useUsherAsSamlProvider;}
            private set
            {
                _useUsherAsSamlProvider = value;
                RaisePropertyChanged(nameof(UseUsherAsSamlProvider));
            }
        }

        #endregion //Serverless Urls

        #region Authentication

        public AuthenticationMode AuthenticationMode
        {
            get
            {
                return EnvironmentDto.AuthenticationMode;
            }

            set
            {
                if (EnvironmentDto.AuthenticationMode == value)
                {
                    return;
                }

                EnvironmentDto.AuthenticationMode = value;
                RaisePropertyChanged(nameof(AuthenticationMode));
                Validate();
            }
        }

        #endregion //Authentication

        #endregion //EnvironmentDTO Properties

        private void Validate()
        {
            ValidateAsync().RunAsyncNoAwait();
        }

        private async Task ValidateAsync()
        {
            // Runs the default synchronous rules first. Only when they all pass is the "IsUnique"
            // rule set run asynchronously, and its results replace the first ones.
            var results = _validator.Validate(this);
            if (results.IsValid)
            {
                results = await _validator.ValidateAsync(this, new CancellationToken(), ruleSet: "IsUnique");
            }

            UpdateValidationResults(results);
            // Both commands gate on !HasErrors, so they must re-query CanExecute after each result
            // update. Without that, buttons would stay enabled or disabled on stale state.
            SaveConnection.RaiseCanExecuteChanged();
            ContinueCommand.RaiseCanExecuteChanged();
        }

        public RelayCommand CancelCommand
        {
            get { return _cancelCmd ?? (_cancelCmd = new RelayCommand(() =>
            {
                var message = new GenericMessage<WindowActions>(WindowActions.Cancel);
                // Cancel is sent only to the window registered under this view model's WindowId.
                MessengerInstance.Send(message, WindowId);
            })
            ); }
        }

        /// <summary>
        /// 1) Clears all recent environments saved to the user profile.
        /// 2) Can only be used when there is at least one recent environment stored to the user profile.
        /// </summary>
        public RelayCommand ClearRecentCmd
        {
            get
            {
                return _clearRecentCmd ?? (_clearRecentCmd = new RelayCommand(
                        () =>
                        {
                            _environmentService.ClearRecentEnvironments();
                            // RecentEnvironments asks the service on each read, so this
                            // notification makes bindings fetch the now-empty list.
                            RaisePropertyChanged(nameof(RecentEnvironments));
                        },
                        () => _environmentService.GetRecentEnvironments().Any()));
            }
        }

        #region Connect to environment by Url
        public RelayCommand ConnectFoundEnvironmentCmd
        {
            get
            {
                // The lambda is async void inside the command, so every failure has to be caught
                // here; the catch below turns exceptions into an error popup.
                return _connectFoundEnvironmentCmd ?? (_connectFoundEnvironmentCmd = new RelayCommand(async () =>
               {
                   try
                   {
                       var environment = await _environmentService.GetEnvironmentByUrl(ServerUrl);
                       var restEnvironment = environment as RestEnvironment;
                       // Any result that is not a RestEnvironment, null included, is reported as
                       // "not found", and no connection is attempted.
                       if (restEnvironment == null)
                       {
                           MessageBoxHelpers.PopupErrorMessage(_localizedConstantsService.ConnectingEnvironmentNotFound,
                                                   WindowId, MessengerInstance, localizedConstantsService: _localizedConstantsService);
                           return;
                       }
                       var connected = await _environmentService.ConnectToEnvironment(restEnvironment, WindowId);

                       if (connected)
                       {
                           // A successful connection closes this dialog with Cancel rather than
                           // Close, the same action as the cancel button.
                           var message = new GenericMessage<WindowActions>(WindowActions.Cancel);
                           MessengerInstance.Send(message, WindowId);
                       }
                   }
                   catch (Exception ex)
                   {
                       MessageBoxHelpers.PopupErrorMessage(ex, _localizedConstantsService.CONNECTION_INVALID,
                                                           WindowId, MessengerInstance);
                   }
               }));
            }
        }
        #endregion //Connect to environment by Url

        public RestEnvironment Environment
        {
            get
            {
                // Builds a new RestEnvironment from the current DTO on each read, so callers get a
                // fresh object each time.
                return new RestEnvironment(EnvironmentDto);
            }
            set
            {
                if (value != null)
                {
                    // Goes through the EnvironmentDto setter, so the wrappers are notified,
                    // validation runs and the server check starts. Setting IsEditing afterwards
                    // switches the title to edit mode.
                    EnvironmentDto = value.EnvironmentDTO;
                    IsEditing = true;
                }
            }
        }

        public EnvironmentDTO EnvironmentDto
        {
            get
            {
                // If no one set the EnvironmentDTO, create a new instance.
                return _environment ?? (_environment = new EnvironmentDTO());
            }

            set
            {
                // A null value is ignored, so the current DTO stays. That is what happens when a
                // file fails to load.
                if (_environment == value || value == null)
                {
                    return;
                }

                // Stores a new EnvironmentDTO built from value, not value itself. A later
                // assignment of the same object therefore fails the reference check above.
                _environment = new EnvironmentDTO(value);

                RaisePropertyChanged(nameof(EnvironmentName));
                RaisePropertyChanged(nameof(ServerUrl));
                RaisePropertyChanged(nameof(AuthenticationMode));
                Validate();
                // Unlike the ServerUrl setter, this does not reset AvailableAuthenticationModes
                // first and does not check for a URL validation error before the lookup.
                CheckServerVersionAndRefreshAuthModes(value.DossierServerURL, _cancellationTokenHelper.MutexCancellationToken)
                .RunAsyncNoAwait();
            }
        }

        internal EnvironmentDTO GetProposedEnvironment()
        {
            return EnvironmentDto;
        }

        /// <summary>
        /// Async void, so every exception must be handled here. The catch only logs, with no popup.
        /// </summary>
        private async void ExecuteSaveConnection()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(EnvironmentName))
                {
                    // A blank name falls back to the URL text; if ServerUrl is null, string.Format
                    // yields an empty string. Because this goes through the property setter,
                    // validation runs again.
                    EnvironmentName = string.Format("{0}", ServerUrl);
                }

                var tempUrl = EnvironmentDto.DossierServerURL;
                // Writes straight to the DTO and bypasses the ServerUrl setter, so the slash
                // change raises no notification and starts no auth-mode refresh.
                EnvironmentDto.DossierServerURL = tempUrl.AppendSlashIfNecessary();

                EnvironmentDTO proposedEnvironment = GetProposedEnvironment();
                // IsEditing tells the service whether this saves an edit of an existing
                // environment. The window closes only when the modal test-and-save reports
                // success; on failure the dialog stays open.
                var connectIsSuccesful = await _environmentService.TestAndSaveEnvironment(proposedEnvironment, WindowId, IsEditing)
                                            .RunModal(WindowId, MessengerInstance);
                if (connectIsSuccesful)
                {
                    var message = new GenericMessage<WindowActions>(WindowActions.Close);
                    MessengerInstance.Send(message, WindowId);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Could not save the changes to the environment", ex);
            }
        }

        /// <summary>
        /// Applies the same name fallback and URL normalization as saving, but saves nothing. The
        /// normalized values stay in EnvironmentDto for whoever reads it after the Close message.
        /// </summary>
        private void CloseWindowAndReturnEnv()
        {
            if (string.IsNullOrWhiteSpace(EnvironmentName))
            {
                EnvironmentName = string.Format("{0}", ServerUrl);
            }

            var tempUrl = EnvironmentDto.DossierServerURL;
            EnvironmentDto.DossierServerURL = tempUrl.AppendSlashIfNecessary();

            var message = new GenericMessage<WindowActions>(WindowActions.Close);
            MessengerInstance.Send(message, WindowId);
        }

        public Uri FileLocation
        {
            get
            {
                return _fileLocation;
            }
            set
            {
                if (_fileLocation == value)
                {
                    return;
                }

                _fileLocation = value;
                RaisePropertyChanged(nameof(FileLocation));
            }
        }

        public RelayCommand BrowseCommand
        {
            get
            {
                return
                _browseCommand ?? (_browseCommand = new RelayCommand(() =>
                {
                    // The dialog runs wherever the message is handled; the chosen file comes back
                    // through BrowseCallback. The filter and default extension restrict selection
                    // to .mstrc files.
                    var openFileMessage = new CreateSystemOpenFileDialogMessage(fileLocation => BrowseCallback(fileLocation))
                    {
                        Title = _localizedConstantsService.SelectFileDialogCaption,
                        DefaultExt = "*.mstrc",
                        CheckPathExists = true,
                        CheckFileExists = true,
                        FileName = "*.mstrc",
                        Filter = "CallaVia Configuration|*.mstrc",
                        ParentWindowId = WindowId
                    };

                    MessengerInstance.Send(openFileMessage);
                }));
            }
        }

        public RelayCommand<string> LoadValuesFromFileLocation
        {
            get
            {
                return _loadValuesFromURICommand ?? (_loadValuesFromURICommand = new RelayCommand<string>(location =>
                {
                    var uri = new Uri(string.Format("file://{0}", location));
                    BrowseCallback(uri);
                }));
            }
        }

        private void BrowseCallback(Uri location)
        {
            try
            {
                var environment = _environmentService.GetEnvironmentFromFile(location);
                // A null result shows the load-failed message with the local path. Execution then
                // continues, and the null assignment below is ignored by the EnvironmentDto
                // setter.
                if (environment is null)
                {
                    MessageBoxHelpers.PopupErrorMessage(string.Format(_localizedConstantsService.LOAD_MSTRC_FILE_FAILED, location.LocalPath),
                        WindowId, MessengerInstance, localizedConstantsService: _localizedConstantsService);
                }

                EnvironmentDto = environment;
                // Set after the DTO, so it records the file whose values were just loaded.
                FileLocation = location;
            }
            catch (Exception ex)
            {
                _logger.Error("File could not be loaded", ex);
                // The catch formats its message from Constants rather than the localized service
                // used in the null case above.
                var errorMessage = string.Format(Constants.LOAD_MSTRC_FILE_FAILED, location.LocalPath);
                MessageBoxHelpers.PopupErrorMessage(ex, errorMessage, WindowId, MessengerInstance);
            }
        }

        public List<EnvironmentDTO> RecentEnvironments => _environmentService.GetRecentEnvironments();

        /// <summary>
        /// Runs the version check first. A non-empty outdated message stops here, with no
        /// authentication lookup, so an outdated server shows only that message.
        /// </summary>
        private async Task CheckServerVersionAndRefreshAuthModes(string serverUrl, CancellationToken token)
        {
            try
            {
                var serverOutdatedMessage = await _environmentService.GetServerOutdatedMessage(serverUrl, token);
                if (!serverOutdatedMessage.IsNullOrEmpty())
                {
                    ClearAuthModesAndShowError(serverOutdatedMessage);
                    return;
                }
            }
            catch (Exception)
            {
                // A failure of the version check is logged at debug level and treated as "not
                // outdated", so the authentication lookup still runs.
                _logger.Debug("Try to get outdated message failed. Ignore the check. It never happen because we don't throw any exception in TryGet, but catch as defensive code.");
            }

            await RefreshAuthenticationModes(serverUrl, token);
        }

        private async Task RefreshAuthenticationModes(string serverUrl, CancellationToken token)
        {
            // Null or empty URLs skip the network call and mark the modes as unavailable.
            if (string.IsNullOrEmpty(serverUrl))
            {
                AvailableAuthenticationModes = null;
                return;
            }

            try
            {
                var result = await _restService.GetAuthenticationInformation(serverUrl, token);
                // Results that arrive after cancellation are dropped, so an older URL's answer
                // cannot overwrite the modes of a newer one. Validate() below still runs in both
                // cases.
                if (!token.IsCancellationRequested)
                {
                    AvailableAuthenticationModes = result.AvailableAuthenticationModes;
                    UseUsherAsSamlProvider = result.IsUsher;
                    // A single reported mode is selected automatically. For example, a one-item
                    // list [M] sets AuthenticationMode to M through its setter, which validates
                    // again.
                    if (AvailableAuthenticationModes?.Count == 1)
                    {
                        AuthenticationMode = AvailableAuthenticationModes[0];
                    }
                }
                Validate();
            }
            catch (JsonReaderException jsonEx)
            {
                _logger.Error("Unable to deserialize the response", jsonEx);
                // Malformed server JSON gets its own localized parse-error text instead of the raw
                // exception message.
                ClearAuthModesAndShowError($"{_localizedConstantsService.CantConnectToLibrary}\n{_localizedConstantsService.JsonParseError}");
            }
            catch (Exception ex)
            {
                var innerExceptionMessage = string.Empty;
                if (!string.IsNullOrEmpty(ex?.InnerException?.Message))
                {
                    // The leading space separates the two messages, giving "outer inner" on the
                    // line after the CantConnectToLibrary text.
                    innerExceptionMessage = $" {ex.InnerException.Message}";
                }
                ClearAuthModesAndShowError($"{_localizedConstantsService.CantConnectToLibrary}\n{ex.Message}{innerExceptionMessage}");
            }
        }

        private void ClearAuthModesAndShowError(string errorMessage)
        {
            AvailableAuthenticationModes = null;
            // Goes through the property setter, so if the mode was not already Unknown it raises a
            // change and starts another validation pass.
            AuthenticationMode = AuthenticationMode.Unknown;
            // The error is attached to ServerUrl, so it shows beside the address field. Refreshing
            // SaveConnection and ContinueCommand disable saving and continuing while the error stands.
            DisplayValidationFailure(new FluentValidation.Results.ValidationFailure(nameof(ServerUrl), errorMessage));
            SaveConnection.RaiseCanExecuteChanged();
            ContinueCommand.RaiseCanExecuteChanged();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the managed CancellationTokenHelper is released, and only when called through
            // Dispose(); a call with false does nothing here.
            if (disposing)
            {
                _cancellationTokenHelper.Dispose();
            }
        }

    }
}
