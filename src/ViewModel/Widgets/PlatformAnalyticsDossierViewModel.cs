using GalaSoft.MvvmLight;
using System;
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Extensions;
using Workstation.Model.Services;
using Workstation.Model.Utils;

namespace Workstation.ViewModel.Widgets
{
	/// <summary>
	/// Produces the analytics dossier link for an object, a user, an environment or a project.
	/// Every Initialize overload first clears ObjectUsageDetailsUrl and stops on null input. It
	/// then looks up the environment's Platform Analytics configuration project through the
	/// service. Only if one exists does it build the link from that project's dossier server URL
	/// and id plus subject-specific values. Failures are logged at Info level and swallowed, so
	/// callers simply see an empty link.
	/// </summary>
	public class PlatformAnalyticsDossierViewModel : WorkstationViewModelBase
	{
		#region Private members

		private readonly IRestEnvironmentPAManageService _paManageService;
		private string _objectUsageDetailsUrl = string.Empty;
		private RestProject _platformAnalyticsProject;
		#endregion

		#region Constructor

		public PlatformAnalyticsDossierViewModel(IRestEnvironmentPAManageService paManageService)
		{
			_paManageService = paManageService;
		}
		#endregion

		#region Public methods

		public void Initialize(RestObject sourceObject)
		{
			try
			{
				// Clearing first means that a null input, a missing analytics project or a thrown
				// exception all leave an empty link rather than the previous subject's link.
				ObjectUsageDetailsUrl = string.Empty;
				if (sourceObject == null)
				{
					// PlatformAnalyticsProject is not reset on this path and keeps its previous
					// value.
					return;
				}

				// The environment comes from the object. If it is not a RestEnvironment, the cast
				// gives null, and that null is passed on to the lookup.
				var environment = sourceObject.GetEnvironment() as RestEnvironment;
				PlatformAnalyticsProject = _paManageService.GetPlatformAnalyticsConfigProject(environment);
				if (PlatformAnalyticsProject != null)
				{
					ObjectUsageDetailsUrl = PlatformAnalyticsHelper.GetDossierAnalyticsUrl(PlatformAnalyticsProject.EnvironmentDTO.DossierServerURL, PlatformAnalyticsProject.Id, sourceObject);
				}
			}
			catch (Exception ex)
			{
				_logger.Info($"Failed to initialize the Platform Analytics info for the object.", ex);
			}
		}

		public void Initialize(UserDTO userDto, RestEnvironment restEnvironment)
		{
			try
			{
				ObjectUsageDetailsUrl = string.Empty;
				// Both the user and the environment are required.
				if (userDto == null || restEnvironment == null)
				{
					return;
				}
				PlatformAnalyticsProject = _paManageService.GetPlatformAnalyticsConfigProject(restEnvironment);
				if (PlatformAnalyticsProject != null)
				{
					// The user link also carries the environment's metadata id and the user's id.
					ObjectUsageDetailsUrl = PlatformAnalyticsHelper.GetUserActivityDossierUrl(PlatformAnalyticsProject.EnvironmentDTO.DossierServerURL, PlatformAnalyticsProject.Id, restEnvironment.MetaDataId, userDto.Id);
				}
			}
			catch (Exception ex)
			{
				_logger.Info($"Failed to initialize the Platform Analytics info for the user.", ex);
			}
		}

		public void Initialize(RestEnvironment restEnvironment)
		{
			try
			{
				ObjectUsageDetailsUrl = string.Empty;
				if (restEnvironment == null)
				{
					return;
				}
				PlatformAnalyticsProject = _paManageService.GetPlatformAnalyticsConfigProject(restEnvironment);
				if (PlatformAnalyticsProject != null)
				{
					// The license link needs only the analytics project's server URL and id.
					ObjectUsageDetailsUrl = PlatformAnalyticsHelper.GetLicenseAnalyticsUrl(PlatformAnalyticsProject.EnvironmentDTO.DossierServerURL, PlatformAnalyticsProject.Id);
				}
			}
			catch (Exception ex)
			{
				_logger.Info($"Failed to initialize the license Platform Analytics info for the environment.", ex);
			}
		}

		public void Initialize(RestProject sourceProject)
		{
			try
			{
				ObjectUsageDetailsUrl = string.Empty;
				if (sourceProject == null)
				{
					return;
				}

				// Here the environment is taken straight from the project.
				var environment = sourceProject.Environment;
				PlatformAnalyticsProject = _paManageService.GetPlatformAnalyticsConfigProject(environment);
				if (PlatformAnalyticsProject != null)
				{
					ObjectUsageDetailsUrl = PlatformAnalyticsHelper.GetProjectAnalyticsUrl(PlatformAnalyticsProject.EnvironmentDTO.DossierServerURL, PlatformAnalyticsProject.Id, sourceProject);
				}
			}
			catch (Exception ex)
			{
				_logger.Info($"Failed to initialize the Platform Analytics info for the project.", ex);
			}
		}
		#endregion

		#region Properties

		public string ObjectUsageDetailsUrl
		{
			get { return _objectUsageDetailsUrl; }
			set
			{
				// The setter always notifies, even when the value is unchanged, including the
				// repeated clears done by Initialize.
				_objectUsageDetailsUrl = value;
				RaisePropertyChanged(nameof(ObjectUsageDetailsUrl));
			}
		}

		public RestProject PlatformAnalyticsProject
		{
			get { return _platformAnalyticsProject; }
			set
			{
				_platformAnalyticsProject = value;
				RaisePropertyChanged(nameof(PlatformAnalyticsProject));
			}
		}
		#endregion
	}
}
