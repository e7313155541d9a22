/*
 * Backs an advanced ACL editing window by wrapping an ACLManagementViewModel and exposing its
 * trustee list. Trustees assigned through TrusteeList are rewrapped into a new collection before
 * being stored on the inner view model's AclInfo. A weak subscription to the inner view model's
 * IsACLModified changes sets the local IsACLModified flag, which re-evaluates
 * SaveACLChangesCommand so saving is only possible after a change. Saving and cancelling each send
 * a window action keyed by WindowId on the default messenger.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Interactivity;
using Workstation.Model.ACL;
using Workstation.Model.Domain;
using Workstation.Model.Services;
using Workstation.Model.Services.RestServer;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Services;
using WorkstationDispatcher = Workstation.Utils.WorkstationDispatcher;

namespace Workstation.ViewModel.Widgets
{
    public class AdvancedACLViewModel : WorkstationViewModelBase
    {
        private readonly ILocalizedConstantsService _localizedConstantsService;
        
        private ACLManagementViewModel _aclViewModel;
        private string _title;
        private bool _isACLModified;
        private RelayCommand _saveACLChangesCommand;
        private RelayCommand _cancelCommand;

        public AdvancedACLViewModel(IMessenger messenger, ILocalizedConstantsService localizedConstantsService)
        {
            _localizedConstantsService = localizedConstantsService;

            MessengerInstance = messenger;
            // Assigning through the property rather than the field is what attaches the
            // IsACLModified subscription to the new inner view model.
            AclViewModel = new ACLManagementViewModel(MessengerInstance, null, _localizedConstantsService);
        }

        public ACLManagementViewModel AclViewModel
        {
            get
            {
                return _aclViewModel;
            }
            set
            {
                // Swapping the inner view model moves the weak IsACLModified subscription from the
                // old instance to the new one, so only the current instance can mark this window
                // modified.
                if (_aclViewModel != value)
                {
                    PropertyChangedEventManager.RemoveHandler(_aclViewModel, HandleACLPropertyChanged, "IsACLModified");
                    _aclViewModel = value;
                    PropertyChangedEventManager.AddHandler(_aclViewModel, HandleACLPropertyChanged, "IsACLModified");
                }
            }
        }

        public string Title
        {
            get
            {
                // Falls back to the localized title on first read; assigning null makes the next
                // read return it again, and that fallback raises no change notification.
                return _title ?? (_title = _localizedConstantsService.ADVANCED_ACL_MANAGEMENT_TITLE);
            }
            set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public ObservableCollection<WidgetCollectionDataItem<AccessControlListDataObject>> TrusteeList
        {
            get
            {
                return AclViewModel.AclInfo.TrusteeList;
            }
            set
            {
                // Stores a new collection built from the assigned items rather than the assigned
                // collection itself; a null or empty value leaves AclInfo with an empty list,
                // never null.
                AclViewModel.AclInfo.TrusteeList = CreateCopiedTrusteeList(value);

                RaisePropertyChanged(() => TrusteeList);
            }
        }

        private ObservableCollection<WidgetCollectionDataItem<AccessControlListDataObject>> CreateCopiedTrusteeList(IEnumerable<WidgetCollectionDataItem<AccessControlListDataObject>> trusteeList)
        {
            var copiedTrusteeList = new ObservableCollection<WidgetCollectionDataItem<AccessControlListDataObject>>();
            if (trusteeList != null && trusteeList.Any())
            {
                copiedTrusteeList.AddRange(trusteeList.Select(p => CreateCopiedTrustee(p)));
            }

            return copiedTrusteeList;
        }

        private WidgetCollectionDataItem<AccessControlListDataObject> CreateCopiedTrustee(WidgetCollectionDataItem<AccessControlListDataObject> trustee)
        {
            // The result wraps whatever ACLHelper builds from the incoming DataItem in a fresh
            // WidgetCollectionDataItem; a null element would fail here when DataItem is read.
            return new WidgetCollectionDataItem<AccessControlListDataObject>(ACLHelper.CreateNewACLDataObject(trustee.DataItem));
        }

        private void HandleACLPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs only for IsACLModified changes on the inner view model and sets the local flag
            // to true whatever value the inner flag took.
            WorkstationDispatcher.Invoke(() => { IsACLModified = true; });
        }

        public bool IsACLModified
        {
            get { return _isACLModified; }
            set 
            { 
                _isACLModified = value;
                // No PropertyChanged is raised; the UI learns of the change only through
                // SaveACLChangesCommand's can-execute state.
                SaveACLChangesCommand.RaiseCanExecuteChanged();
            }
        }

        public RelayCommand SaveACLChangesCommand
        {
            get
            {
                // Created once on first access; it is enabled only while IsACLModified is true,
                // and executing it sends a Close action for this window's WindowId.
                return _saveACLChangesCommand ?? (_saveACLChangesCommand = new RelayCommand(
                    () => { Messenger.Default.Send(new GenericMessage<WindowActions>(WindowActions.Close), WindowId); },
                    () => { return IsACLModified; }));
            }
        }

        public RelayCommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(
                    () => { Messenger.Default.Send(new GenericMessage<WindowActions>(WindowActions.Cancel), WindowId); }));
            }
        }
    }
}
