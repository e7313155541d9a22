/*
 * Backs a visualization builder window. Initialize asks the single-instance service to create the
 * window and passes this object as the host API. Callers then push the editor through
 * SetDesktopEditor and the loading state through UpdateBrowserStatus, and both surface as bound
 * properties. Many of the dossier and workstation interface members throw NotSupportedException.
 */
using System;
using Workstation_Integration;
using Workstation.ViewModel.Services;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json.Linq;
using Workstation.Model.DTO;
using System.Windows;
using Workstation.Utils;

namespace Workstation.ViewModel
{
	public class VizBuilderViewModel : WorkstationViewModelBase, IWorkstationDossierApi, IWorkstationApi
	{
		#region fields
		private readonly ILocalizedConstantsService _localizedConstantsService;
		private readonly IInfrastructureService _infrastructureService;
		private IOnetierSingleInstance _onetierSingleInstance;
		private IDossierEditor _editorAPI;
		/// <summary>
		/// Null means no loading state has been reported yet, which reads as loading.
		/// </summary>
		private bool? _isLoadingDesktopEditor;
		#endregion fields

		#region Constructor

		public VizBuilderViewModel(IOnetierSingleInstance onetierSingleInstance, IInfrastructureService infrastructureService)
		{
			_onetierSingleInstance = onetierSingleInstance;
			_localizedConstantsService = infrastructureService.LocalizedConstantsService;
			_infrastructureService = infrastructureService;
		}

		#endregion Constructor

		#region Properties

		public IDossierEditor EditorAPI
		{
			get { return _editorAPI; }
			set
			{
				_editorAPI = value;
				RaisePropertyChanged(() => EditorAPI);
			}
		}

		public string Title { get { return _localizedConstantsService.VizBuilderTitle; } }

		public bool IsLoadingDesktopEditor
		{
			// Returns true while the field is null or true, and false only after false has been
			// assigned.
			get { return _isLoadingDesktopEditor != false; }
			set
			{
				// Once any value has been stored, setting true is ignored. Trace: starting from
				// null, set true stores true, set false stores false, and a later set true is
				// dropped, so the getter stays false.
				if (value && _isLoadingDesktopEditor != null)
					return;
				_isLoadingDesktopEditor = value;
				RaisePropertyChanged(() => IsLoadingDesktopEditor);
			}
		}

		#endregion Properties

		#region public method
		public IVisulizationEditor Initialize()
		{
			// Passes itself so the created window can call back into the methods below.
			return _onetierSingleInstance.CreateVisBuilderWindow(this);
		}

		public void SetDesktopEditor(IDossierEditor editorApi)
		{
			EditorAPI = editorApi;
		}
		public void UpdateBrowserStatus(bool isLoading = true)
		{
			// Goes through the property setter, so the rule that ignores a repeated true applies
			// here too.
			IsLoadingDesktopEditor = isLoading;
		}
		public Task<bool> Save()
		{
			throw new NotSupportedException();
		}

		public Task<bool> SaveAs(string suggestName = "")
		{
			throw new NotSupportedException();
		}

		public Task<WorkstationResponse> OpenSelectDatasetWindow()
		{
			throw new NotSupportedException();
		}

		public IWorkstationDatasetApi GetDatasetApi()
		{
			throw new NotSupportedException();
		}

		public Task<WorkstationResponse> GetColorPaletteList()
		{
			throw new NotSupportedException();
		}

		public bool AnyEnvironmentConnected()
		{
			throw new NotSupportedException();
		}

		public void SetIsConfigMode(bool isConfigMode)
		{
			throw new NotSupportedException();
		}

		public void SetDossierEditorStatus(DossierEditorStatus newStatus)
		{
		}

		public void ShowBusy(bool busy)
		{
		}

		public void InsertDatasetsToLiveDossier()
		{
			throw new NotSupportedException();
		}

		public bool IsDeveloperMode()
		{
			// Answered from the infrastructure service passed to the constructor.
			return _infrastructureService.IsDeveloperMode;
		}

		public void CloseWindow(bool shouldForceClose = true)
		{
			throw new NotSupportedException();
		}

		public int GetACG()
		{
			throw new NotSupportedException();
		}

		public string GetServerVersion()
		{
			throw new NotSupportedException();
		}
		#endregion public method
	}
}
