/*
 * Drives a search box bound to a list of object results. Assigning non-empty keywords runs
 * SearchCommand immediately. That command clears the current results, asks the provider for
 * matches using a cancellation token from the shared helper, and fills SearchResults, either by
 * creating the collection on first use or by appending through the dispatcher. The clear and focus
 * commands reset the keywords and the selection, and assigning an empty string never starts a
 * search. Dispose releases the cancellation helper that every search shares.
 */
using System;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Utils;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Services;

namespace Workstation.ViewModel.Widgets
{
    public class ObjectSearchViewModel : WorkstationViewModelBase, IDisposable
    {
        /// <summary>
        /// Owned by this instance; its token is passed to every provider call, and it is disposed
        /// once in Dispose(bool).
        /// </summary>
        private CancellationTokenHelper _cancellationTokenHelper;
        private bool _isFocused;
        private string _searchKeyWords = string.Empty;
        private ObservableCollection<EVRELORObjectDTO> _searchResults;
        private EVRELORObjectDTO _selectedObject;
        private bool _isSearching;
        private RelayCommand _cleanKeyWordsCommand, _searchCommand, _focusCommand, _lostFocusCommand;

        public ObjectSearchViewModel(IObjectSearchProvider provider)
        {
            Provider = provider;
            _cancellationTokenHelper = new CancellationTokenHelper();
        }

        public IObjectSearchProvider Provider { get; set; }

        public string SearchKeyWords
        {
            get { return _searchKeyWords; }
            set
            {
                // The field is stored before the search starts because SearchCommand reads
                // SearchKeyWords; the async search lambda runs synchronously only up to its first
                // await, and the change notification is raised after that.
                _searchKeyWords = value;
                if (!string.IsNullOrEmpty(_searchKeyWords))
                {
                    SearchCommand.Execute(null);
                }
                RaisePropertyChanged();
            }
        }

        public bool IsFocused
        {
            get { return _isFocused; }
            set
            {
                _isFocused = value;
                RaisePropertyChanged("IsFocused");
            }
        }

        public ObservableCollection<EVRELORObjectDTO> SearchResults
        {
            get { return _searchResults; }
            set
            {
                _searchResults = value;
                RaisePropertyChanged();
            }
        }

        public EVRELORObjectDTO SelectedObject
        {
            get { return _selectedObject; }
            set
            {
                _selectedObject = value;
                RaisePropertyChanged();
            }
        }

        public bool IsSearching
        {
            get { return _isSearching; }
            private set
            {
                _isSearching = value;
                RaisePropertyChanged();
            }
        }

        public RelayCommand CleanKeyWordsCommand
        {
            get
            {
                // The command is created on first access and cached, so every binding and every
                // call gets the same instance.
                return _cleanKeyWordsCommand ?? (_cleanKeyWordsCommand =
                           new RelayCommand(() =>
                           {
                               // Empty keywords do not trigger a search, so this only resets the
                               // box; the results are then cleared on the dispatcher thread.
                               SearchKeyWords = string.Empty;
                               SelectedObject = null;
                               WorkstationDispatcher.Invoke(() => SearchResults?.Clear());
                           }));
            }
        }

        public RelayCommand SearchCommand
        {
            get
            {
                return _searchCommand ?? (_searchCommand =
                           new RelayCommand(async () =>
                           {
                               try
                               {
                                   IsSearching = true;
                                   SearchResults?.Clear();
                                   var result = await Provider?.Search(SearchKeyWords, _cancellationTokenHelper.MutexCancellationToken);

                                   // A null result from the provider is treated as no matches, so
                                   // the collection is created or appended to with zero items.
                                   result = result ?? new EVRELORObjectDTO[] { };
                                   // The first search creates the collection and assigns it
                                   // through the setter, which raises the change notification;
                                   // later searches keep the same instance and append on the
                                   // dispatcher so bound views see the additions.
                                   if (SearchResults == null)
                                   {
                                       SearchResults = new ObservableCollection<EVRELORObjectDTO>(result);
                                   }
                                   else
                                   {
                                       WorkstationDispatcher.Invoke(() => SearchResults.AddRange(result));
                                   }
                                   IsSearching = false;
                               }
                               catch (OperationCanceledException e)
                               {
                                   _logger.Error($"Canceled exception thrown for SearchUsersAndUserGroups.", e);
                               }
                               catch (Exception e)
                               {
                                   IsSearching = false;
                                   _logger.Error($"unexpected exception thrown for SearchUsersAndUserGroups.", e);
                               }
                           }));
            }
        }

        public RelayCommand FocusCommand
        {
            get
            {
                return _focusCommand ?? (_focusCommand =
                           new RelayCommand(() =>
                           {
                               IsFocused = true;
                           }));
            }
        }

        public RelayCommand LostFocusCommand
        {
            get
            {
                return _lostFocusCommand ?? (_lostFocusCommand =
                           new RelayCommand(() =>
                           {
                               // Leaving focus clears the keywords and the selection but keeps
                               // SearchResults as they are; the empty keywords do not start a
                               // search.
                               IsFocused = false;
                               SearchKeyWords = string.Empty;
                               SelectedObject = null;
                           }));
            }
        }

        private bool _disposedValue = false;

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool isDispose)
        {
            // The flag makes repeated Dispose calls dispose the helper only once.
            if (!_disposedValue)
            {
                _cancellationTokenHelper.Dispose();
                _disposedValue = true;
            }
        }
    }
}
