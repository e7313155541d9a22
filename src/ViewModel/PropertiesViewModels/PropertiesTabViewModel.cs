using GalaSoft.MvvmLight;
using Workstation.Model.Domain;
using Workstation.Model.DTO;
using Workstation.View.Converters;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Interfaces;
using System;
using System.Text;
using System.Threading.Tasks;

namespace Workstation.ViewModel.PropertiesViewModels
{
  /// <summary>
  /// Base for tabs in a properties window; plugin tabs override the visibility, enablement, close
  /// and save members.
  /// </summary>
  public class PropertiesTabViewModel : WorkstationViewModelBase, IPropertiesTabViewModel
  {
    /// <summary>
    /// Whether this tab should be displayed or not. True by default.
    /// </summary>
    public virtual bool IsVisible { get; set; } = true;
    /// <summary>
    /// Is this element enabled or disabled. True by default.
    /// </summary>
    public virtual bool CanExecute { get; set; } = true;
    /// <summary>
    /// If the view allows save to take place the CanClose should allow the view to close
    /// </summary>
    public virtual bool CanClose { get; set; } = true;

    public PropertiesTabViewModel(TabControlSelection tabType)
    {
      this.TabType = tabType;
    }

    /// <summary>
    /// Instruct the view model to do any initialisation required
    /// </summary>
    public virtual void Initialize()
    {

    }

    /// <summary>
    /// Get the type of tab this content is for
    /// </summary>
    public TabControlSelection TabType { get; private set; }

    LocalizedTextResourceConverter converter = new LocalizedTextResourceConverter();

    /// <summary>
    /// Get display text value for current TabType; must be overriden for PluginTab
    /// </summary>
    public virtual string Text => converter.Convert(this.TabType, null, null, null).ToString();

    /// <summary>
    /// Get the object the user selected in the source view
    /// </summary>
    public IWorkstationObject SelectedObject { get; set; }

    private EnvironmentDTO _environmentDto;

    /// <summary>
    /// Get the environment DTO 
    /// </summary>
    public EnvironmentDTO EnvironmentDto
    {
      get
      {
        return this._environmentDto;
      }
      set
      {
        // Change notification fires only when a different instance is assigned.
        if (this._environmentDto != value)
        {
          this._environmentDto = value;
          this.RaisePropertyChanged(nameof(EnvironmentDto));
        }
      }
    }

    private ProjectDTO _projectDto;

    /// <summary>
    /// Get the project DTO
    /// </summary>
    public ProjectDTO ProjectDto
    {
      get
      {
        return this._projectDto;
      }
      set
      {
        if (this._projectDto != value)
        {
          this._projectDto = value;
          this.RaisePropertyChanged(nameof(ProjectDto));
        }
      }
    }

    /// <summary>
    /// Gets or sets a function to be executed when closing
    /// </summary>
    public Func<bool> OnClose { get; set; }

    /// <summary>
    /// Executed when user press save button
    /// </summary>
    public virtual Task<bool> OnSave()
    {
      // By default saving always succeeds and the window may close.
      return Task.FromResult(true);
    }
  }
}
