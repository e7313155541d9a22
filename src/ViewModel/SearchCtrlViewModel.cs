/*
 * Backs a search box: it holds the keywords and search options, and it turns itself off in some
 * smart folders. It keeps in step with other view models through MainViewModelStatusChangedMsg
 * messages that are scoped by WindowId. Initialize copies state from a MainViewModelStatus and
 * registers the message handler. Incoming SearchBy, SmartFolder and MultipleUI messages update the
 * properties, and the clean and search commands broadcast SearchBy messages of their own. The
 * handler skips messages this instance sent, so a broadcast does not loop back into it.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
namespace Workstation.ViewModel {
    using Workstation.ViewModel.Classes;
    using Workstation.ViewModel.Enums;
    using Workstation.ViewModel.Interfaces;
    using Workstation.ViewModel.Services.Messages;
    using System;
    using System.Collections.Generic;

    public class SearchCtrlViewModel : WorkstationViewModelBase, ISearchCtrlViewModel {
        #region Member Variables
        private SearchOptions _searchOptions;
        private bool _isFocused;
        private string _searchKeyWords = string.Empty;
        private bool _isEnabled = true;
        private RelayCommand _cleanKeyWordsCommand;
        private RelayCommand _searchCommand;
        private RelayCommand _focusCommand;
        private RelayCommand _lostFocusCommand;
        /// <summary>
        /// Smart folders in which search is disabled; Initialize and the SmartFolder message both
        /// set the enabled state by checking membership in this list.
        /// </summary>
        private List<SmartFolder> unsupportedSmartFolders = new List<SmartFolder>() { SmartFolder.GettingStarted, SmartFolder.Topology, SmartFolder.Certificates, SmartFolder.License, SmartFolder.PluginContent };
        #endregion Member Variables

        #region Constructor
        public SearchCtrlViewModel(GalaSoft.MvvmLight.Messaging.IMessenger messenger) {
            // Broadcasts and registration use the injected messenger, so it must be non-null
            // before Initialize or a command runs.
            MessengerInstance = messenger;
        }
        #endregion Constructor

        #region Public Methods
        public void Initialize(MainViewModelStatus initialStatus) {
            // Fields are written directly, so no PropertyChanged is raised while seeding from the
            // status.
            _searchKeyWords = initialStatus.SearchBy.Key;
            _searchOptions = initialStatus.SearchBy.Value;

            _isEnabled = !unsupportedSmartFolders.Contains(initialStatus.BrowseObjectKey);

            // Unregistering first means a second Initialize call leaves one handler, not two that
            // each react to every message.
            MessengerInstance.Unregister<MainViewModelStatusChangedMsg>(this);
            MessengerInstance.Register<MainViewModelStatusChangedMsg>(this, WindowId, (msg) => { HandleUIChangedMsg(msg); });
        }

        private void HandleUIChangedMsg(MainViewModelStatusChangedMsg msg) {
            // Null messages and this instance's own broadcasts are dropped, so its own SearchBy
            // message does not re-apply itself.
            if (msg == null || msg.Sender == this)
                return;

            switch (msg.ChangedUIElement) {
                case ChangedStatusElement.SearchBy:
                    // NewValue is unboxed, so it must be exactly KeyValuePair<string,
                    // SearchOptions>; any other type throws InvalidCastException.
                    KeyValuePair<string, SearchOptions> searchByData = (KeyValuePair<string, SearchOptions>) msg.NewValue;
                    SearchKeyWords = searchByData.Key;
                    SearchOptions = searchByData.Value;
                    break;
                case ChangedStatusElement.SmartFolder:
                    SmartFolder smartFolderKey = (SmartFolder)msg.NewValue;
                    IsEnabled = !unsupportedSmartFolders.Contains(smartFolderKey);
                    // Entering another folder clears the keywords and announces the empty search
                    // as transient, keeping the current options.
                    SearchKeyWords = string.Empty;
                    BroadcastSearchKeyWordChanged(SearchKeyWords, SearchOptions, isTransient:true);
                    break;
                case ChangedStatusElement.MultipleUI:
                    var initialStatus = msg.NewValue as MainViewModelStatus;
                    KeyValuePair<string, SearchOptions> searchBy = initialStatus.SearchBy;
                    SearchKeyWords = searchBy.Key;
                    SearchOptions = searchBy.Value;
                    break;
            }
        } 
        #endregion Public Methods

        #region Widget Ctrl Properties
        /// <summary>
        /// The setter raises no change notification, so bindings are not told when the options
        /// change.
        /// </summary>
        public SearchOptions SearchOptions {
            get { return _searchOptions; }
            set { _searchOptions = value; }
        }

        public string SearchKeyWords {
            get { return _searchKeyWords; }
            set {
                // PropertyChanged is raised only on a real change; setting the same text again is
                // silent.
                if (_searchKeyWords != value) {
                    _searchKeyWords = value;
                    RaisePropertyChanged("SearchKeyWords");
                }
            }
        }

        public bool IsFocused {
            get { return _isFocused; }
            set {
                _isFocused = value;
                RaisePropertyChanged("IsFocused");
            }
        }

        public bool IsEnabled {
            get { return _isEnabled; }
            set {
                if (_isEnabled == value)
                    return;

                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }
        #endregion Widget Ctrl Properties

        #region Command Handler
        public RelayCommand CleanKeyWordsCommand {
            get {
                // The command is created on first access and cached, so bindings always get the
                // same instance.
                return _cleanKeyWordsCommand ?? (_cleanKeyWordsCommand = new RelayCommand(() => {
                    SearchKeyWords = string.Empty;
                    // Clearing also broadcasts the empty keywords with the current options as a
                    // non-transient SearchBy change.
                    BroadcastSearchKeyWordChanged(SearchKeyWords, SearchOptions);
                }));
            }
        }

        public RelayCommand SearchCommand {
            get {
                return _searchCommand ?? (_searchCommand = new RelayCommand(() => {
                    BroadcastSearchKeyWordChanged(SearchKeyWords, SearchOptions);
                }));
            }
        }

        private void BroadcastSearchKeyWordChanged(string searchKeyWords, SearchOptions searchOptions, bool isTransient = false) {
            // The old value is null and the new value is the keywords/options pair; Sender = this
            // lets HandleUIChangedMsg skip the echo.
            var msg = new MainViewModelStatusChangedMsg(ChangedStatusElement.SearchBy, null, new KeyValuePair<string, SearchOptions>(searchKeyWords, searchOptions)) { Sender = this, IsTransient = isTransient };
            MessengerInstance.Send(msg, WindowId);
        }

        public RelayCommand FocusCommand {
            get {
                return _focusCommand ?? (_focusCommand = new RelayCommand(() => {
                    IsFocused = true;
                }));
            }
        }

        public RelayCommand LostFocusCommand {
            get {
                return _lostFocusCommand ?? (_lostFocusCommand = new RelayCommand(() => {
                    IsFocused = false;
                }));
            }
        }
        #endregion Command Handler
    }
}
