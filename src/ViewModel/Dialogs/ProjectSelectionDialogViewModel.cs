/*
 * Backs a dialog in which the user picks projects from a list. The caller sets
 * CurrentSelectedProjects and then AvailableProjects. Each available project is wrapped in a
 * selectable item that starts checked when its Id matches a current selection, and its IsSelected
 * changes are tracked. Each toggle, and each change to the remember flag, re-queries the continue
 * command. That command is enabled only when the selection or the flags differ from the starting
 * state. Continue and cancel send a window-action message keyed by WindowId, and SelectedProjects
 * is read from the checked items.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.DTO;
using Workstation.ViewModel.Classes;
using Workstation.View.Services;
using Workstation.Utils;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Workstation.ViewModel.Dialogs
{
    public class ProjectSelectionDialogViewModel : WorkstationViewModelBase
    {
        // hold the ones that is selected before the dialog renders
        List<ProjectDTO> _currentSelectedProjects;
        public List<ProjectDTO> CurrentSelectedProjects {
            // Created empty on first read, so AvailableProjects can be set with no current
            // selection and then nothing starts checked.
            get { return _currentSelectedProjects ?? (_currentSelectedProjects = new List<ProjectDTO>()); }
            set
            {
                _currentSelectedProjects = value;
                RaisePropertyChanged("AvailableProjects");
            }
        }

        // The selected project(s), this is what the dialog returns
        public List<ProjectDTO> SelectedProjects
        {
            get
            {
                // Built fresh on every read from the checked items, so changing the returned list
                // has no effect on the dialog's state.
                return DisplayedProjects.Where(i => i.IsSelected)
                           .Select(i => i.DataItem)
                           .ToList();
            }
        }
            
        // All the projects that are available to select from.
        // All items in this list will display inside the UI List View
        public List<ProjectDTO> AvailableProjects {
            set {
                // Items are appended to DisplayedProjects in name order, and a null value makes
                // OrderBy throw. The Id match reads CurrentSelectedProjects as it is at this
                // moment, so that property must be set first.
                value.OrderBy(p => p.Name).ToList().ForEach(p => {
                    WidgetCollectionDataItem<ProjectDTO> wrapper = new WidgetCollectionDataItem<ProjectDTO> {
                        DataItem = p,
                        IsSelected = CurrentSelectedProjects.Exists(selectedP => selectedP.Id == p.Id)
                    };
                    // PropertyChangedEventManager holds the handler weakly and calls it only for
                    // IsSelected, so checking or unchecking any item re-queries ContinueCommand.
                    PropertyChangedEventManager.AddHandler(wrapper, HandleIsSelectedPropertyChanged, "IsSelected");
                    DisplayedProjects.Add(wrapper);
                });
                RaisePropertyChanged("AvailableProjects");
            }
        }

        private void HandleIsSelectedPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            ContinueCommand.RaiseCanExecuteChanged();
        }

        public ProjectSelectionDialogViewModel(IMessenger messenger) {
            MessengerInstance = messenger;
            DisplayedProjects = new List<WidgetCollectionDataItem<ProjectDTO>>();
        }

        public List<WidgetCollectionDataItem<ProjectDTO>> DisplayedProjects { get; private set; }

        private RelayCommand _continueCommand;
        public RelayCommand ContinueCommand
        {
            get
            {
                return _continueCommand ?? (_continueCommand = new RelayCommand(
                           () => {
                               {
                                   var action = new GenericMessage<WindowActions>(WindowActions.Close);
                                   // WindowId is passed as the messenger token, so only recipients
                                   // registered with that token receive the Close action.
                                   MessengerInstance.Send(action, WindowId);
                               }
                           },
                           CanContinue, false));
            }
        }

        [SuppressMessage("Microsoft.Naming", "CA1502", Justification = "Nested logic is basically just condition checks")]
        private bool CanContinue()
        {
            // Stays false when nothing is checked, so the dialog cannot be continued with an empty
            // selection.
            var selectedProjectCountChanged = false;

            if (!SelectedProjects.IsEmpty())
            {
                // Example: starting with A and B selected, unchecking B gives counts 1 and 2, so
                // continue is enabled. IsEditingEnv being true, or a remember flag that differs
                // from its original value, also enables it when the checked set is unchanged.
                selectedProjectCountChanged = (SelectedProjects.Count != CurrentSelectedProjects.Count) ||
                                              SelectedProjects.Except(CurrentSelectedProjects).Any() ||
                                              IsEditingEnv ||
                                              !(OriginalRememberProjectsFlag == ShouldRememberProjects);
            }

            return selectedProjectCountChanged;
        }

        private RelayCommand _cancelCommand;
        public RelayCommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(
                           () =>
                           {
                               // Empties the displayed items, so SelectedProjects reads as empty
                               // after a cancel.
                               DisplayedProjects.Clear();
                               SelectedProjects.Clear();

                               var action = new GenericMessage<WindowActions>(WindowActions.Cancel);
                               MessengerInstance.Send(action, WindowId);
                           },false));
            }
        }

        public EnvironmentDTO EnvironmentDto { set; get; }

        /// <summary>
        /// Reads and writes straight through to EnvironmentDto, which must be set before this
        /// property is bound or used.
        /// </summary>
        public bool ShouldRememberProjects
        {
            get { return EnvironmentDto.ShouldRememberProjects; }
            set
            {
                // Returns early for an unchanged value, so no change event or command re-query is
                // raised.
                if (EnvironmentDto.ShouldRememberProjects == value)
                {
                    return;
                }

                EnvironmentDto.ShouldRememberProjects = value;
                RaisePropertyChanged("ShouldRememberProjects");
                ContinueCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsEditingEnv { set; get; }

        /// <summary>
        /// CanContinue enables continue whenever this value differs from ShouldRememberProjects.
        /// </summary>
        public bool OriginalRememberProjectsFlag { set; get; }
    }
}
