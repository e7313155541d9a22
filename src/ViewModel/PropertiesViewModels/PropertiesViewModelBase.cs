/*
 * Backs a properties dialog: it holds the common fields the window shows, builds its tab list, and
 * runs the Apply, Cancel and Refresh commands. Assigning SourceObject fills the name, title and
 * id. LoadPluginTabs asks the plugin manager for the full tab list, initializes every tab with the
 * object and environment, then selects one. Selecting a tab starts LoadExtraProperties for its
 * type. ApplyChangesCommand saves native changes first, then plugin tabs, and closes the window
 * only when both succeed. Edits to Name, Description or Abbreviation set AreBasePropertiesChanged,
 * which re-queries whether Apply is enabled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Common.Logging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Domain;
using Workstation.Model.DTO;
using Workstation.Model.Domain.RestServer;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services;

namespace Workstation.ViewModel.PropertiesViewModels
{
    /// <summary>
    /// Derived classes must supply ApplyNativeChangesCanExecute, which feeds the Apply button's
    /// enabled state, and ApplyChangesExecute, the native save that runs before any plugin tab
    /// saves.
    /// </summary>
    public abstract class PropertiesViewModelBase<T> : ValidateWorkstationViewModelBase<T> where T:WorkstationViewModelBase
    {
        //
        //  These will need to be accessible to all PropertyModels, so make them protected instead of private
        //
        protected string _name = string.Empty;
        protected string _title = string.Empty;
        protected IPluginManager _pluginManager;
        protected ILocalizedConstantsService _localizedConstantsService;
        protected string _parentWindowId;
        protected string _description = string.Empty;
        protected WidgetCollectionDataItem<IPropertiesTabViewModel> _selectedTab;
        protected TabControlSelection _tabControlSelectedValue;
        protected string _id;
        protected IWorkstationObject _sourceObject;
        /// <summary>
        /// The Name, Description and Abbreviation setters set this to true; nothing in this class
        /// sets it back to false.
        /// </summary>
        protected bool _areBasePropertiesChanged;
        private List<WidgetCollectionDataItem<IPropertiesTabViewModel>> _propTabs;
        protected string _location;
        protected string _abbreviation = string.Empty;
        protected string _version;

        public virtual bool OKButtonVisible { get; } = true;

        public PropertiesViewModelBase(IMessenger messenger, IPluginManager pluginManager, 
            ILocalizedConstantsService localizedConstantsService)
        {
            MessengerInstance = messenger;
            _pluginManager = pluginManager;
            _localizedConstantsService = localizedConstantsService;
        }

        public virtual string Name
        {
            get => _name;
            // Any assignment, even the same text, counts as an edit. SourceObject writes _name
            // directly so that loading an object does not mark it as changed.
            set
            {
                _name = value;
                RaisePropertyChanged(nameof(Name));
                AreBasePropertiesChanged = true;
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        public string ParentWindowId
        {
            get => _parentWindowId;
            set => _parentWindowId = value;
        }

        public WidgetCollectionDataItem<IPropertiesTabViewModel> SelectedTab
        {
            get => _selectedTab;
            set
            {
                // Reassigning the same tab returns early, so its extra properties are not loaded
                // twice.
                if (_selectedTab == value) return;
                _selectedTab = value;
                // When no tab matched, the value is null and nothing is loaded. Otherwise the load
                // is started through RunAsyncNoAwait, because a property setter cannot await it.
                if (_selectedTab != null)
                    LoadExtraProperties(_selectedTab.DataItem.TabType).RunAsyncNoAwait();
                RaisePropertyChanged(nameof(SelectedTab));
            }
        }

        public TabControlSelection TabControlSelectedValue
        {
            get => _tabControlSelectedValue;
            set
            {
                var v = value;
                if (_tabControlSelectedValue == v) return;
                _tabControlSelectedValue = v;
                // This maps the enum value to the first tab with that TabType. For example,
                // PluginTab with two plugin tabs present selects the first of them. If
                // PropertiesTabs is null, or no tab matches, SelectedTab becomes null.
                SelectedTab = PropertiesTabs?.Where(t => t.DataItem.TabType == value)
                    .FirstOrDefault();
                RaisePropertyChanged(nameof(TabControlSelectedValue));
            }
        }

        //
        // We will use this for a "sort of" Template Pattern implementation. The SelectedTab setter
        // will call this Task. The base does nothing, and the derived classes call the base
        // and then attempt to load any type-specific values they may have
        //
        protected virtual Task LoadExtraProperties(TabControlSelection selectedTab)
            => Task.CompletedTask;

        public string Id
        {
            get => _id;
            set
            {
                _id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }

        public virtual IWorkstationObject SourceObject
        {
            get => _sourceObject;
            protected set
            {
                // A null object is rejected. The error is logged and shown, and the previous
                // object, name, title and id stay as they were.
                if (!ValidateSourceObject(value)) return;
                _sourceObject = value;
                RaisePropertyChanged(nameof(SourceObject));
                // The name is written to the field and its notification is raised by hand, so
                // AreBasePropertiesChanged is not set. Title falls back to an empty string when
                // the object has no name.
                _name = _sourceObject.Name;
                RaisePropertyChanged(nameof(Name));
                Title = _sourceObject.Name ?? string.Empty;
                Id = _sourceObject.Id;
            }
        }

        private bool ValidateSourceObject(IWorkstationObject value)
        {
            if (value != null) return true;
            _logger.Error(Constants.INVALID_SOURCE_OBJECT);
            // The message box is addressed to this window's WindowId, with a single OK button and
            // the hand icon.
            var msg = new CreateMessageBoxMessage(WindowId, Constants.INVALID_SOURCE_OBJECT, null,
                WorkstationMessageBoxButton.OK, MessageBoxImage.Hand, 
                WorkstationMessageBoxResult.None, WorkstationMessageBoxResult.OK);
            MessengerInstance.Send(msg);
            return false;
        }
        
        public bool AreBasePropertiesChanged
        {
            get => _areBasePropertiesChanged;
            set
            {
                _areBasePropertiesChanged = value;
                // Raising CanExecuteChanged makes the Apply button call CanApplyChanges again, so
                // an edit can enable it.
                ApplyChangesCommand.RaiseCanExecuteChanged();
            }
        }

        public List<WidgetCollectionDataItem<IPropertiesTabViewModel>> PropertiesTabs
        {
            get => _propTabs;
            set
            {
                _propTabs = value;
                // PluginPropertiesTabs is computed from PropertiesTabs, so it is notified here
                // too.
                RaisePropertyChanged(nameof(PropertiesTabs));
                RaisePropertyChanged(nameof(PluginPropertiesTabs));
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                RaisePropertyChanged(nameof(Description));
                AreBasePropertiesChanged = true;
            }
        }

        public string Location
        {
            get => _location;
            set
            {
                _location = value;
                RaisePropertyChanged(nameof(Location));
            }
        }

        public string Abbreviation
        {
            get => _abbreviation;
            set
            {
                _abbreviation = value;
                RaisePropertyChanged(nameof(Abbreviation));
                AreBasePropertiesChanged = true;
            }
        }

        public string Version
        {
            get => _version;
            set
            {
                _version = value;
                RaisePropertyChanged(nameof(Version));
            }
        }

        //
        // This is here out of convenience, it's just easy to bind against the
        //      PluginTab HidingConverter
        //
        public bool HasPluginTabs { get; private set; }

        protected abstract bool ApplyNativeChangesCanExecute();

        protected abstract Task<bool> ApplyChangesExecute();

        private RelayCommand _applyChangesCommand;

        public RelayCommand ApplyChangesCommand =>
            _applyChangesCommand ?? (_applyChangesCommand = new RelayCommand(async () =>
            {
                // Native changes are saved first, and plugin tabs are saved only if that succeeds.
                // The window closes only if both steps succeed. If a plugin tab fails, the window
                // stays open even though the native changes were already applied.
                var result = await ApplyChangesExecute().RunModal(WindowId, MessengerInstance);
                if (result)
                {
                    var pluginResult = await ApplyPluginChangesExecute().RunModal(WindowId, MessengerInstance);
                    if (pluginResult)
                    {
                        MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Close), WindowId);
                    }
                }
            }, CanApplyChanges));

        /// <summary>
        /// Apply is enabled when native or plugin changes can run and there are no validation
        /// errors, or there is no validator at all. For example, native false, HasPluginTabs true
        /// and no errors gives true.
        /// </summary>
        private bool CanApplyChanges()
            => (ApplyNativeChangesCanExecute() || ApplyPluginChangesCanExecute()) &&
               (_validator == null || !HasErrors);

        //
        // This is the default behavior - override as needed in derived class
        //
        protected virtual bool ApplyPluginChangesCanExecute() => HasPluginTabs;

        //
        // this can be shared by all property types
        //
        private RelayCommand _cancelCommand;

        public RelayCommand CancelCommand =>
            _cancelCommand ?? (_cancelCommand = new RelayCommand(() =>
            {
                // Cancel sends a Cancel action to the window identified by WindowId and saves
                // nothing.
                MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Cancel), WindowId);
            }));

        private RelayCommand _refresh;

        /// <summary>
        /// Loads what the window shows again, as opening it does: setting the source object again
        /// fills the name, title and id (the object and project windows then fetch its details
        /// from the server again), and a derived view model reloads the rest in Reload.
        /// </summary>
        public RelayCommand Refresh => _refresh ?? (_refresh = new RelayCommand(Reload));

        /// <summary>
        /// Assigning the object to itself runs the setter again, which raises every notification.
        /// If no object is set yet, the setter's null check logs and shows the invalid-object
        /// message.
        /// </summary>
        protected virtual void Reload() => SourceObject = SourceObject;

        //
        // This will be used by all the property tabs...
        //
        protected void LoadPluginTabs(List<WidgetCollectionDataItem<IPropertiesTabViewModel>> defaultTabs, 
            EnvironmentDTO environmentdto, IWorkstationObject selectedObject, string parentWindowId)
        {
            // The plugin manager receives the default tabs and the object's type, and returns the
            // list the dialog will use.
            var allTabs = _pluginManager.GetPropertiesTabs(defaultTabs, selectedObject.WorkstationObjectType, 
                parentWindowId);
            // and set properties needed for all plugin tabs
            allTabs.All(t =>
            {
                t.DataItem.SelectedObject = selectedObject;
                if (selectedObject?.Project is RestProject project)
                {
                    t.DataItem.ProjectDto = project.ProjectDTO;
                }
                t.DataItem.EnvironmentDto = environmentdto;
                t.DataItem.Initialize();
                return true;
            });
            // HasPluginTabs is assigned before PropertiesTabs, and its setter raises no change
            // notification, so bindings read it when the PropertiesTabs notification refreshes
            // them.
            HasPluginTabs = allTabs.Any(t => t.DataItem.TabType == TabControlSelection.PluginTab);
            PropertiesTabs = allTabs;
            // HasPluginTabs may have changed, and it feeds ApplyPluginChangesCanExecute, so Apply
            // is re-evaluated.
            ApplyChangesCommand.RaiseCanExecuteChanged();
            // The tab matching the current TabControlSelectedValue is preferred; otherwise the
            // first tab is selected. An empty list leaves SelectedTab null.
            SelectedTab = PropertiesTabs?.Where(t => t.DataItem.TabType == TabControlSelectedValue)
                              .FirstOrDefault() ??
                          PropertiesTabs?.FirstOrDefault();
        }

        //
        // we need a way to tell the dialog which plugin tabs need some kind
        //      of saving, reporting, or validating - filter the list on type
        //      and apply changes where necessary.
        //
        public IEnumerable<WidgetCollectionDataItem<IPropertiesTabViewModel>> PluginPropertiesTabs =>
            PropertiesTabs.Where(i => i.DataItem.TabType == TabControlSelection.PluginTab);

        private async Task<bool> ApplyPluginChangesExecute()
        {
            // Only plugin tabs that are visible and whose CanExecute is true are saved.
            var allTab = PropertiesTabs
                .Where(t =>
                    t.DataItem.TabType == TabControlSelection.PluginTab &&
                    t.DataItem.IsVisible && t.DataItem.CanExecute)
                .Select(t => t.DataItem);
            // Tabs are saved one by one in list order. The first failure is logged with the tab's
            // text and returns false, so the tabs after it are not saved. An empty set returns
            // true.
            foreach (var tab in allTab)
            {
                var tabResult = await tab.OnSave();
                if (tabResult) continue;
                _logger.Error($"could not save information for tab {tab.Text}");
                return false;
            }
            return true;
        }
    }
}
