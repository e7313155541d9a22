/*
 * Properties panel for a user, covering plugin tabs, description and enabled-flag edits, the
 * default email address and a Platform Analytics dossier sub-model. Initialize stores the user and
 * its environment, loads plugin tabs, then awaits FillAdditionalInfo. That method fetches email
 * addresses, initialises the dossier model and records the version. Reload runs the same fill
 * again without awaiting it. Description and enabled-state edits go into the user DTO and into a
 * changes helper, and ApplyChangesExecute sends the recorded changes to the service and announces
 * the updated user.
 */
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Local;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Enums;
using Workstation.Model.Services;
using Workstation.Model.Utils.UserManagement;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Widgets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Workstation.ViewModel.PropertiesViewModels
{
  public class UserPropertiesViewModel : PropertiesViewModelBase<UserPropertiesViewModel>
  {
    private readonly IAPIUserGroupsServiceLookups _apiUserGroupsServiceLookups;

    private List<WidgetCollectionDataItem<IPropertiesTabViewModel>> _defaultTabs;

    private RestUser _restUser;

    private UserChangesHelper ChangesList { get; set; }

    public UserPropertiesViewModel(IMessenger messenger,
      ILocalizedConstantsService localizedConstantsService,
      IRestEnvironmentPAManageService paManageService,
      IAPIUserGroupsServiceLookups apiUserGroupsServiceLookups,
      IPluginManager pluginManager,
      IPropertiesTabData propertiesTabData) : base(messenger, pluginManager, localizedConstantsService)
    {
      this._apiUserGroupsServiceLookups = apiUserGroupsServiceLookups;
      this._defaultTabs = propertiesTabData.UserPropertiesTabs;
      this.ChangesList = new UserChangesHelper(this._localizedConstantsService);
      // The dossier view model is created once here and reinitialised on each fill.
      this.PlatformAnalyticsDossierViewModel = new PlatformAnalyticsDossierViewModel(paManageService);
    }

    public async Task Initialize(string parentWindowId, RestUser restUser)
    {
      ParentWindowId = parentWindowId;
      RestUser = restUser;
      // restUser must not be null: its Environment is read here, before FillAdditionalInfo's null
      // check is reached.
      SelectedEnvironment = restUser.Environment;

      var envDTO = SelectedEnvironment.EnvironmentDTO;

      LoadPluginTabs(_defaultTabs, envDTO, restUser, WindowId);

      await FillAdditionalInfo(restUser);
    }

    protected override void Reload()
    {
      base.Reload();
      // Not awaited, so Reload returns before the email and dossier data are refreshed.
      FillAdditionalInfo(RestUser).RunAsyncNoAwait();
    }

    public new RestUser RestUser
    {
      get
      {
        return this._restUser;
      }
      private set
      {
        this._restUser = value;
        this.SourceObject = this._restUser;
        this.RaisePropertyChanged(nameof(RestUser));
      }
    }

    /// <summary>
    /// Fetch properties of selected user
    /// </summary>
    /// <param name="sourceObject"> User object fetched from API</param>
    private async Task FillAdditionalInfo(RestUser sourceObject)
    {
      if (sourceObject == null)
      {
        _logger.Error("Failed to fill additional info for rest user because it's null");
        return;
      }
      // Email is loaded first; the dossier model and the version are set only after it finishes.
      await LoadUserInfo(sourceObject);
      this.PlatformAnalyticsDossierViewModel.Initialize(sourceObject.UserDTO, sourceObject.Environment);
      this.Version = sourceObject.Version;
    }

    /// <summary>
    /// Fetch user's email address
    /// </summary>
    private async Task LoadUserInfo(RestUser sourceObject)
    {
      if(sourceObject?.UserDTO == null)
      {
        return;
      }

      var userDTOId = sourceObject.UserDTO.Id;

      try
      {
        // A null SelectedEnvironment passes a null DTO to the service. Any exception is logged and
        // swallowed, leaving EmailAddress as it was.
        var emailAddresses = await _apiUserGroupsServiceLookups.GetUserAddresses(this.SelectedEnvironment?.EnvironmentDTO, userDTOId);
      
        // Takes the first address flagged as default; an empty or null list gives a null address.
        var defaultEmailAddress = emailAddresses?.FirstOrDefault(em => em.IsDefault);
        // The setter updates the DTO but records nothing in ChangesList, so the address is never
        // sent by ApplyChangesExecute.
        this.EmailAddress = defaultEmailAddress?.Address;
      }
      catch (Exception e)
      {
        _logger.Error("An error occurred while retrieving email addresses ", e);
      }
    }

    public string EmailAddress
    {
      get
      {
        return this.RestUser?.UserDTO?.DefaultEmailAddress;
      }
      set
      {
        // Ignored when no user DTO is loaded or the value is unchanged.
        if (this.RestUser?.UserDTO == null || this.RestUser.UserDTO.DefaultEmailAddress == value)
        {
          return;
        }
        this.RestUser.UserDTO.DefaultEmailAddress = value;
        this.RaisePropertyChanged(nameof(EmailAddress));
      }
    }

    public string UserDescription
    {
      get
      {
        // Throws if no user is loaded yet, since RestUser and UserDTO are dereferenced
        // unconditionally.
        return RestUser.UserDTO.Description;
      }
      set
      {
        if (RestUser.UserDTO.Description == value)
        {
          return;
        }
        RestUser.UserDTO.Description = value;
        this.RaisePropertyChanged(nameof(UserDescription));
        // Only changing edits are recorded, as ReplaceDescription with the new text.
        ChangesList.Add(UserUpdateAction.ReplaceDescription, value);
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

    public bool IsActiveUser
    {
      get
      {
        return RestUser.UserDTO.IsEnabled;
      }
      set
      {
        if (RestUser.UserDTO.IsEnabled == value)
        {
          return;
        }
        RestUser.UserDTO.IsEnabled = value;
        this.RaisePropertyChanged(nameof(IsActiveUser));
        // Recorded as ReplaceIsEnabled with the new flag.
        ChangesList.Add(UserUpdateAction.ReplaceIsEnabled, value);
      }
    }

    public PlatformAnalyticsDossierViewModel PlatformAnalyticsDossierViewModel { get; }

    protected override Task LoadExtraProperties(TabControlSelection selectedTab)
    {
      // Only the user activity tab makes the apply command re-query whether it can run; other tabs
      // load nothing extra.
      if (selectedTab == TabControlSelection.UserActivityTab)
      {
        // Property grid for user activity available, enable apply button
        this.ApplyChangesCommand.RaiseCanExecuteChanged();
      }
      return Task.CompletedTask;
    }

    protected override bool ApplyNativeChangesCanExecute()
    {
      return true;
    }

    protected override async Task<bool> ApplyChangesExecute()
    {
      if (ChangesList.HasChanges())
      {
        if (RestUser?.UserDTO != null && SelectedEnvironment != null)
        {
          var UserDto = RestUser.UserDTO;
          // The service's result is not used; the updated user is rebuilt from the local DTO,
          // which the setters have already edited.
          await _apiUserGroupsServiceLookups.UpdateUser(SelectedEnvironment.EnvironmentDTO, UserDto.Id, ChangesList);
          var updatedUser = new RestUser(SelectedEnvironment, UserDto);
          MessengerInstance.Send(new UserManagementDataOperationMessage(UserManagementObjectAction.UpdateUser, updatedUser, ChangesList), updatedUser.Id);
        }
      }
      // Returns true even when nothing was recorded or the user or environment is missing; an
      // exception from the service call propagates instead.
      return true;
    }
  }
}
