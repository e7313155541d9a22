/*
 * Hosts the license page: an environment selector plus the analytics dossier view for the chosen
 * environment. Choosing an environment raises SelectedItem on the selector, which sets
 * SelectedEnvironment and initializes the dossier view with it. Window status messages turn the
 * selector on only while the License smart folder is shown, and they re-initialize the dossier
 * view at that point. Initialize must run after construction so that the selector's predicates are
 * set before it filters the environments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Model.Services;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Messages;
using Workstation.ViewModel.Utils;
using Workstation.Model.Domain;
using Workstation.Utils;

namespace Workstation.ViewModel.Widgets
{
	public class LicenseViewModel : WorkstationViewModelBase
	{
		private readonly ILocalizedConstantsService _localizedConstantsService;
		private RestEnvironment _selectedEnvironment;

		#region Constructor

		public LicenseViewModel(IMessenger messenger, IRestEnvironmentPAManageService paManageService
			, ILocalizedConstantsService localizedConstantsService)
		{
			MessengerInstance = messenger;
			EnvironmentSelectorVM = new EnvironmentSelectorViewModel<RestEnvironment>(MessengerInstance);
			// Only SelectedItem changes on the selector are forwarded here, and the handler is
			// attached through the weak event manager.
			PropertyChangedEventManager.AddHandler(EnvironmentSelectorVM, HandleSelectedEnvironmentChanged, nameof(EnvironmentSelectorViewModel<RestEnvironment>.SelectedItem));
			_localizedConstantsService = localizedConstantsService;
			PlatformAnalyticsDossierViewModel = new PlatformAnalyticsDossierViewModel(paManageService);
		}

		public EnvironmentSelectorViewModel<RestEnvironment> EnvironmentSelectorVM { get; private set; }

		private void HandleSelectedEnvironmentChanged(object sender, PropertyChangedEventArgs e)
		{
			SelectedEnvironment = EnvironmentSelectorVM.SelectedItem?.DataItem;
		}
		#endregion

		public void Initialize(IReadOnlyList<IWorkstationEnvironment> availableEnvironments)
		{
			MessengerInstance.Register<MainViewModelStatusChangedMsg>(this, WindowId, msg => HandleUIChangedMsg(msg));

			// Connected environments are listed. Of those, only ones at or above the minimum
			// server version are selectable, and the rest get the not-available postfix.
			EnvironmentSelectorVM.IsDisplayedPredicate = e => (e.Status == ConnectionStatus.Connected);
			EnvironmentSelectorVM.IsSelectablePredicate = IsEnvironmentSelectable;
			EnvironmentSelectorVM.NamePostfixDelegate = GetEnvironmentNamePostfix;
			// The selector filters with the predicates above, so they have to be set first.
			EnvironmentSelectorVM.Initialize(availableEnvironments);
		}

		private bool IsEnvironmentSelectable(RestEnvironment env)
		{
			if (env == null) return false;
			return (env.Status == ConnectionStatus.Connected) && IsVersionSupported(env);
		}

		private bool IsVersionSupported(RestEnvironment env)
		{
			// This is a lifted comparison: a null environment, ApiStatus or ServerVersion makes
			// the result false.
			return env?.ApiStatus?.ServerVersion >= Constants.LICENSE_MIN_SERVER_VERSION;
		}

		private string GetEnvironmentNamePostfix(RestEnvironment env)
		{
			if (env?.Status == ConnectionStatus.Connected && !IsVersionSupported(env))
			{
				return _localizedConstantsService.NotAvailableText;
			}

			// An environment that is connected and supported, or one that is not connected, gets
			// no postfix.
			return null;
		}

		private void HandleUIChangedMsg(MainViewModelStatusChangedMsg msg)
		{
			// Messages that this instance sent itself are ignored.
			if ((msg == null) || (msg.Sender == this)) return;
			try
			{
				if (msg.ChangedUIElement == ChangedStatusElement.SmartFolder || msg.ChangedUIElement == ChangedStatusElement.Refresh)
				{
					// For both SmartFolder and Refresh, NewValue carries the current smart folder.
					var newSmartFolder = (SmartFolder)msg.NewValue;

					EnvironmentSelectorVM.IsActive = (newSmartFolder == SmartFolder.License);

					if ((newSmartFolder == SmartFolder.License) && (SelectedEnvironment != null))
					{
						// Entering the License folder refreshes the dossier URL for the
						// environment already chosen.
						PlatformAnalyticsDossierViewModel.Initialize(SelectedEnvironment);
					}
				}
			}
			catch (Exception ex)
			{
				_logger.Error($"Error while updating the interface:{msg.ChangedUIElement} to :{msg.NewValue} from: {msg.OldValue}\n", ex);
				MessageBoxHelpers.PopupErrorMessage(ex.Message, WindowId, MessengerInstance);
			}
		}

		#region Platform Analytics Info

		public PlatformAnalyticsDossierViewModel PlatformAnalyticsDossierViewModel { get; }

		private RestEnvironment SelectedEnvironment
		{
			get
			{
				return _selectedEnvironment;
			}
			set
			{
				_selectedEnvironment = value;
				RaisePropertyChanged(nameof(SelectedEnvironment));

				// A cleared selection keeps the dossier view's last URL; only a new environment
				// re-initializes it.
				if (value != null)
				{
					PlatformAnalyticsDossierViewModel.Initialize(value);
				}
			}
		}
		#endregion

		protected override void OnWindowIdSet()
		{
			base.OnWindowIdSet();
			EnvironmentSelectorVM.WindowId = WindowId;
		}

		protected override void OnViewModelUnregistered(string windowId)
		{
			EnvironmentSelectorVM.Cleanup();
			base.OnViewModelUnregistered(windowId);
		}
	}
}
