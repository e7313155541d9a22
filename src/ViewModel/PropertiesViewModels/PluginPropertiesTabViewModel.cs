/*
 * A property tab whose address, visibility, enabled state and save result all come from a plugin
 * through messenger messages. Initialize first sends the tab's command to resolve its address. It
 * then asks for visibility and enabled state, each defaulting to true when the DTO names no
 * command, and finally builds the save message. OnSave sends that message only when the browser
 * bridge has a WindowObjectHandler. It then blocks a pool thread on an AutoResetEvent until the
 * CanClose setter signals the plugin's reply or five minutes pass. Failed replies fall back to an
 * error page, a hidden tab, a disabled tab or CanClose false.
 */
using GalaSoft.MvvmLight;
using Workstation.Model.Domain;
using Workstation.Model.DTO.Plugin;
using Workstation.Model.Infrastructures;
using Workstation.Model.Services;
using Workstation.Utils;
using Workstation.Utils.Extensions;
using Workstation.View.Services;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.WebBrowserBridges;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Workstation.ViewModel.PropertiesViewModels
{
  public class PluginPropertiesTabViewModel : PropertiesTabViewModel, IPluginBrowserViewModel, WebBrowserBridges.IWindowServiceProvider, IDisposable
  {
    public string Title { get; set; } = string.Empty;
    public bool IgnoreWindowCloseHandler { get; } = true;
    private readonly IWorkstationServiceLocator _serviceLocator;
    private PluginPropertyTabDTO _propertyTabDTO;
    private PluginCommandExecutionMessage _saveMessage;
    private Uri _address;
    protected IWebBrowserBridge _webBrowserBridge;
    /// <summary>
    /// Signalled by every CanClose assignment, which is what releases the wait in OnSave.
    /// </summary>
    private EventWaitHandle _waitHandle = new AutoResetEvent(false);
    /// <summary>
    /// Five minutes (0 h, 5 min, 0 s) that OnSave waits for the plugin's save reply.
    /// </summary>
    private TimeSpan JS_TIMEOUT = new TimeSpan(0, 5, 0);
    public PluginPropertiesTabViewModel(PluginPropertyTabDTO dto, IWorkstationServiceLocator serviceLocator) : base(TabControlSelection.PluginTab)
    {
      // A null dto is rejected here; the base constructor fixes the tab type as PluginTab.
      ObjectCheckerExtensions.EnsureObjectNotNull(dto, nameof (dto), (string) null);
      this._propertyTabDTO = dto;
      this._serviceLocator = serviceLocator;
    }

    public override void Initialize()
    {
      this.ResolvePluginUrl();
      this.ApplyIsVisible();
      this.ApplyCanExecute();
      // SelectedObject and UniqueId are copied into the save message now, so they must be set
      // before Initialize. A reply's ReturnValue becomes CanClose and an error sets it false; both
      // go through the setter and so release OnSave.
      this._saveMessage = new PluginCommandExecutionMessage(this.PluginId, this.WindowId, "OnSave", (Action<PluginCommandExecutionResponse>) (retVal => this.CanClose = retVal.ReturnValue), (Action<Exception>) (ex =>
    {
      WorkstationViewModelBase._logger.Error((object) "Error saving tab", ex);
      this.CanClose = false;
    }))
      {
        SelectedObject = this.SelectedObject,
        ItemKey = this.UniqueId
      };
    }

    public PluginPropertyTabDTO PluginPropertyTabDTO
    {
      get
      {
        return this._propertyTabDTO;
      }
      protected set
      {
        // Null assignments are ignored, which keeps the DTO non-null once the constructor has
        // checked it.
        if (value == null)
          return;
        this._propertyTabDTO = value;
        this.RaisePropertyChanged(nameof (PluginPropertyTabDTO));
      }
    }

    public string PluginId
    {
      get
      {
        return this._propertyTabDTO.PackageId;
      }
    }

    public override string Text
    {
      get
      {
        return this._propertyTabDTO.DisplayName;
      }
    }

    public Uri Address
    {
      get
      {
        return this._address;
      }
      set
      {
        if (!(this._address != value))
          return;
        this._address = value;
        this.RaisePropertyChanged(nameof (Address));
      }
    }

    public virtual IWebBrowserBridge WebBrowserBridge
    {
      get
      {
        // The bridge is created lazily on first read, tagged with the tab DTO's Key; a later set
        // replaces it.
        return this._webBrowserBridge ?? (this._webBrowserBridge = (IWebBrowserBridge) new WebBrowserFactoryBridge((IPluginBrowserViewModel) this, this._serviceLocator)
      {
        ItemId = this.PluginPropertyTabDTO.Key
      });
      }
      set
      {
        this._webBrowserBridge = value;
        this.RaisePropertyChanged(nameof (WebBrowserBridge));
      }
    }

    private bool _isVisible = false;
    public override bool IsVisible
    {
      get
      {
        return this._isVisible;
      }
      set
      {
        if (this._isVisible == value)
          return;
        this._isVisible = value;
        this.RaisePropertyChanged(nameof (IsVisible));
      }
    }

    private bool _canExecute = false;
    public override bool CanExecute
    {
      get
      {
        return this._canExecute;
      }
      set
      {
        if (this._canExecute == value)
          return;
        this._canExecute = value;
        this.RaisePropertyChanged(nameof (CanExecute));
      }
    }

    private bool _canClose = false;
    public override bool CanClose
    {
      get => this._canClose;
      set
      {
        // The event is set before the equality check, so a reply that repeats the current value
        // still releases a waiting OnSave.
        _waitHandle.Set();
        if (_canClose == value)
          return;
        this._canClose = value;
        this.RaisePropertyChanged(nameof (CanClose));
      }
    }

    public override async Task<bool> OnSave()
    {
      // When no bridge has been created yet, or its handler is not ready, nothing is sent and the
      // save is allowed.
      if (this._webBrowserBridge?.IsHandlerInitialized<WindowObjectHandler>() ?? false)
      {
        MessengerInstance.Send(_saveMessage, UniqueId);
        await Task.Run(() =>
        {
          // On timeout only an error is logged; CanClose keeps its previous value, which is then
          // returned.
          if (!_waitHandle.WaitOne(JS_TIMEOUT))
          {
            _logger.Error($"Command {_saveMessage.Command} failed to execute in the allotted time for item {_saveMessage.ItemKey}");
          }
          // Leaves the event unsignalled before the next save.
          _waitHandle.Reset();
        });
        return this.CanClose;
      }

      return true;
    }
    #region IDisposable Support

    private bool disposedValue = false;

    /// <summary>
    /// For example, window "w1", plugin "p1" and key "k1" give "w1/p1/k1"; the save message is sent
    /// with this token.
    /// </summary>
    public string UniqueId => $"{WindowId}/{PluginId}/{PluginPropertyTabDTO.Key}";

    protected virtual void Dispose(bool disposing)
    {
      // The wait handle is released at most once, and only when called from Dispose().
      if (!disposedValue)
      {
        if (disposing)
        {
          this._waitHandle.Dispose();
        }

        disposedValue = true;
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion

    /// <summary>
    ///   Notify the view what url this tab is pointing to
    /// </summary>
    private void ResolvePluginUrl()
    {
      // Without a Command, Address stays null.
      if (string.IsNullOrWhiteSpace(this._propertyTabDTO?.Command))
        return;
      var message = this._propertyTabDTO.Command;
      // The reply's Uri becomes Address; any error points the tab at WEB_ERROR_PAGE_URL.
      var messageToSend = new PluginCommandExecutionMessage(this.PluginId, this.WindowId, message, retVal =>
      {
        this.Address = retVal.Uri;
      }, ex =>
      {
        this.Address = new Uri(Constants.WEB_ERROR_PAGE_URL);
      })
      {
        SelectedObject = this.SelectedObject
      };
      // Sent with PluginId as the token, unlike the save message, which uses UniqueId.
      this.MessengerInstance.Send(messageToSend, this.PluginId);
    }

    /// <summary>
    /// Get the tab visibility from the plugin which provides it
    /// </summary>
    private void ApplyIsVisible()
    {
      if (string.IsNullOrWhiteSpace(this._propertyTabDTO?.IsVisible))
      {
        // if no explicit command was provided the tab is always visible default case
        this.IsVisible = true;
      }
      else
      {
        var message = this._propertyTabDTO.IsVisible;
        // The plugin's boolean reply sets visibility; an error hides the tab.
        var messageToSend = new PluginCommandExecutionMessage(this.PluginId, this.WindowId, message, retVal =>
        {
          this.IsVisible = retVal.ReturnValue;
        }, ex =>
        {
          this.IsVisible = false;
        })
        {
          SelectedObject = this.SelectedObject
        };
        this.MessengerInstance.Send(messageToSend, this.PluginId );
      }
    }

    /// <summary>
    /// Get the tab's IsEnabled state from the plugin which provides it
    /// </summary>
    private void ApplyCanExecute()
    {
      if (string.IsNullOrWhiteSpace(this._propertyTabDTO?.CanExecute))
      {
        // if no explicit command was provided the tab is always enabled default case
        this.CanExecute = true;
      }
      else
      {
        var message = this._propertyTabDTO.CanExecute;
        // The plugin's boolean reply sets the enabled state; an error disables the tab.
        var messageToSend = new PluginCommandExecutionMessage(this.PluginId, this.WindowId, message, retVal =>
        {
          this.CanExecute = retVal.ReturnValue;
        }, ex =>
        {
          this.CanExecute = false;
        })
        {
          SelectedObject = this.SelectedObject
        };
        this.MessengerInstance.Send(messageToSend, this.PluginId);
      }

    }
  }
}
