/*
 * Lets the user pick a connected environment and then one of its projects, with an optional plugin
 * filter on each choice. Initialize loads the environments and fills EnvironmentsList. If
 * EnvironmentCanExecute is set, each connected environment is sent to the plugin over the
 * messenger, and only those it approves are added. Selecting an environment rebuilds
 * DisplayedProjects with every entry disabled. The entries are then enabled all at once, or one by
 * one as ObjectCanExecute replies arrive. Continue and Cancel close the window by sending a
 * WindowActions message on the WindowId channel.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Workstation.View.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Workstation.Model.Domain;
using Workstation.Model.Enums;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO.Plugin;
using Workstation.Utils;
using System;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Services;

namespace Workstation.ViewModel.Dialogs
{
    public class EnvApplicationSelectionViewModel : WorkstationViewModelBase
    {
        private readonly IEnvironmentService _environmentService;
        public ObservableCollection<WidgetCollectionDataItem<RestProject>> DisplayedProjects { get; private set; } = new ObservableCollection<WidgetCollectionDataItem<RestProject>>();
        /// <summary>
        /// Environment details attached to every filter message; it is assigned only in Initialize,
        /// so project messages sent before Initialize carry null.
        /// </summary>
        private List<PluginEnvironmentInformationDTO> _pluginEnvInfo;

        public ObservableCollection<IWorkstationEnvironment> EnvironmentsList { get; set; } = new ObservableCollection<IWorkstationEnvironment>();

        public EnvApplicationSelectionViewModel(IEnvironmentService environmentService, GalaSoft.MvvmLight.Messaging.IMessenger messenger)
        {
            _environmentService = environmentService;
            MessengerInstance = messenger;
        }

        /// <summary>
        /// Plugin properties (PluginId, WindowId, EnvironmentCanExecute) must be set before this
        /// runs, because they are read here and captured in the messages.
        /// </summary>
        public async Task Initialize()
        {
            var environmentRetVal = await _environmentService
                .GetEnvironments(ConnectionStatus.Disconnected);

            // Only RestEnvironment values are described to the plugin; other environment types are
            // skipped here but may still appear in the selectable list.
            _pluginEnvInfo = environmentRetVal.Values.Where(e => e is RestEnvironment).Select(e => new PluginEnvironmentInformationDTO(e as RestEnvironment)).ToList();

            // Add any/all already connected environments to the selectable list
            var connectedEnvironments = environmentRetVal.Values.Where(x => x.Status == ConnectionStatus.Connected).ToList();

            // A null callback name means no filtering: every connected environment is listed at
            // once.
            if (EnvironmentCanExecute == null)
            {
                // No callback registered on the EnvironmentCanExecute property
                EnvironmentsList.AddRange(connectedEnvironments);
                AssignSelectedEnvironment();
                return;
            }

            foreach (var env in connectedEnvironments)
            {
                string uniqueKey = GetUniqueKey(env.Id);

                // Each reply is checked against this environment's key, so replies meant for
                // another item or window sharing the PluginId channel are ignored.
                var msg = new PluginCommandExecutionMessage(PluginId, WindowId,
                                EnvironmentCanExecute,
                                retVal =>
                                {
                                    if (retVal.ReturnValue && retVal.ItemKey == uniqueKey)
                                    {
                                        EnvironmentsList.Add(env);
                                        // Runs after each approval, so the auto-selection follows
                                        // the growing list: one approved environment is selected,
                                        // and a second clears the selection again.
                                        AssignSelectedEnvironment();
                                    }
                                },
                                ex => _logger.Error("Error getting environment filter callback", ex))
                { SelectedObject = env, ItemKey = uniqueKey };

                msg.Environments = _pluginEnvInfo;
                this.MessengerInstance.Send(msg, PluginId);
            }
        }

        /// <summary>
        /// A single entry is selected automatically; otherwise the selection is cleared. The `as`
        /// cast yields null if that entry is not a RestEnvironment. Setting SelectedEnvironment
        /// also rebuilds the project list.
        /// </summary>
        private void AssignSelectedEnvironment()
        {
            // Auto-select the available environment, when there is one only
            if (this.EnvironmentsList.Count == 1)
            {
                SelectedEnvironment = this.EnvironmentsList[0] as RestEnvironment;
            }
            else
            {
                SelectedEnvironment = null;
            }
        }

        private RestEnvironment _selectedEnvironment;
        public RestEnvironment SelectedEnvironment
        {
            get { return _selectedEnvironment; }
            set
            {
                // Skipping an unchanged value avoids rebuilding the project list and resending
                // plugin messages.
                if (_selectedEnvironment == value)
                {
                    return;
                }

                _selectedEnvironment = value;
                RaisePropertyChanged(nameof(SelectedEnvironment));
                UpdateProjectList(_selectedEnvironment);
            }
        }

        /// <summary>
        /// Clears the display, then refills it through the AvailableProjects setter with every
        /// project disabled, and then decides which projects to enable. A null environment or a
        /// null Children collection leaves the list empty.
        /// </summary>
        private void UpdateProjectList(RestEnvironment selectedEnvironment)
        {
            DisplayedProjects.Clear();

            var projs = selectedEnvironment?.Children?.Cast<RestProject>().ToList();
            AvailableProjects = projs;
            if (projs != null)
            {
                if (ObjectCanExecute == null)
                {
                    // With no ObjectCanExecute callback, every project listed by AvailableProjects
                    // is enabled.
                    DisplayedProjects.ForEach(p => p.IsEnabled = true);
                    return;
                }

                // If we have a callback registered on the ObjectCanExecute property, ask the callback
                foreach (var proj in projs)
                {
                    string uniqueKey = GetUniqueKey(proj.Id);

                    var msg = new PluginCommandExecutionMessage(PluginId, WindowId,
                                ObjectCanExecute,
                                retVal =>
                                {
                                    if (retVal.ReturnValue && retVal.ItemKey == uniqueKey)
                                    {
                                        // Looked up by Id at reply time, so nothing changes if the
                                        // project is no longer displayed.
                                        var wProj = DisplayedProjects.FirstOrDefault(p => p.DataItem.Id == proj.Id);
                                        if (wProj != null)
                                        {
                                            wProj.IsEnabled = true;
                                        }
                                    }
                                },
                                ex => _logger.Error("Error getting project filter callback", ex))
                                { SelectedObject = proj, ItemKey = uniqueKey };

                    msg.Environments = _pluginEnvInfo;
                    this.MessengerInstance.Send(msg, PluginId);
                }
            }
        }

        /// <summary>
        /// Scopes an item id to this window and plugin; for example WindowId "w1", PluginId "p1"
        /// and id "42" give "w1/p1/42".
        /// </summary>
        private string GetUniqueKey(string id)
        {
            return $"{UniqueId}/{id}";
        }

        /// <summary>
        /// Write-only helper: adds the projects sorted by Name, all disabled; null adds nothing. It
        /// does not clear existing entries, so callers must clear first.
        /// </summary>
        private List<RestProject> AvailableProjects
        {
            set
            {
                value?.OrderBy(p => p.Name).ToList().ForEach(p =>
                {
                    var dispItem = new WidgetCollectionDataItem<RestProject>() { DataItem = p, IsEnabled = false };
                    DisplayedProjects.Add(dispItem);
                });
            }
        }

        private RelayCommand _continueCommand;
        public RelayCommand ContinueCommand
        {
            get
            {
                // Created on first access and reused, so RaiseCanExecuteChanged in SelectedProject
                // reaches the same instance that the view binds to.
                return _continueCommand ??
                       (_continueCommand = new RelayCommand(() =>
                       {
                           GenericMessage<WindowActions> closeMsg = new GenericMessage<WindowActions>(WindowActions.Close);
                           MessengerInstance.Send(closeMsg, WindowId);
                       }, CanContinue));
            }
        }

        /// <summary>
        /// Continue is available only after a project item has been selected, whether or not that
        /// item is enabled.
        /// </summary>
        private bool CanContinue()
        {
            return SelectedProject != null;
        }

        private RelayCommand _cancelCommand;
        public RelayCommand CancelCommand
        {
            get
            {
                return _cancelCommand ??
                       (_cancelCommand = new RelayCommand(() =>
                       {
                           // The projects are cleared before the Cancel message is sent to the
                           // window.
                           DisplayedProjects.Clear();
                           GenericMessage<WindowActions> closeMsg = new GenericMessage<WindowActions>(WindowActions.Cancel);
                           MessengerInstance.Send(closeMsg, WindowId);
                       }, false));
            }
        }
        private WidgetCollectionDataItem<RestProject> _selectedProject;
        public WidgetCollectionDataItem<RestProject> SelectedProject
        {
            get => _selectedProject;
            // There is no equality check, so every assignment re-evaluates whether Continue can
            // run.
            set
            {
                _selectedProject = value;

                ContinueCommand.RaiseCanExecuteChanged();
            }
        }
        public string DisabledApplicationToolTipText { get; set; }
        public string EnvApplicationSelectionText { get; set; }
        public string PluginId { get; set; }
        /// <summary>
        /// Prefix for GetUniqueKey, made of WindowId followed by PluginId.
        /// </summary>
        public string UniqueId => $"{WindowId}/{PluginId}";

        #region Callbacks
        /// <summary>
        /// Names of plugin callbacks sent in the filter messages; null turns filtering off for
        /// environments and projects respectively.
        /// </summary>
        public string EnvironmentCanExecute { get; set; }
        public string ObjectCanExecute { get; set; }
        #endregion
    }

}
