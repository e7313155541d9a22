/*
 * Properties panel for a user group, with plugin tabs and an editable description. Initialize
 * stores the group, its environment and its version, then loads plugin tabs from the configured
 * defaults. It logs and stops early when the group or its environment is null. A description edit
 * is written to the group DTO and recorded in a changes helper. ApplyChangesExecute sends only
 * those recorded changes to the user-groups service, then broadcasts the updated group through the
 * messenger.
 */
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.DTO;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Model.Services;
using Workstation.Model.Utils.UserManagement;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Workstation.Model.Domain;

namespace Workstation.ViewModel.PropertiesViewModels
{
  public class UserGroupPropertiesViewModel : PropertiesViewModelBase<UserGroupPropertiesViewModel>
  {
    private readonly IAPIUserGroupsServiceLookups _apiUserGroupsServiceLookups;

    private List<WidgetCollectionDataItem<IPropertiesTabViewModel>> _defaultTabs;

    private RestUserGroup _restUserGroup;

    // A dumb model of changed fields so we tell PM only the changes
    private UserGroupChangesHelper ChangesList { get; set; }

    public UserGroupPropertiesViewModel(IMessenger messenger,
      ILocalizedConstantsService localizedConstantsService,
      IAPIUserGroupsServiceLookups apiUserGroupsServiceLookups,
      IPluginManager pluginManager,
      IPropertiesTabData propertiesTabData) : base(messenger, pluginManager, localizedConstantsService)
    {
      this._apiUserGroupsServiceLookups = apiUserGroupsServiceLookups;
      // The default tab list is taken from the tab data once, at construction.
      this._defaultTabs = propertiesTabData.UserGroupPropertiesTabs;
      this.ChangesList = new UserGroupChangesHelper(this._localizedConstantsService);
    }

    /// <summary>
    /// Initialize right panel with fetched object info
    /// </summary>
    /// <param name="parentWindowId">ID of parent window</param>
    /// <param name="restUserGroup">UserGroup object fetched from API</param>
    public void Initialize(string parentWindowId, RestUserGroup restUserGroup)
    {
      // A null group or a group without an environment leaves the panel uninitialised, with no
      // tabs loaded.
      if (restUserGroup?.Environment == null)
      {
        _logger.Error("Failed to fill additional info for rest user group");
        return;
      }

      this.ParentWindowId = parentWindowId;
      this.RestUserGroup = restUserGroup;
      this.SelectedEnvironment = restUserGroup.Environment;

      Version = restUserGroup.Version;

      var envDTO = this.SelectedEnvironment.EnvironmentDTO;

      // Tabs receive the environment DTO, the group and this panel's WindowId.
      this.LoadPluginTabs(_defaultTabs, envDTO, restUserGroup, WindowId);
    }

    /// <summary>
    /// Gets the underlying <see cref="RestUserGroup"/>object
    /// </summary>
    public new RestUserGroup RestUserGroup
    {
      get
      {
        return this._restUserGroup;
      }
      private set
      {
        // Also sets the base SourceObject, and raises the notification even when the same group is
        // assigned again.
        this._restUserGroup = value;
        this.SourceObject = this._restUserGroup;
        this.RaisePropertyChanged(nameof(RestUserGroup));
      }
    }

    /// <summary>
    /// Gets or sets the group description.
    /// </summary>
    public string GroupDescription
    {
      get
      {
        // Throws if read before Initialize has set a group, since RestUserGroup is dereferenced
        // unconditionally.
        return RestUserGroup.Description;
      }
      set
      {
        if (RestUserGroup.Description == value)
        {
          return;
        }
        // The getter reads RestUserGroup.Description while this writes GroupDTO.Description.
        RestUserGroup.GroupDTO.Description = value;
        this.RaisePropertyChanged(nameof(GroupDescription));
        // Only edits that change the value are recorded, as ReplaceDescription with the new text.
        ChangesList.Add(UserGroupUpdateAction.ReplaceDescription, value);
      }
    }

    private RestEnvironment _selectedEnvironment;

    /// <summary>
    /// Get the selected environment
    /// </summary>
    public RestEnvironment SelectedEnvironment
    {
      get
      {
        return this._selectedEnvironment;
      }
      protected set
      {
        if (this._selectedEnvironment != value)
        {
          this._selectedEnvironment = value;
          this.RaisePropertyChanged(nameof(SelectedEnvironment));
        }
      }
    }

    protected override bool ApplyNativeChangesCanExecute()
    {
      return true;
    }

    protected override async Task<bool> ApplyChangesExecute()
    {
      if (ChangesList.HasChanges())
      {
        var groupDTO = RestUserGroup?.GroupDTO;
        if (groupDTO != null && SelectedEnvironment != null)
        {
          // The updated group is rebuilt from the DTO the service returns, not from the locally
          // edited one.
          var updatedGroupDTO = await _apiUserGroupsServiceLookups.UpdateUserGroup(SelectedEnvironment.EnvironmentDTO, groupDTO.Id, ChangesList);
          var updatedUserGroup = new RestUserGroup(SelectedEnvironment, updatedGroupDTO);
          // The message carries the changes list and uses the updated group's Id as its token.
          MessengerInstance.Send(new UserManagementDataOperationMessage(UserManagementObjectAction.UpdateGroup, updatedUserGroup, ChangesList), updatedUserGroup.Id);
        }
      }
      // Returns true even when nothing was recorded or the group or environment is missing; an
      // exception from the service call propagates instead.
      return true;
    }
  }
}
