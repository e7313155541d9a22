/*
 * Backs a message box dialog. Initiate fills in the title, text, icon, category and default
 * button, and it takes the list of result buttons from a static table keyed by the requested
 * button set. The view shows OptionResults, and pressing one runs DoneInteractiveCommand, which
 * stores the choice in InteractiveResult and sends a close request scoped to this window. The
 * message management service decides for each category whether a "hide next time" option is
 * offered, and it receives the user's setting only when OK is pressed.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Workstation.View.Services;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Services;

namespace Workstation.ViewModel
{
    public class MessageBoxViewModel : WorkstationViewModelBase
    {
        #region Fields
        /// <summary>
        /// Queried for CanHideNextTime and called to record the hide-next-time setting when the
        /// dialog is closed with OK.
        /// </summary>
        private IMessageManagementService _messageManagementService;
        private List<WorkstationMessageBoxResult> _optionResults;
        private string _title;
        private string _interactiveMessage;
        private string _additionalInformation;
        private MessageBoxImage _messageboxImage;
        private RelayCommand<WorkstationMessageBoxResult> _doneInteractiveCommand;
        private bool _isExpanded;
        private bool _shouldHideNextTime;
        /// <summary>
        /// Starts as OK and is replaced on every call to Initiate.
        /// </summary>
        private WorkstationMessageBoxResult _defaultButton = WorkstationMessageBoxResult.OK;

        #region Internal buttons Caption

        /// <summary>
        /// Each list gives, in order, the results that OptionResults hands to the view. The lists
        /// are static and shared by every instance, and OptionResults exposes the shared instance
        /// itself, so callers must not modify it.
        /// </summary>
        private static List<WorkstationMessageBoxResult> _optionalButtonsForOK = new List<WorkstationMessageBoxResult>()
        {
            WorkstationMessageBoxResult.OK
        };

        private static List<WorkstationMessageBoxResult> _optionalButtonsForOKCancel = new List<WorkstationMessageBoxResult>()
        {
            WorkstationMessageBoxResult.OK,
            WorkstationMessageBoxResult.Cancel
        };

        private static List<WorkstationMessageBoxResult> _optionalButtonsForYesNo = new List<WorkstationMessageBoxResult>()
        {
            WorkstationMessageBoxResult.Yes,
            WorkstationMessageBoxResult.No
        };

        private static List<WorkstationMessageBoxResult> _optionalButtonsForYesNoCancel = new List<WorkstationMessageBoxResult>()
        {
            WorkstationMessageBoxResult.Yes,
            WorkstationMessageBoxResult.No,
            WorkstationMessageBoxResult.Cancel
        };

        /// <summary>
        /// The two results offered when the button set is SwitchMaintenanceMode.
        /// </summary>
        private static List<WorkstationMessageBoxResult> _optionalButtonsForSwitchMaintenanceMode = new List<WorkstationMessageBoxResult>()
        {
            WorkstationMessageBoxResult.EnterMaintenanceMode,
            WorkstationMessageBoxResult.KeepLoggedOut
        };

        private static List<WorkstationMessageBoxResult> _optionalButtonsForSaveAndSendCancel = new List<WorkstationMessageBoxResult>()
        {
            WorkstationMessageBoxResult.SaveAndSend,
            WorkstationMessageBoxResult.Cancel
        };

        private static List<WorkstationMessageBoxResult> _optionalButtonsForOpenCancel = new List<WorkstationMessageBoxResult>()
        {
            WorkstationMessageBoxResult.Open,
            WorkstationMessageBoxResult.Cancel
        };

        private static List<WorkstationMessageBoxResult> _optionalButtonsForRemoveCancel = new List<WorkstationMessageBoxResult>()
        {
            WorkstationMessageBoxResult.Remove,
            WorkstationMessageBoxResult.Cancel
        };

        private static List<WorkstationMessageBoxResult> _optionalButtonsForSaveAsDiscardCancel = new List<WorkstationMessageBoxResult>()
        {
            WorkstationMessageBoxResult.SaveAs,
            WorkstationMessageBoxResult.Discard,
            WorkstationMessageBoxResult.Cancel
        };

        private static List<WorkstationMessageBoxResult> _optionalButtonsForDiscardCancel = new List<WorkstationMessageBoxResult>()
        {
            WorkstationMessageBoxResult.Discard,
            WorkstationMessageBoxResult.Cancel
        };

        private static List<WorkstationMessageBoxResult> _optionalButtonsForCloseWithoutSavingCancel = new List<WorkstationMessageBoxResult>()
        {
            WorkstationMessageBoxResult.CloseWithoutSaving,
            WorkstationMessageBoxResult.Cancel
        };

        private static List<WorkstationMessageBoxResult> _optionalButtonsForProceedCancel = new List<WorkstationMessageBoxResult>()
        {
            WorkstationMessageBoxResult.Proceed,
            WorkstationMessageBoxResult.Cancel
        };
        
        private static List<WorkstationMessageBoxResult> _optionalButtonsForSkipStop = new List<WorkstationMessageBoxResult>()
        {
            WorkstationMessageBoxResult.Skip,
            WorkstationMessageBoxResult.Stop
        };

        private static List<WorkstationMessageBoxResult> _optionalButtonsForSkipCancel = new List<WorkstationMessageBoxResult>()
        {
            WorkstationMessageBoxResult.Skip,
            WorkstationMessageBoxResult.Cancel
        };

        /// <summary>
        /// Three results, with Skip as the third entry after OK and Cancel.
        /// </summary>
        private static List<WorkstationMessageBoxResult> _optionalButtonsForOKCancelSkip = new List<WorkstationMessageBoxResult>()
        {
            WorkstationMessageBoxResult.OK,
            WorkstationMessageBoxResult.Cancel,
            WorkstationMessageBoxResult.Skip
        };

        /// <summary>
        /// Offers a single Stop result, so the dialog has no Cancel choice.
        /// </summary>
        private static List<WorkstationMessageBoxResult> _optionalButtonsForExitOperation = new List<WorkstationMessageBoxResult>()
        {
            WorkstationMessageBoxResult.Stop
        };

        /// <summary>
        /// Maps each button set to a function returning its result list. OKCaptioned reuses the
        /// single OK list, and its caption comes from ButtonCaption instead. A button value missing
        /// from this table makes the lookup in Initiate throw KeyNotFoundException.
        /// </summary>
        private static Dictionary<WorkstationMessageBoxButton, Func<List<WorkstationMessageBoxResult>>> _optionalButtonsDelegate =
            new Dictionary<WorkstationMessageBoxButton, Func<List<WorkstationMessageBoxResult>>>()
            {
                { WorkstationMessageBoxButton.OK, () => { return _optionalButtonsForOK; } },
                { WorkstationMessageBoxButton.OKCancel, () => { return _optionalButtonsForOKCancel; } },
                { WorkstationMessageBoxButton.YesNo, () => { return _optionalButtonsForYesNo; } },
                { WorkstationMessageBoxButton.YesNoCancel, () => { return _optionalButtonsForYesNoCancel; } },
                { WorkstationMessageBoxButton.SwitchMaintenanceMode, () => { return _optionalButtonsForSwitchMaintenanceMode; } },
                { WorkstationMessageBoxButton.SaveAndSendCancel, () => { return _optionalButtonsForSaveAndSendCancel; } },
                { WorkstationMessageBoxButton.OpenCancel, () => { return _optionalButtonsForOpenCancel; } },
                { WorkstationMessageBoxButton.RemoveCancel, () => { return _optionalButtonsForRemoveCancel; } },
                { WorkstationMessageBoxButton.SaveAsDiscardCancel, () => { return _optionalButtonsForSaveAsDiscardCancel; } },
                { WorkstationMessageBoxButton.DiscardCancel, () => { return _optionalButtonsForDiscardCancel; } },
                { WorkstationMessageBoxButton.OKCaptioned, () => { return _optionalButtonsForOK; } },
                { WorkstationMessageBoxButton.CloseWithoutSavingCancel, () => { return _optionalButtonsForCloseWithoutSavingCancel; } },
                { WorkstationMessageBoxButton.ProceedCancel, () => { return _optionalButtonsForProceedCancel; } },
                { WorkstationMessageBoxButton.SkipStop, () => { return _optionalButtonsForSkipStop; } },
                { WorkstationMessageBoxButton.SkipCancel, () => { return _optionalButtonsForSkipCancel; } },
                { WorkstationMessageBoxButton.OkCancelSkip, () => { return _optionalButtonsForOKCancelSkip; } },
                { WorkstationMessageBoxButton.ExitOperation, () => { return _optionalButtonsForExitOperation; } }
            };

        #endregion Internal buttons captions
        #endregion Fields

        #region Constructors
        public MessageBoxViewModel(IMessageManagementService msgManagementService)
        {
            _messageManagementService = msgManagementService;
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Sets the properties one after another, each raising its own change notification. If the
        /// button lookup throws, Title and InteractiveMessage have already been changed. Example:
        /// YesNoCancel sets OptionResults to Yes, No, Cancel.
        /// </summary>
        public void Initiate(string messageBoxText, string caption, WorkstationMessageBoxButton button,
            MessageBoxImage icon, MessageCategory msgCategory, WorkstationMessageBoxResult defaultButton)
        {
            Title = caption;
            InteractiveMessage = messageBoxText;
            OptionResults = _optionalButtonsDelegate[button]();
            MessageBoxImage = icon;
            MessageCategory = msgCategory;
            DefaultButton = defaultButton;
        }

        /// <summary>
        /// Forces the OKCaptioned button set and stores the caption before delegating, so the
        /// caption is in place when OptionResults changes.
        /// </summary>
        public void Initiate(string messageBoxText, string caption, string buttonCaption,
            MessageBoxImage icon, MessageCategory msgCategory, WorkstationMessageBoxResult defaultButton)
        {
            WorkstationMessageBoxButton button = WorkstationMessageBoxButton.OKCaptioned;
            ButtonCaption = buttonCaption;
            Initiate(messageBoxText, caption, button, icon, msgCategory, defaultButton);
        }
        #endregion Methods

        #region Properties
        public List<WorkstationMessageBoxResult> OptionResults
        {
            get { return _optionResults; }
            set
            {
                _optionResults = value;
                RaisePropertyChanged("OptionResults");
            }
        }

        public WorkstationMessageBoxResult DefaultButton
        {
            get { return _defaultButton; }
            set
            {
                _defaultButton = value;
                RaisePropertyChanged("DefaultButton");
            }
        }

        public String Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        /// <summary>
        /// Written only by the captioned overload and raises no change notification. The other
        /// overload leaves any earlier caption in place.
        /// </summary>
        public string ButtonCaption { get; private set; }

        public String InteractiveMessage
        {
            get { return _interactiveMessage; }
            set
            {
                _interactiveMessage = value;
                RaisePropertyChanged("InteractiveMessage");
            }
        }

        public String AdditionalInformation
        {
            get { return _additionalInformation; }
            set
            {
                _additionalInformation = value;
                RaisePropertyChanged("AdditionalInformation");
            }
        }

        public MessageBoxImage MessageBoxImage
        {
            get { return _messageboxImage; }
            set
            {
                _messageboxImage = value;
                RaisePropertyChanged("MessageBoxImage");
            }
        }

        /// <summary>
        /// Written by DoneInteractiveCommand just before the close request. If the window closes
        /// without that command, it keeps its previous value, which is the enum default on a new
        /// instance.
        /// </summary>
        public WorkstationMessageBoxResult InteractiveResult { get; set; }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// Set by Initiate and used both to decide whether hiding is offered and to tell the
        /// service which category the setting belongs to.
        /// </summary>
        private MessageCategory MessageCategory { get; set; }

        /// <summary>
        /// Asks the service on every read and raises no notification. A binding read before
        /// Initiate sees the category default.
        /// </summary>
        public bool CanHideNextTime
        {
            get { return _messageManagementService.CanEscapeMessageNextTime(MessageCategory); }
        }

        public bool ShouldHideNextTime
        {
            get { return _shouldHideNextTime; }
            set
            {
                // The equality check prevents redundant change notifications when the view writes
                // back the same value.
                if (_shouldHideNextTime == value)
                {
                    return;
                }
                _shouldHideNextTime = value;
                RaisePropertyChanged("ShouldHideNextTime");
            }
        }

        #region Commands

        public RelayCommand<WorkstationMessageBoxResult> DoneInteractiveCommand
        {
            get
            {
                // Created on first access and cached, so the view always binds to the same command
                // instance.
                return _doneInteractiveCommand ?? (_doneInteractiveCommand = new RelayCommand<WorkstationMessageBoxResult>(
                    messageBoxResult =>
                    {
                        // Only OK records the setting. Cancel, or any dialog without an OK button
                        // such as YesNo, leaves the stored setting unchanged. The value passed is
                        // ShouldHideNextTime as it stands, so OK with the box cleared records
                        // false.
                        if (CanHideNextTime &&
                            messageBoxResult == WorkstationMessageBoxResult.OK)
                        {
                            _messageManagementService.EscapeMessageNextTime(MessageCategory, ShouldHideNextTime);
                        }
                        // The result is stored before the close request, so it is already set by
                        // the time the window handles the close.
                        InteractiveResult = messageBoxResult;

                        // Scoped by WindowId, so only the window registered for this dialog
                        // receives the close request.
                        Messenger.Default.Send<GenericMessage<WindowActions>>(new GenericMessage<WindowActions>(WindowActions.Close), WindowId);
                    }));
            }
        }

        #endregion Commands
        #endregion Properties
    }
}
