/*
 * Builds the breadcrumb path for the current selection or the browsed container, and turns clicks
 * on that path into navigation messages. The current smart folder, parent browsing node and
 * selected object arrive through Initialize and window-scoped messages, and changing any of them
 * starts UpdatePathInfo without awaiting it. UpdatePathInfo picks the node to trace, fetches its
 * ancestors from the server when they are not yet decoded, and publishes the filtered entries as
 * PathList. NavigationCommand updates local state first and then broadcasts the change with this
 * instance as sender, so HandleUIChangedMsg skips the echo.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Workstation.Model;
using Workstation.Model.Domain;
using Workstation.Model.DTO;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Model.Services;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Messages;
using Workstation.ViewModel.Extensions;

namespace Workstation.ViewModel.Widgets
{
	public class PathCtrlViewModel : WorkstationViewModelBase, IPathCtrlViewModel, IDisposable
	{
		#region Members
		private IAPIDataServiceActions _apiDataServiceActions;
		private CancellationTokenHelper _cancellationTokenHelper;

		private string _statusBarDescription = string.Empty;
		private List<WidgetCollectionDataItem<IWorkstationObject>> _pathList;
		private SmartFolder _smartFolder;
		private IWorkstationContainer _parentBrowsingNode;
		private IWorkstationObject _selectedObject;
		private RelayCommand<object> _navigationCommand;
		#endregion

		#region Constructor / Initialize
		public PathCtrlViewModel(IAPIDataServiceActions apiDataServiceActions, IMessenger messenger)
		{
			_apiDataServiceActions = apiDataServiceActions;

			MessengerInstance = messenger;
			_cancellationTokenHelper = new CancellationTokenHelper();
		}

		public void Initialize(MainViewModelStatus initialStatus, FileDialogType fileDialogType = FileDialogType.Default)
		{
			FileDialogType = fileDialogType;

			// These assignments go through the setters, so each one that changes a value starts a
			// path update.
			SmartFolder = initialStatus.BrowseObjectKey;
			ParentBrowsingNode = initialStatus.ParentBrowsingNode;

			MessengerInstance.Unregister<MainViewModelStatusChangedMsg>(this);
			MessengerInstance.Register<MainViewModelStatusChangedMsg>(this, WindowId, msg => HandleUIChangedMsg(msg));

			MessengerInstance.Register<BrowsingSelectionChangedMsg>(this, WindowId, (msg) =>
			{
				SelectedObject = msg.SelectedObject;
			});
		}
		#endregion

		private void HandleUIChangedMsg(MainViewModelStatusChangedMsg msg)
		{
			if (msg == null || msg.Sender == this) return;

			switch (msg.ChangedUIElement)
			{
				case ChangedStatusElement.SmartFolder:
					SmartFolder = (SmartFolder)msg.NewValue;
					break;
				case ChangedStatusElement.ParentBrowsingNode:
					ParentBrowsingNode = msg.NewValue as IWorkstationContainer;
					break;
				case ChangedStatusElement.StatusInfo:
					StatusBarDescription = msg.NewValue as string;
					break;
				case ChangedStatusElement.MultipleUI:
					var newStatus = msg.NewValue as MainViewModelStatus;
					if (newStatus != null)
					{
						// The backing fields are written directly so both values change before a
						// single update runs, instead of one update per setter.
						_parentBrowsingNode = newStatus.ParentBrowsingNode;
						_smartFolder = newStatus.BrowseObjectKey;

						UpdatePathInfo(_cancellationTokenHelper.MutexCancellationToken).RunAsyncNoAwait();
					}
					break;
			}
		}

		private async Task UpdatePathInfo(CancellationToken cancellationToken)
		{
			// A selected object takes priority. Without one, the browsed container is traced only
			// in the Applications and Folder smart folders; otherwise the path is cleared.
			IWorkstationObject nodeToExtractPaths = SelectedObject;
			
			if (nodeToExtractPaths == null)
			{
				if (ParentBrowsingNode != null &&
				   ((SmartFolder == SmartFolder.Applications) || ((SmartFolder == SmartFolder.Folder))))
				{
					nodeToExtractPaths = ParentBrowsingNode;
				}
				else
				{
					PathList = null;
					return;
				}
			}

			IEnumerable<IWorkstationObject> pathNodes = null;
			if (nodeToExtractPaths is RestObject)
			{
				var restObject = nodeToExtractPaths as RestObject;
				FullObjectInfo<EVRELORObjectDTO> fullObjectInfoDTO = null;
				RestProject project = restObject.Project;

				// Ancestors are fetched only when they have not been decoded yet and the project
				// is not a configuration project. In other cases GetPaths receives null ancestors.
				if ((restObject.DecodedAncestors == null) && (project.WorkstationObjectType != ClientObjectType.ConfigurationProject))
				{
					try
					{
						fullObjectInfoDTO = await _apiDataServiceActions.GetExtraInformation(project.EnvironmentDTO, project.ProjectDTO, restObject.EVRELORObjectDTO, cancellationToken);
					}
					catch (System.Exception)
					{
						// After cancellation the path is left as it is; any other failure clears
						// it.
						if(!cancellationToken.IsCancellationRequested)
						{ 
							PathList = null;
						}

						return;
					}
				}

				pathNodes = restObject.GetPaths(fullObjectInfoDTO?.Ancestors);
			}
			else if (nodeToExtractPaths is RestProject)
			{
				pathNodes = (nodeToExtractPaths as RestProject).Paths;
			}

			// Objects that are neither RestObject nor RestProject leave pathNodes null, so
			// PathList becomes null.
			PathList = pathNodes?.Where(p => CanDisplayNode(p, nodeToExtractPaths))
								.Select(p =>
								{
									// An environment entry is replaced by the environment that the
									// traced node returns from GetEnvironment.
									if (p.WorkstationObjectType == ClientObjectType.RestEnvironment)
										return new WidgetCollectionDataItem<IWorkstationObject>(nodeToExtractPaths.GetEnvironment());

									return new WidgetCollectionDataItem<IWorkstationObject>(p);
								}).ToList();
		}

		private bool CanDisplayNode(IWorkstationObject obj, IWorkstationObject selectedObject)
		{
			// In Applications and Folder, the traced node itself is dropped from the path unless
			// it is also the browsed container. For example, browsing folder F with nothing
			// selected traces F and keeps F. Selecting object R inside F drops R, so the path ends
			// at F. Other smart folders show every entry.
			if (SmartFolder == SmartFolder.Applications || SmartFolder == SmartFolder.Folder)
			{
				if (ParentBrowsingNode?.Id == selectedObject.Id && selectedObject.Id == obj.Id)
				{
					return true;
				}

				if (selectedObject.Id == obj.Id)
				{
					return false;
				}
			}

			return true;
		}

		#region Properties
		public FileDialogType FileDialogType { get; private set; }

		public string StatusBarDescription
		{
			get { return _statusBarDescription; }
			set
			{
				// Equal text is ignored, so no change notification is raised.
				if (_statusBarDescription == value)
					return;
				_statusBarDescription = value;
				RaisePropertyChanged(nameof(StatusBarDescription));
			}
		}

		public List<WidgetCollectionDataItem<IWorkstationObject>> PathList
		{
			get { return _pathList; }
			set
			{
				_pathList = value;
				RaisePropertyChanged(nameof(PathList));
			}
		}

		public SmartFolder SmartFolder
		{
			get { return _smartFolder; }
			private set
			{
				if (_smartFolder == value)
					return;
				_smartFolder = value;
				UpdatePathInfo(_cancellationTokenHelper.MutexCancellationToken).RunAsyncNoAwait();
			}
		}

		public IWorkstationContainer ParentBrowsingNode
		{
			get { return _parentBrowsingNode; }
			private set
			{
				// The comparison is on an interface type and so is by reference; a different
				// instance with the same Id still triggers an update.
				if (_parentBrowsingNode == value)
					return;
				_parentBrowsingNode = value;
				UpdatePathInfo(_cancellationTokenHelper.MutexCancellationToken).RunAsyncNoAwait();
			}
		}

		public IWorkstationObject SelectedObject
		{
			get { return _selectedObject; }
			private set
			{
				// There is no equality check, so setting the same object again still recomputes
				// the path.
				_selectedObject = value;
				UpdatePathInfo(_cancellationTokenHelper.MutexCancellationToken).RunAsyncNoAwait();
			}
		}

		public RelayCommand<object> NavigationCommand => _navigationCommand ??
			(_navigationCommand = new RelayCommand<object>(dataObject =>
			{
				if (dataObject is IWorkstationContainer)
				{
					if ((PathList?.Last().DataItem.Id == (dataObject as IWorkstationContainer).Id))
					{
						// the position is already there. Don't do anything
						return;
					}

					// The status before navigation is captured for the MultipleUI message sent
					// below.
					var oldStatus = new MainViewModelStatus()
					{
						BrowseObjectKey = SmartFolder,
						ParentBrowsingNode = ParentBrowsingNode
					};

					var newIWObject = dataObject as IWorkstationContainer;

					// Each setter call below starts a path update. Types not listed leave the
					// browsing node unchanged.
					switch (newIWObject.WorkstationObjectType)
					{
						case ClientObjectType.RestProject:
							ParentBrowsingNode = newIWObject.Project;
							break;
						case ClientObjectType.Folder:
							// Folders get a new RestFolder built only from the name and id, under
							// the entry's project.
							ParentBrowsingNode = new RestFolder(newIWObject.Project as RestProject, new FolderDTO(ObjectSubtype.Folder) { Name = newIWObject.Name, Id = newIWObject.Id });
							break;
						case ClientObjectType.RestEnvironment:
							ParentBrowsingNode = newIWObject;
							break;
						default:
							break;
					}

					if (SmartFolder != SmartFolder.Folder && SmartFolder != SmartFolder.Applications)
					{
						SmartFolder = SmartFolder.Applications;  // navigate only within applications folder
															     // in order to avoid loading the objects in the selected root folder (environment, project)

						var newStatus = new MainViewModelStatus()
						{
							BrowseObjectKey = SmartFolder,
							ParentBrowsingNode = ParentBrowsingNode
						};

						// Switching both the smart folder and the node is reported together as
						// MultipleUI with the old and new status. Inside Applications or Folder,
						// only the node change is sent.
						MessengerInstance.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.MultipleUI, oldStatus, newStatus)
						{ Sender = this }, WindowId);
					}
					else
					{
						MessengerInstance.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.ParentBrowsingNode, null, ParentBrowsingNode)
						{ Sender = this }, WindowId);
					}
				}
			}));
		#endregion

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// The cancellation helper is released only on managed disposal.
			if (disposing)
			{
				_cancellationTokenHelper.Dispose();
			}
		}
	}
}
