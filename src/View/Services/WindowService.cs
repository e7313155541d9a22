/*
 * Turns window-request messages published on the MVVM Light default messenger into WPF windows and
 * dialogs. The constructor subscribes one handler per message type, and each handler routes to a
 * CreateWindow overload, some of them through WorkstationDispatcher. Most overloads follow the
 * same pattern: build the window, fetch a view model from the service locator keyed by the message
 * Id or an id derived from it, copy that id into WindowId, attach a Closed handler that
 * unregisters the view model, then show the window and hand results back through message.Execute
 * or a cancel callback. GetWindow maps a WindowId back to an open window, and is what resolves
 * owners and parents for modal dialogs.
 */
using CefSharp;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using OneTierClientApp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Cloud;
using Workstation.Model.Domain.Local;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Consul;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Model.Services;
using Workstation.Model.Services.Consul;
using Workstation.Model.Services.Local;
using Workstation.Model.Services.Rest;
using Workstation.Model.Services.Rest.Authentication;
using Workstation.Utils;
using Workstation.View.DatasetWindows;
using Workstation.View.Dialogs;
using Workstation.View.Extensions;
using Workstation.View.Interfaces;
using Workstation.View.PropertiesWindows;
using Workstation.View.Services.BrowsingDialogMessages;
using Workstation.View.Widgets;
using Workstation.ViewModel;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Dialogs;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.MainMenu;
using Workstation.ViewModel.PropertiesViewModels;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Utils;
using Workstation.ViewModel.WebBrowserBridges;
using Workstation.ViewModel.Widgets;
using Workstation_Integration;

namespace Workstation.View.Services
{
    public class WindowService : IWindowService
	{
		/// <summary>
		/// Static, so every instance shares it. It is assigned at the end of the constructor, and
		/// each new WindowService replaces it with a logger named after its own runtime type.
		/// </summary>
		private static Common.Logging.ILog _logger;
		/// <summary>
		/// Used only by the message box handler, to decide whether a message category is answered
		/// automatically instead of being shown.
		/// </summary>
		private IMessageManagementService _messageManagementService;
		/// <summary>
		/// Creates views by interface for the main, about, environment, project and object
		/// properties windows; the other windows are constructed directly with new.
		/// </summary>
		private IViewFactory _viewFactory;
        private ILocalizedConstantsService _localizedConstantsService;
        /// <summary>
        /// Resolves view models and services. View models are requested with a key, usually the
        /// message Id or a derived window id, and CreateDatasetRelatedWindow relies on the same key
        /// returning the same instance.
        /// </summary>
        private Workstation.Model.Services.IWorkstationServiceLocator _workstationServiceLocator;

        public WindowService(IMessageManagementService msgManagementService,
            IViewFactory viewFactory,
            ILocalizedConstantsService localizedConstantsService,
            Workstation.Model.Services.IWorkstationServiceLocator workstationServiceLocator)
        {
            _messageManagementService = msgManagementService;
            _viewFactory = viewFactory;
            _localizedConstantsService = localizedConstantsService;
            _workstationServiceLocator = workstationServiceLocator;

            // Async lambdas given to Register become async void delegates, so Messenger.Send
            // returns at the first await inside CreateWindow and the sender cannot rely on the
            // window being shown when Send returns.
            Messenger.Default.Register<CreateMainWindowMessage>(this, async msg =>
            {
                await CreateWindow(msg);
            });

            // Handlers without Invoke run on whatever thread called Send, because the messenger
            // calls recipients synchronously, so the sender must already be on the UI thread for
            // the window to be created there.
            Messenger.Default.Register<CreateConnectionWindowMessage>(this, msg =>
            {
                CreateWindow(msg);
            });

            Messenger.Default.Register<CreatePAConnectionWindowMessage>(this, msg =>
            {
                CreateWindow(msg);
            });

            Messenger.Default.Register<CreateAboutWindowMessage>(this, msg =>
            {
                CreateWindow(msg);
            });
            
            // The async lambda passed to Invoke is an async void Action, so Invoke can finish
            // while environment, user or object initialization is still awaiting.
            Messenger.Default.Register<CreatePropertiesWindowMessage>(this, msg =>
            {
                Invoke(async () =>
                {
                    await CreateWindow(msg);
                });
            });

            Messenger.Default.Register<CreateAdvancedACLWindowMessage>(this, msg =>
            {
                CreateWindow(msg);
            });

            Messenger.Default.Register<CreateCoverPageWindowMessage>(this, msg =>
            {
                CreateWindow(msg);
            });

            // Message boxes go through Invoke and are then queued again with BeginInvoke inside
            // CreateWindow, so unless the category is escaped the handler returns before the box
            // appears.
            Messenger.Default.Register<CreateMessageBoxMessage>(this, msg =>
            {
                Invoke(() =>
                {
                    CreateWindow(msg);
                });
            });

            Messenger.Default.Register<CreateActionSheetMessage>(this, msg =>
            {
                CreateWindow(msg);
            });

            Messenger.Default.Register<CreateDataObjectEditorWindowMessage>(this, msg =>
            {
                Invoke(async () =>
                {
                    await CreateWindow(msg);
                });
            });

            Messenger.Default.Register<CreateDatasetRefreshWindowMessage>(this, async (msg) =>
            {
                await CreateWindow(msg);
            });

            Messenger.Default.Register<CreateDatasetScheduleWindowMessage>(this, async msg =>
            {
                await CreateWindow(msg);
            });

            Messenger.Default.Register<CreateDatasetEditorWindowMessage>(this, async msg =>
            {
                await CreateWindow(msg);
            });

            Messenger.Default.Register<CreateRowLevelFilterEditorMessage>(this, msg =>
            {
                CreateWindow(msg);
            });

            // The save, insert and dossier dialog overloads are async void, so Invoke returns as
            // soon as their first await yields, not when the dialog closes.
            Messenger.Default.Register<CreateSaveFileDialogMessage>(this, msg =>
            {
                Invoke(() =>
                {
                    CreateWindow(msg);
                });
            });

            Messenger.Default.Register<CreateInsertObjectDialogMessage>(this, msg =>
            {
                Invoke(() =>
                {
                    CreateWindow(msg);
                });
            });

            Messenger.Default.Register<CreateSaveDatasetDialogMessage>(this, msg =>
            {
                Invoke(() =>
                {
                    CreateWindow(msg);
                });
            });

            Messenger.Default.Register<CreateSaveDossierDialogMessage>(this, msg =>
            {
                Invoke(() =>
                {
                    CreateWindow(msg);
                });
            });

            Messenger.Default.Register<CreateGenericSaveDialogMessage>(this, msg =>
            {
                Invoke(() =>
                {
                    CreateWindow(msg);
                });
            });

            Messenger.Default.Register<CreateGetShareLinkDialogMessage>(this, msg =>
            {
                CreateWindow(msg);
            });

            // Registered under the empty-string token, so it only receives window actions sent
            // with that token; BroadcastWindowActions then sends the same message again under each
            // window's own id token.
            Messenger.Default.Register<GenericMessage<WindowActions>>(this, string.Empty, msg =>
            {
                BroadcastWindowActions(msg);
            });

            Messenger.Default.Register<CreateSignInCloudDialogMessage>(this, msg =>
            {
                CreateWindow(msg);
            });

            Messenger.Default.Register<CreateForgotPasswordDialogMessage>(this, msg =>
            {
                CreateWindow(msg);
            });

            Messenger.Default.Register<CreatePasswordChangeDialogMessage>(this, msg =>
            {
                CreateWindow(msg);
            });

            Messenger.Default.Register<CreateSystemOpenFileDialogMessage>(this, msg =>
            {
                CreateWindow(msg);
            });

            Messenger.Default.Register<CreateSystemSaveFileDialogMessage>(this, msg =>
            {
                Invoke(() =>
                {
                    CreateWindow(msg);
                });
            });

            Messenger.Default.Register<CreateBrowserWindowMessage>(this, msg =>
            {
                CreateWindow(msg);
            });

            Messenger.Default.Register<CreatePluginBrowserWindowMessage>(this, msg =>
            {
                Invoke(() =>
                {
                    CreateWindow(msg);
                });
            });

            Messenger.Default.Register<CreateProjectSelectionWindowMessage>(this, msg =>
            {
                Invoke(() =>
                {
                    CreateWindow(msg);
                });
            });

            Messenger.Default.Register<CreateBrowserBasedAuthDialogMessage>(this, msg =>
            {
                Invoke(() =>
                {
                    CreateWindow(msg);
                });
            });

            Messenger.Default.Register<CreateSendToLibrariesDialogMessage>(this, msg =>
            {
                CreateWindow(msg);
            });

            Messenger.Default.Register<CreateLoginAuthenticationDialogMessage>(this, msg =>
            {
                CreateWindow(msg);
            });

            Messenger.Default.Register<CreateConsulLoginDialogMessage>(this, msg =>
            {
                CreateWindow(msg);
            });

            Messenger.Default.Register<CreateTopologySSHLoginDialogMessage>(this, msg =>
            {
                CreateWindow(msg);
            });

            Messenger.Default.Register<CreateAdministerUserDialogMessage>(this, msg =>
            {
                CreateWindow(msg);
            });

            Messenger.Default.Register<CreateAdministerUserGroupDialogMessage>(this, msg =>
            {
                CreateWindow(msg);
            });

            Messenger.Default.Register<CreateNewApplicationDialogMessage>(this, msg =>
            {
                CreateWindow(msg);
            });

            Messenger.Default.Register<CreateObjectSecurityAccessWindowMessage>(this, msg =>
            {
                CreateWindow(msg);
            });

            Messenger.Default.Register<CreateVizBuilderWindowMessage>(this, msg =>
            {
                CreateWindow(msg);
            });

            Messenger.Default.Register<CreatePreviewCertificateDialogMessage>(this, msg =>
            {
                CreateWindow(msg);
            });

            Messenger.Default.Register<CreateVLDBEditorWindowMessage>(this, msg =>
            {
                Invoke(() =>
                {
                    CreateWindow(msg);
                });
            });

            Messenger.Default.Register<CreateEnvApplicationSelectionMessage>(this, msg =>
            {
                CreateWindow(msg);
            });

            Messenger.Default.Register<CreateNewSecurityRoleWindowMessage>(this, msg =>
            {
                CreateWindow(msg);
            });

            _logger = Common.Logging.LogManager.GetLogger(GetType().FullName);
        }

        private void Invoke(Action action)
        {
            // WorkstationDispatcher decides on which thread and how the action runs; this wrapper
            // only forwards it.
            WorkstationDispatcher.Invoke(action);
        }

        // Ideally, we should have shared message delivery. But what we can do is broadcasting
        // such message to all of the possible recipients.
        private void BroadcastWindowActions(GenericMessage<WindowActions> msg)
        {
            // Only windows listed by GetWindowIdAndTitleList receive the action, so main, dossier
            // editor or plug-in browser windows whose Title is still empty, and every save file
            // dialog, are left out.
            foreach (string windowId in GetWindowIdAndTitleList().Select(p => p.Key))
            {
                // Send with a token reaches only recipients registered with that same token, so
                // each window gets the action once, addressed by its WindowId.
                Messenger.Default.Send(msg, windowId);
            }
        }

        /// <summary>
        /// Collects id-to-title pairs from every created MainViewModel, DossierEditorViewModel and
        /// PluginBrowserViewModel, in that order, skipping any whose Title is null or empty.
        /// </summary>
        public List<KeyValuePair<string, string>> GetWindowIdAndTitleList()
        {
            List<KeyValuePair<string, string>> idList = new List<KeyValuePair<string, string>>();

            foreach(MainViewModel vm in ViewModelLocator.GetAllCreatedInstances<MainViewModel>())
            {
                if(!string.IsNullOrEmpty(vm.Title))
                {
                    idList.Add(new KeyValuePair<string, string>(vm.WindowId, vm.Title));
                }
            }

            foreach (DossierEditorViewModel vm in ViewModelLocator.GetAllCreatedInstances<DossierEditorViewModel>())
            {
                if (!string.IsNullOrEmpty(vm.Title))
                {
                    // Dossier editor entries do not use the bare Title: it is inserted as {0} into
                    // the localized EDITOR_WINDOW_NAME format, while main and plug-in windows keep
                    // their Title as is.
                    idList.Add(new KeyValuePair<string, string>(vm.WindowId, string.Format(_localizedConstantsService.EDITOR_WINDOW_NAME, vm.Title)));
                }
            }

            foreach (PluginBrowserViewModel vm in ViewModelLocator.GetAllCreatedInstances<PluginBrowserViewModel>())
            {
                if (!string.IsNullOrEmpty(vm.Title))
                {
                    idList.Add(new KeyValuePair<string, string>(vm.WindowId, vm.Title));
                }
            }

            return idList;
        }

        /// <summary>
        /// Extends the titled window ids with the id of every created SaveFileDialogViewModel,
        /// titled or not; no duplicates are removed.
        /// </summary>
        public List<string> GetWindowIdList()
        {
            List<string> idList = new List<string>();
            
            // Get main window list
            idList.AddRange(GetWindowIdAndTitleList().Select(w => w.Key));

            // Get Save file dialog list
            var dialogVMInstances = ViewModelLocator.GetAllCreatedInstances<SaveFileDialogViewModel>();
            idList.AddRange(dialogVMInstances.Select(vm => vm.WindowId));

            return idList;
        }

        public bool IsWindowOpen<VmType>()
        {
            // Answers from the locator's record of created view models, not from the WPF window
            // list, so the result follows view model registration rather than whether a window is
            // visible.
            bool ret = ViewModelLocator.ContainsCreated<VmType>();
            return ret;
        }

        /// <summary>
        /// Main windows come from the view factory and get a view model keyed by message.Id, so
        /// each message id gets its own main window state.
        /// </summary>
        private async Task CreateWindow(CreateMainWindowMessage message)
        {
            Window newWindow = (Window)_viewFactory.CreateView<IMainWindow>();
            MainViewModel viewModel = _workstationServiceLocator.GetInstance<MainViewModel>(message.Id);
            viewModel.WindowId = message.Id;
            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<MainViewModel>();
            };

            IReadOnlyDictionary<string,IWorkstationEnvironment> availableEnvironments = null;
            IEnvironmentService envService = _workstationServiceLocator.GetInstance<IEnvironmentService>();
            // When the sender passes no environments the full set is loaded from the environment
            // service; a non-null dictionary, even an empty one, is used as given.
            if (message.AvailableEnvironments == null)
            {
                availableEnvironments = await envService.GetEnvironments();
            }
            else
            {
                availableEnvironments = message.AvailableEnvironments;
            }
            // A missing initial status is built from the default status data and written back onto
            // the message, so the caller can see the status that was used.
            if(message.InitialStatus == null)
            {
                IDefaultMainViewModelStatusData defaultInitialStatus = _workstationServiceLocator.GetInstance<IDefaultMainViewModelStatusData>();
                message.InitialStatus = new MainViewModelStatus(defaultInitialStatus);
            }
            // HasConnected always comes from the environment service, replacing whatever the
            // supplied status carried.
            message.InitialStatus.HasConnected = envService.HasConnected();
            // Initialize runs before Show, and DataContext is assigned only after Show, so the
            // window binds to a view model that is already initialized.
            viewModel.Initialize(availableEnvironments, message.InitialStatus);
            newWindow.Show();
            newWindow.DataContext = viewModel;
        }

        /// <summary>
        /// Chooses the connection source in a fixed order: a ready environment object wins over a
        /// file location, and with neither the view model's Environment is set to null.
        /// </summary>
        private void LoadEnvironment(ConnectionViewModel viewModel, CreateConnectionWindowMessage message)
        {
            if(message.EnvironmentToLoad != null)
            {
                viewModel.Environment = message.EnvironmentToLoad;
            }
            else if(message.EnvironmentToLoadFileLocation != null)
            {
                viewModel.LoadValuesFromFileLocation.Execute(message.EnvironmentToLoadFileLocation);
            }
            else
            {
                viewModel.Environment = null;
            }
        }

        private void CreateWindow(CreateConnectionWindowMessage message)
        {
            // Fetched without a key, so every connection request shares one ConnectionViewModel;
            // its WindowId shows whether that instance already owns an open window.
            ConnectionViewModel viewModel = _workstationServiceLocator.GetInstance<ConnectionViewModel>();

            // An empty or whitespace WindowId means no connection window is open, so a new modal
            // one is built; otherwise the open window is reused.
            if (string.IsNullOrWhiteSpace(viewModel.WindowId))
            {
                ConnectionWindow newWindow = new ConnectionWindow();

                viewModel.WindowId = message.Id;
                newWindow.DataContext = viewModel;
                LoadEnvironment(viewModel, message);

                newWindow.Closed += (sender, e) =>
                {
                    // Unregistering this exact instance on close is what lets a later request pass
                    // the WindowId check and open a new window.
                    ViewModelLocator.Unregister<ConnectionViewModel>(viewModel);
                };

                // The callback hands the edited Environment to the caller on a true result and
                // null on any other result.
                Action<bool> callback = dialogResult =>
                {
                    if (dialogResult)
                    {
                        message.Execute(viewModel.Environment);
                    }
                    else
                    {
                        message.Execute(null);
                    }
                };

                newWindow.ShowModal(null, callback);
            }
            else
            {
                // For an open window the new input is loaded into the shared view model and a
                // Focus action is sent to its WindowId; this message's Execute is never called,
                // because the open window's callback still holds the first message.
                LoadEnvironment(viewModel, message);

                var windowMessage = new GenericMessage<WindowActions>(WindowActions.Focus);
                Messenger.Default.Send(windowMessage, viewModel.WindowId);
            }
        }

        /// <summary>
        /// Unlike the standard connection window, this variant keys its view model by message.Id
        /// and always opens a new modal window, without checking for one already open.
        /// </summary>
        private void CreateWindow(CreatePAConnectionWindowMessage message)
        {
            PAConnectionWindow newWindow = new PAConnectionWindow();

            ConnectionViewModel viewModel = _workstationServiceLocator.GetInstance<ConnectionViewModel>(message.Id);
            // The title is the login authentication text for a diagnostics-sending connection and
            // the other-environment text otherwise.
            viewModel.GuiTitle = message.IsSendDiagnosticsConnection ? this._localizedConstantsService.LoginAuthenticationTitleText : this._localizedConstantsService.OtherEnvironment;
            viewModel.WindowId = message.Id;
            viewModel.IsSendDiagnosticsConnection = message.IsSendDiagnosticsConnection;
            newWindow.DataContext = viewModel;
            if(message.EnvironmentToLoad != null)
            {
                viewModel.EnvironmentDto = message.EnvironmentToLoad;
            }
            
            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<ConnectionViewModel>();
            };

            // On a true result the caller gets viewModel.Environment, not the EnvironmentDto
            // passed in; any other result gives null.
            Action<bool> callback = dialogResult =>
            {
                if (dialogResult)
                {
                    message.Execute(viewModel.Environment);
                }
                else
                {
                    message.Execute(null);
                }
            };

            newWindow.ShowModal(null,callback);
        }

        private void CreateWindow(CreateAboutWindowMessage message)
        {
            var newWindow = (WorkStationWindowBase)_viewFactory.CreateView<IAboutWindow>();
            AboutViewModel viewModel = _workstationServiceLocator.GetInstance<AboutViewModel>(message.Id);
            viewModel.WindowId = message.Id;
            newWindow.DataContext = viewModel;

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<AboutViewModel>();
            };

            // The About box is modal over the window whose id is ParentWindowId; GetWindow yields
            // null when that id is empty or matches no open window.
            newWindow.ShowModal(GetWindow(message.ParentWindowId));
        }

        /// <summary>
        /// Handles a multi-selection by opening one properties window per object, awaiting each in
        /// turn so the windows open in selection order.
        /// </summary>
        private async Task CreateWindow(CreatePropertiesWindowMessage message)
        {
            // An empty selection shows nothing and reports nothing back.
            if(message.SelectedObjects.IsEmpty())
            {
                return;
            }

            foreach (IWorkstationObject selectedObject in message.SelectedObjects)
            {
                // Branch order matters: an object implementing IWorkstationEnvironment is treated
                // as an environment even if it also matches a later check, and anything matching
                // none of them gets the generic object properties window.
                if (selectedObject is IWorkstationEnvironment)
                {
                    await CreateEnvironmentPropertiesWindow(message, selectedObject);
                }
                else if (selectedObject is IWorkstationProject)
                {
                    CreateProjectPropertiesWindow(message, selectedObject);
                } 
                else if(selectedObject is RestUser)
                {
                    await CreateUserPropertiesWindow(message, selectedObject);
                }
                else if (selectedObject is RestUserGroup)
                {
                    CreateUserGroupPropertiesWindow(message, selectedObject);
                }
                else if (selectedObject is RestSecurityRole)
                {
                    await CreateSecurityRolePropertiesWindow(message, selectedObject);
                }
                else
                {
                    await CreateObjectPropertiesWindow(message, selectedObject);
                }
            }
        }

        /// <summary>
        /// Each properties window below first looks for an open one on the same object and focuses
        /// it instead of opening a duplicate.
        /// </summary>
        private async Task CreateEnvironmentPropertiesWindow(CreatePropertiesWindowMessage message, IWorkstationObject selectedObject)
        {
            if (ShowExistingPropertiesWindow<EnvironmentPropertiesViewModel>(selectedObject))
            {
                return;
            }

            var newWindow = (WorkStationWindowBase)_viewFactory.CreateView<IEnvironmentPropertiesWindow>();
            // The window id joins the request id and the object's UniqueId, for example request
            // "p1" and object "42" give "p1/42", so several objects from one request get distinct
            // view models and windows.
            string windowId = $"{message.Id}/{selectedObject.UniqueId}";
            EnvironmentPropertiesViewModel viewModel = _workstationServiceLocator.GetInstance<EnvironmentPropertiesViewModel>(windowId);
            viewModel.WindowId = windowId;

            // RestEnvironment initialization is awaited while CloudEnvironment initialization is
            // synchronous; an environment of any other type reaches Show without Initialize being
            // called.
            if (selectedObject is RestEnvironment)
            {
                await viewModel.Initialize(message.ParentWindowId, selectedObject as RestEnvironment);
            }
            else if(selectedObject is CloudEnvironment)
            {
                viewModel.Initialize(message.ParentWindowId, selectedObject as CloudEnvironment);
            }

            viewModel.TabControlSelectedValue = message.TabControlSelectedValue;
            
            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<EnvironmentPropertiesViewModel>();
            };

            newWindow.DataContext = viewModel;
            newWindow.Show();
        }

        private void CreateProjectPropertiesWindow(CreatePropertiesWindowMessage message, IWorkstationObject selectedObject)
        {
            if (ShowExistingPropertiesWindow<ProjectPropertiesViewModel>(selectedObject))
            {
                return;
            }

            var newWindow = (WorkStationWindowBase)_viewFactory.CreateView<IProjectPropertiesWindow>();
            string windowId = $"{message.Id}/{selectedObject.UniqueId}";
            ProjectPropertiesViewModel viewModel = _workstationServiceLocator.GetInstance<ProjectPropertiesViewModel>(windowId);
            viewModel.WindowId = windowId;
            viewModel.ParentWindowId = message.ParentWindowId;
            // RestProject or LocalProject is set according to the runtime type before Initialize
            // runs; an object of neither type reaches Initialize with neither set.
            if (selectedObject is RestProject)
            {
                viewModel.RestProject = selectedObject as RestProject;
            }
            else if (selectedObject is LocalProject)
            {
                viewModel.LocalProject = selectedObject as LocalProject;
            }
            viewModel.Initialize();

            viewModel.TabControlSelectedValue = message.TabControlSelectedValue;

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<ProjectPropertiesViewModel>();
            };

            newWindow.DataContext = viewModel;
            newWindow.Show();
        }

        private async Task CreateUserPropertiesWindow(CreatePropertiesWindowMessage message, IWorkstationObject selectedObject)
        {
            if (ShowExistingPropertiesWindow<UserPropertiesViewModel>(selectedObject))
            {
                return;
            }
            // User and user group properties windows are constructed directly instead of through
            // the view factory.
            UserPropertiesWindow newWindow = new UserPropertiesWindow();
            string windowId = $"{message.Id}/{selectedObject.UniqueId}";
            UserPropertiesViewModel viewModel = _workstationServiceLocator.GetInstance<UserPropertiesViewModel>(windowId);
            viewModel.WindowId = windowId;
            viewModel.ParentWindowId = message.ParentWindowId;

            // The dispatch in CreateWindow only sends RestUser objects here, so the as cast hands
            // Initialize the user itself.
            await viewModel.Initialize(message.ParentWindowId, selectedObject as RestUser);
            viewModel.TabControlSelectedValue = message.TabControlSelectedValue;

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<UserPropertiesViewModel>();
            };

            newWindow.DataContext = viewModel;
            newWindow.Show();
        }

        private void CreateUserGroupPropertiesWindow(CreatePropertiesWindowMessage message, IWorkstationObject selectedObject)
        {
            if (ShowExistingPropertiesWindow<UserGroupPropertiesViewModel>(selectedObject))
            {
                return;
            }
            UserGroupPropertiesWindow newWindow = new UserGroupPropertiesWindow();
            string windowId = $"{message.Id}/{selectedObject.UniqueId}";
            UserGroupPropertiesViewModel viewModel = _workstationServiceLocator.GetInstance<UserGroupPropertiesViewModel>(windowId);
            viewModel.WindowId = windowId;
            viewModel.ParentWindowId = message.ParentWindowId;
            // Here the requested tab is set before Initialize, whereas the user, project and
            // object windows set it after.
            viewModel.TabControlSelectedValue = message.TabControlSelectedValue;

            viewModel.Initialize(message.ParentWindowId, selectedObject as RestUserGroup);
            
            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<UserGroupPropertiesViewModel>();
            };

            newWindow.DataContext = viewModel;
            newWindow.Show();
        }

        private async Task CreateSecurityRolePropertiesWindow(CreatePropertiesWindowMessage message, IWorkstationObject selectedObject)
        {
            if (ShowExistingPropertiesWindow<SecurityRoleEditorViewModel>(selectedObject))
            {
                return;
            }
            var newWindow = new SecurityRoleEditorWindow();
            string windowId = $"{message.Id}/{selectedObject.UniqueId}";
            SecurityRoleEditorViewModel viewModel = _workstationServiceLocator.GetInstance<SecurityRoleEditorViewModel>(windowId);
            viewModel.WindowId = windowId;
            viewModel.ParentWindowId = message.ParentWindowId;
            newWindow.DataContext = viewModel;

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<SecurityRoleEditorViewModel>();
            };

            // The environment comes from the object's own GetEnvironment, cast to RestEnvironment
            // with as, so any other environment type arrives as null.
            RestEnvironment env = selectedObject.GetEnvironment() as RestEnvironment;
            RestSecurityRole secRole = selectedObject as RestSecurityRole;
            // The window is only shown when initialization succeeds. On failure Initialize has already
            // sent Close to WindowId; closing the unshown window raises Closed, which unregisters the view model.
            bool success = await viewModel.Initialize(env, secRole);
            if (success)
            {
                newWindow.Show();
            }
        }

        private async Task CreateObjectPropertiesWindow(CreatePropertiesWindowMessage message, IWorkstationObject selectedObject)
        {
            if (ShowExistingPropertiesWindow<ObjectPropertiesViewModel>(selectedObject))
            {
                return;
            }

            var newWindow = (WorkStationWindowBase)_viewFactory.CreateView<IObjectPropertiesWindow>();
            string windowId = $"{message.Id}/{selectedObject.UniqueId}";
            ObjectPropertiesViewModel viewModel = _workstationServiceLocator.GetInstance<ObjectPropertiesViewModel>(windowId);
            // The ACL view model uses the same window id as key and gets the same WindowId, so
            // both parts of this window are addressed by one id.
            viewModel.ObjectACL = _workstationServiceLocator.GetInstance<ACLManagementViewModel>(windowId);
            viewModel.ObjectACL.WindowId = windowId;
            viewModel.WindowId = windowId;
            viewModel.ParentWindowId = message.ParentWindowId;
            if (selectedObject is RestObject)
            {
                RestObject restObject = selectedObject as RestObject;
                viewModel.RestObject = restObject;
                if (restObject.SupportsVLDBProperties())
                {
                    // The VLDB summary is keyed by windowId, so each object in one properties
                    // request gets its own summary instance.
                    VLDBSummaryViewModel summaryVLDB = _workstationServiceLocator.GetInstance<VLDBSummaryViewModel>(windowId);
                    // The summary is initiated before its bridge is attached, and the bridge gets
                    // message.Id, the request id, rather than the per-object window id.
                    await summaryVLDB.Initiate(restObject);
                    summaryVLDB.WebBrowserBridge = new VLDBSummaryBridge(summaryVLDB, message.Id, Messenger.Default);
                    viewModel.VLDBSummary = summaryVLDB;
                }
            }
            else if (selectedObject is ILocalFileInfo)
            {
                viewModel.LocalFileInfo = selectedObject as ILocalFileInfo;
            }
            else if(selectedObject is RestLibraryShortcut)
            {
                viewModel.RestLibraryShortcut = selectedObject as RestLibraryShortcut;
            }
            viewModel.Initialize();

            viewModel.TabControlSelectedValue = message.TabControlSelectedValue;

            // All three view model types are unregistered on close; the VLDBSummaryViewModel call
            // is made whether or not this object created a summary.
            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<ObjectPropertiesViewModel>();
                viewModel.Unregister<ACLManagementViewModel>();
                viewModel.Unregister<VLDBSummaryViewModel>();
            };

            newWindow.DataContext = viewModel;
            newWindow.Show();
        }

        /// <summary>
        /// Show existing properties window if there is already one for this object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="selectedObject"></param>
        /// <returns>True if existing properties window is shown</returns>
        private bool ShowExistingPropertiesWindow<T>(IWorkstationObject selectedObject)
            where T : PropertiesViewModelBase<T>
        {
            // Search existing window by ID
            IEnumerable<T> createdViewModels = ViewModelLocator.GetAllCreatedInstances<T>();
            // Matching compares the UniqueId of each view model's SourceObject; through ?. a view
            // model with no source and a null selectedObject both give null, and null equals null,
            // so that pair counts as a match.
            T vm = createdViewModels.FirstOrDefault(p => p.SourceObject?.UniqueId == selectedObject?.UniqueId);
            if (vm != null)
            {
                // The window is found by the view model's WindowId and focused; returning true
                // tells the caller to skip creating a new one.
                GetWindow(vm.WindowId).Focus();
                return true;
            }

            return false;
        }

        private void CreateWindow(CreateObjectSecurityAccessWindowMessage message)
        {
            ObjectSecurityAccessWindow newWindow = new ObjectSecurityAccessWindow();
            ObjectSecurityAccessViewModel viewModel = _workstationServiceLocator.GetInstance<ObjectSecurityAccessViewModel>(message.Id);
            viewModel.WindowId = message.Id;
            viewModel.ParentWindowId = message.ParentWindowId;
            // The dataset is handed to the view model before Initialize, and Initialize runs
            // before the window is bound or shown.
            viewModel.RestDataset = message.Dataset;
            viewModel.Initialize();

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<ObjectSecurityAccessViewModel>();
            };

            newWindow.DataContext = viewModel;
            // Shown modally over the parent window with no callback, so the sender gets no result
            // from this dialog.
            newWindow.ShowModal(GetWindow(message.ParentWindowId));
        }

        private void CreateWindow(CreateAdvancedACLWindowMessage message)
        {
            AdvancedACLWindow newWindow = new AdvancedACLWindow();
            AdvancedACLViewModel viewModel = _workstationServiceLocator.GetInstance<AdvancedACLViewModel>(message.Id);
            viewModel.WindowId = message.Id;
            viewModel.TrusteeList = message.TrusteeList;

            newWindow.DataContext = viewModel;

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<AdvancedACLViewModel>();
            };

            // The edited trustee list is sent back only on a true result; on any other result
            // Execute is not called.
            Action<bool> callback = result =>
            {
                if (result)
                {
                    message.Execute(viewModel.TrusteeList);
                }
            };

            newWindow.ShowModal(GetWindow(message.ParentWindowId), callback);
        }

        private void CreateWindow(CreateCoverPageWindowMessage message)
        {
            CoverPageWindow newWindow = new CoverPageWindow();
            CoverPageViewModel viewModel = _workstationServiceLocator.GetInstance<CoverPageViewModel>(message.Id);
            viewModel.WindowId = message.Id;
            viewModel.SourceObject = message.SelectedObject;
            viewModel.ParentWindowId = message.ParentWindowId;
            viewModel.Address = message.AddressToOpen;
            ILocalizedConstantsService localizeService = _workstationServiceLocator.GetInstance<ILocalizedConstantsService>();
            viewModel.WebBrowserBridge = new CoverPageWindowBridge(viewModel, Messenger.Default, localizeService);

            newWindow.DataContext = viewModel;

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<CoverPageViewModel>();
            };
            
            Action<bool> callback = result =>
            {
                if (result)
                {
                    // On a true result the caller receives the view model's SourceObject, which
                    // started as the selected object from the message; otherwise Execute is not
                    // called.
                    message.Execute(viewModel.SourceObject);
                }
            };

            newWindow.ShowModal(GetWindow(message.ParentWindowId), callback);
        }

        private void CreateWindow(CreateMessageBoxMessage message)
        {
            // Short-circuit for failed authentication
            if(this._messageManagementService.ShouldEscapeMessage(message.Category))
            {
                // AutoPickResult chooses a result from the button set and the caller gets it at
                // once, without a window or a view model being fetched.
                message.Execute(message.MessageboxButton.AutoPickResult());
                return;
            }

            // BeginInvoke queues DoCreateWindow on the application dispatcher at Normal priority
            // and returns immediately, so this method finishes before the box is built.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                DoCreateWindow(message);
            }));
        }

        private void DoCreateWindow(CreateMessageBoxMessage message)
        {
            MessageboxWindow newWindow = new MessageboxWindow();
            MessageBoxViewModel viewModel = _workstationServiceLocator.GetInstance<MessageBoxViewModel>(message.Id);
            viewModel.WindowId = message.Id;
            
            // OKCaptioned uses the Initiate overload that takes a custom ButtonCaption; every
            // other button choice passes the MessageboxButton value.
            if(message.MessageboxButton == WorkstationMessageBoxButton.OKCaptioned)
            {
                viewModel.Initiate(message.InteractiveMessage, message.Title, message.ButtonCaption, message.Image, message.Category, message.DefaultButton);
            }
            else
            {
                viewModel.Initiate(message.InteractiveMessage, message.Title, message.MessageboxButton, message.Image, message.Category, message.DefaultButton);
            }

            viewModel.AdditionalInformation = message.AdditionalInformation;
            viewModel.IsExpanded = message.IsAdditionInformationExpanded;

            newWindow.DataContext = viewModel;

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<MessageBoxViewModel>();
            };

            newWindow.Owner = GetWindow(message.ParentWindowId);
            // When no owner is found for ParentWindowId the box is centred on the screen instead
            // of over a parent window.
            if(newWindow.Owner == null)
            {
                newWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }            

            // A true result returns the view model's InteractiveResult; any other result returns
            // the message's DefaultResult.
            Action<bool> callback = dialogResult =>
            {
                if (dialogResult)
                {
                    message.Execute(viewModel.InteractiveResult);
                }
                else
                {
                    message.Execute(message.DefaultResult);
                }
            };

            newWindow.ShowModal(newWindow.Owner, callback);
            newWindow.Focus();
        }

        private void CreateWindow(CreateActionSheetMessage message)
        {
            WSActionSheetWindow newWindow = new WSActionSheetWindow();
            WSActionSheetViewModel viewModel = _workstationServiceLocator.GetInstance<WSActionSheetViewModel>(message.Id);
            viewModel.WindowId = message.Id;
            // Both plain and awaitable optional actions are handed to the action sheet; the window
            // is shown without a result callback, so any outcome must come from those actions.
            viewModel.InitiateActionSheet(message.InteractiveMessage, message.Title, message.OptionalActions,
                message.OptionalAwaitableActions);
            viewModel.AdditionalInformation = message.AdditionalInformation;

            newWindow.DataContext = viewModel;

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<WSActionSheetViewModel>();
            };

            newWindow.Owner = GetWindow(message.ParentWindowId);
            newWindow.ShowModal(newWindow.Owner);
        }

        /// <summary>
        /// Returns the first open WorkStationWindowBase whose WindowId equals windowId by ordinal,
        /// case-sensitive comparison; null for a null or empty id, when no Application exists, or
        /// when nothing matches.
        /// </summary>
        public Window GetWindow(string windowId)
        {
            if (!string.IsNullOrEmpty(windowId))
            {
                var windows = Application.Current?.Windows;

                if (windows != null)
                {
                    foreach (var window in windows)
                    {
                        // Windows not derived from WorkStationWindowBase have no WindowId and are
                        // skipped, so plain Window instances are never returned.
                        if (window is WorkStationWindowBase)
                        {
                            var workstationWindow = window as WorkStationWindowBase;
                            if (windowId.Equals(workstationWindow.WindowId))
                            {
                                return (Window)window;
                            }
                        }
                    }
                }
            }
            return null;
        }

        private async Task CreateWindow(CreateDataObjectEditorWindowMessage message)
        {
            // Only dossier and local file objects can be edited here; any other type is logged as
            // a warning and the caller gets Execute(null) with no window.
            if (message.ObjectType != ClientObjectType.Dossier && message.ObjectType != ClientObjectType.LocalFile)
            {
                string text = $"Unsupported to edit {message.ObjectType.ToString()}. Only support dossier editor at present!";
                _logger.Warn(text);
                message.Execute(null);
                return;
            }

            var selectedObject = message.OriginalObject;
            // The fallback name uses the localized new-dossier format with the number 1 and the
            // fallback id is a fresh GUID, so the error text has both values even for a new
            // object.
            string newObjDefaultName = string.Format(_localizedConstantsService.NEWDOSSIER_DEFAULT_NAME, 1);

            string errorText = string.Format(_localizedConstantsService.ERROR_OPENING_EDITOR_OBJECT, 
                selectedObject?.Name ?? newObjDefaultName,  
                selectedObject?.Id ?? Guid.NewGuid().ToString());

            try
            {
                DossierEditorViewModel viewModel = _workstationServiceLocator.GetInstance<DossierEditorViewModel>(message.Id);
                viewModel.WindowId = message.Id;

                // When the sender gives no environments, every known environment except local ones
                // is offered, and the filtered list is written back onto the message.
                if (message.AvailableEnvironments == null)
                {
                    var availableEnvironments = await _workstationServiceLocator.GetInstance<IEnvironmentService>().GetEnvironments();
                    message.AvailableEnvironments =
                        availableEnvironments.Values.Where(e => e.WorkstationObjectType != ClientObjectType.LocalEnvironment).ToList();
                }

                // A null return from Initialize means the editor could not be loaded; the error
                // shown then carries the desktop DLL load failure text as additional information.
                if(viewModel.Initialize(selectedObject, message.ParentWindowId, message.AvailableEnvironments, true, message.BasedOnObjects, 
                    message.EditorInitialStatus, message.RequestBody) != null)
                {
                    var newWindow = new DossierEditorWindow
                    {
                        DataContext = viewModel
                    };
                    // Closing is cancelled while unsaved changes exist and the save prompt is
                    // shown instead; the window closes only once AnyChangesNotSaved returns false.
                    newWindow.Closing += delegate (object s, System.ComponentModel.CancelEventArgs e)
                    {
                        if (viewModel.AnyChangesNotSaved())
                        {
                            e.Cancel = true;
                            viewModel.PromptUserToSaveBeforeClose();
                        }
                    };
                    newWindow.Closed += (s, e) =>
                    {
                        viewModel.Unregister<DossierEditorViewModel>();
                    };
                    newWindow.Show();
                }
                else
                {
                    // No window exists on this branch, so there is no Closed event and the view
                    // model is unregistered here before the error box.
                    viewModel.Unregister<DossierEditorViewModel>();
                    MessageBoxHelpers.PopupErrorMessage(errorText, message.ParentWindowId, additionalInformation: _localizedConstantsService.LOAD_DESKTOP_DLL_FAILED,
                        localizedConstantsService: _localizedConstantsService);
                }

                // Execute runs on both branches, with whatever EditingDataObject the view model
                // holds at this point.
                message.Execute(viewModel.EditingDataObject);
            }
            catch (Exception ex)
            {
                // Any exception, from environment loading, the view model fetch or initialization,
                // shows an error with the prepared text and reports null.
                MessageBoxHelpers.PopupErrorMessage(ex, errorText, message.ParentWindowId);
                message.Execute(null);
            }
        }

        /// <summary>
        /// Returns true only when the two types are equal; a mismatch is logged as a warning.
        /// </summary>
        private bool CheckObjectType(ClientObjectType sourceType, ClientObjectType targetType)
        {
            if(sourceType != targetType)
            {
                string text = $"Unsupported to edit {sourceType.ToString()}. Only support Dataset editor at present!";
                _logger.Warn(text);
                return false;
            }
            return true;
        }

        private async Task<IDatasetEditor> InitializeDatasetRelateWindow(CreateDatasetWindowMessageBase message, 
            DatasetWindowType type)
        {
            var selectedObject = message.OriginalObject;
            DatasetEditorViewModel datasetViewModel = _workstationServiceLocator.GetInstance<DatasetEditorViewModel>(message.Id);
            datasetViewModel.WindowId = message.Id;
            IDatasetEditor viewModelInitializeSuccessful = null;
            // An existing object is initialized asynchronously; without one a new dataset is set
            // up under ParentContainer with a name from the message, and that branch casts the
            // message to CreateDatasetEditorWindowMessage, so only that message type may arrive
            // without an OriginalObject.
            if (selectedObject != null)
            {
                viewModelInitializeSuccessful = await datasetViewModel.Initialize(message.ParentWindowId, selectedObject, type);
            }
            else
            {
                viewModelInitializeSuccessful = datasetViewModel.Initialize(message.ParentWindowId, message.ParentContainer, ((CreateDatasetEditorWindowMessage)message).NewInstanceName, type);
            }

            return viewModelInitializeSuccessful;
        }

        private void ConfigDatasetWindow(DatasetEditorViewModel datasetViewModel, DatasetWindowType type)
        {
            Window newWindow = null;
            
            // Edit and import share the editor window; refresh and schedule each get their own
            // window and set the embedded DashboardWindow's minimum size to 16 by 16.
            if(type == DatasetWindowType.EditDatasetWindow || type == DatasetWindowType.ImportDatasetWindow)
            {
                newWindow = new DatasetEditorWindow();
            }
            else if (type == DatasetWindowType.RefreshDatasetWindow)
            {
                newWindow = new DatasetRefreshWindow();

                ((DashboardWindow)datasetViewModel.EditorAPI).MinimumSize = new System.Drawing.Size(16, 16);
            }
            else if (type == DatasetWindowType.ScheduleDatasetWindow)
            {
                newWindow = new DatasetScheduleWindow();

                ((DashboardWindow)datasetViewModel.EditorAPI).MinimumSize = new System.Drawing.Size(16, 16);
            }
            else
            {
                // An unexpected type logs a fatal entry and unregisters the view model instead of
                // showing anything.
                _logger.Fatal($"Unexpected dataset window type {type}! Should never been here");
                datasetViewModel.Unregister<DatasetEditorViewModel>();
                return;
            }

            newWindow.DataContext = datasetViewModel;

            newWindow.Closed += (s, e) =>
            {
                datasetViewModel.Unregister<DatasetEditorViewModel>();
            };

            newWindow.Show();
        }

        private async Task CreateDatasetRelatedWindow(CreateDatasetWindowMessageBase message, DatasetWindowType type)
        {
            // Every dataset window needs a Dataset object; any other type ends with Execute(null)
            // and no window.
            if(!CheckObjectType(message.ObjectType, ClientObjectType.Dataset))
            {
                message.Execute(null);
                return;
            }

            try
            {
                var viewModelInitializeSuccessful =  await InitializeDatasetRelateWindow(message, type);
                // The view model is fetched again with the same key used during initialization,
                // which relies on the locator returning the instance InitializeDatasetRelateWindow
                // just set up.
                DatasetEditorViewModel datasetViewModel = _workstationServiceLocator.GetInstance<DatasetEditorViewModel>(message.Id);

                if (viewModelInitializeSuccessful!=null)
                {
                    ConfigDatasetWindow(datasetViewModel, type);
                }
                else
                {
                    datasetViewModel.Unregister<DatasetEditorViewModel>();
                }

                // The caller receives EditingDataObject whether or not a window was opened.
                message.Execute(datasetViewModel.EditingDataObject);
            }
            catch (Exception ex)
            {
                // The error text uses the original object's name and id; for a new import both are
                // null and appear empty in the formatted text.
                string errorText = string.Format(_localizedConstantsService.ERROR_OPENING_EDITOR_OBJECT,
                    message.OriginalObject?.Name,
                    message.OriginalObject?.Id);
                MessageBoxHelpers.PopupErrorMessage(ex, errorText, message.ParentWindowId);
                message.Execute(null);
            }
        }

        private async Task CreateWindow(CreateDatasetScheduleWindowMessage message)
        {
            await CreateDatasetRelatedWindow(message, DatasetWindowType.ScheduleDatasetWindow);
        }

        private async Task CreateWindow(CreateDatasetRefreshWindowMessage message)
        {
            await CreateDatasetRelatedWindow(message, DatasetWindowType.RefreshDatasetWindow);

        }

        private async Task CreateWindow(CreateDatasetEditorWindowMessage message)
        {
            var originalObj = message.OriginalObject;
            // No original object means import and an existing object means edit; both open the
            // same DatasetEditorWindow.
            DatasetWindowType type = originalObj == null ? DatasetWindowType.ImportDatasetWindow : DatasetWindowType.EditDatasetWindow;
            await CreateDatasetRelatedWindow(message, type);
        }

        /// <summary>
        /// The save file dialog window and view model serve here as a picker for objects to insert.
        /// </summary>
        private async void CreateWindow(CreateInsertObjectDialogMessage message)
        {
            SaveFileDialogWindow newWindow = new SaveFileDialogWindow(this._localizedConstantsService);
            SaveFileDialogViewModel viewModel = _workstationServiceLocator.GetInstance<SaveFileDialogViewModel>(message.Id);
            viewModel.WindowId = message.Id;
            message.InitializeViewModelProperties(viewModel);

            // The view model builds its result only when the closing window reports IsClosed; if
            // the sender is not a SaveFileDialogWindow, ?? false leaves the result untouched.
            newWindow.Closing += (sender, e) =>
            {
                if ((sender as SaveFileDialogWindow)?.IsClosed ?? false)
                {
                    viewModel.GenerateResultFromSubViewModel();
                }
            };

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<SaveFileDialogViewModel>();
            };

            newWindow.DataContext = viewModel;
            
            if (message.ShouldValidateEnvironments)
            {
                // With validation on, at least one connected environment is required; otherwise an
                // info box is shown, the view model is unregistered here because the window is
                // never shown, and the cancel callback runs.
                if (!message.AvailableEnvironments.Any(p => p.Status == ConnectionStatus.Connected))
                {
                    MessageBoxHelpers.PopupInfoMessage(_localizedConstantsService.NO_AVAILABLE_ENVIRONMENT, message.EditorWindowId);
                    viewModel.Unregister<SaveFileDialogViewModel>();
                    message.CancelCallback?.Invoke();
                    return;
                }
            }
            
            // Initialize uses the insert authorization, while the save dialogs below ask for the
            // save authorization.
            await viewModel.Initialize(message.AvailableEnvironments, message.OriginalObject, OperationAuthorization.InsertFileDialogAuthorization);

            Action<bool> callback = result =>
            {
                if (result)
                {
                    // ToList copies the selection when the callback runs, so later changes to the
                    // view model do not alter the list given to the caller.
                    message.Execute(viewModel.SelectedObjects.ToList());
                }
                else
                {
                    message.CancelCallback?.Invoke();
                }
            };
            // Modal inserts are owned by the editor window; non-modal ones open as a tool window
            // and report through the same callback.
            if (message.IsModal)
            {
                newWindow.Owner = GetWindow(message.EditorWindowId);
                newWindow.ShowModal(newWindow.Owner, callback);
            }
            else
            {
                newWindow.CustomizeWindowStyle = WindowStyle.ToolWindow;
                newWindow.ShowWindow(callback);
            }
        }

        /// <summary>
        /// Shared by the dataset, dossier and generic save handlers, which fetch the view model and
        /// build the callback; this method wires the window, initializes by message type and picks
        /// which dialog form to show.
        /// </summary>
        private async Task CreateSaveDialogMessageBaseWindow(SaveFileDialogViewModel viewModel,
            CreateSaveDialogMessageBase message, Action<bool> callback)
        {
            SaveFileDialogWindow newWindow = new SaveFileDialogWindow(this._localizedConstantsService);
            viewModel.WindowId = message.Id;
            message.InitializeViewModelProperties(viewModel);
            newWindow.Closing += (o, e) =>
            {
                if ((o as SaveFileDialogWindow).IsClosed)
                {
                    viewModel.GenerateResultFromSubViewModel();
                }
            };
            newWindow.OverwritePrompt = viewModel.OverwritePrompt;

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<SaveFileDialogViewModel>();
            };

            newWindow.Owner = GetWindow(message.EditorWindowId);

            newWindow.DataContext = viewModel;
            // The starting object depends on the message type: a dataset save starts from its
            // Project, dossier and generic saves from their OriginalObject, and any other save
            // message from null.
            if (message is CreateSaveDatasetDialogMessage)
            {
                RestProject project = ((CreateSaveDatasetDialogMessage)message).Project;
                await viewModel.Initialize(message.AvailableEnvironments, project, OperationAuthorization.SaveFileDialogAuthorization);
            }
            else if (message is CreateSaveDossierDialogMessage)
            {
                IWorkstationObject selectedObject = ((CreateSaveDossierDialogMessage)message).OriginalObject;
                await viewModel.Initialize(message.AvailableEnvironments, selectedObject, 
                    OperationAuthorization.SaveFileDialogAuthorization);
            }
            else if(message is CreateGenericSaveDialogMessage)
            {
                IWorkstationObject selectedObject = ((CreateGenericSaveDialogMessage)message).OriginalObject;
                await viewModel.Initialize(message.AvailableEnvironments, selectedObject,
                    OperationAuthorization.SaveFileDialogAuthorization);
            }
            else
            {
                await viewModel.Initialize(message.AvailableEnvironments, null, OperationAuthorization.SaveFileDialogAuthorization);
            }

            // When saving locally is possible and Environments is empty after Initialize, a
            // reduced save-to-local dialog is shown instead of the full modal dialog.
            bool canShowOnlySaveToLocalDialog = viewModel.SaveToLocalCommand.CanExecute(null) && viewModel.Environments.Count == 0;
            if (canShowOnlySaveToLocalDialog)
            {
                newWindow.ShowOnlySaveToLocalDialog(newWindow.Owner, viewModel, viewModel.FileName, callback);
            }
            else
            {
                newWindow.ShowModal(newWindow.Owner, callback);
            }
        }

        private async void CreateWindow(CreateSaveDatasetDialogMessage message)
        {
            SaveFileDialogViewModel viewModel = _workstationServiceLocator.GetInstance<SaveFileDialogViewModel>(message.Id);

            Action<bool> callback = result =>
            {
                if(result)
                {
                    // A dataset save returns the chosen container, taken from ParentBrowsingNode
                    // with an as cast, and the file name; the cast gives null if the node is not a
                    // container.
                    message.Execute(viewModel.ParentBrowsingNode as IWorkstationContainer, viewModel.FileName);
                }
                else
                {
                    message.CancelCallback?.Invoke();
                }
            };

            await CreateSaveDialogMessageBaseWindow(viewModel, message, callback);
        }

        private async void CreateWindow(CreateGenericSaveDialogMessage message)
        {
            SaveFileDialogViewModel viewModel = _workstationServiceLocator.GetInstance<SaveFileDialogViewModel>(message.Id);

            Action<bool> callback = result =>
            {
                if (result)
                {
                    // The generic save additionally returns certification, the prompt option and
                    // the overwrite flag.
                    message.Execute(viewModel.ParentBrowsingNode as IWorkstationContainer, viewModel.FileName, viewModel.WillBeCertified, viewModel.PromptOption, viewModel.CanOverwrite);
                }
                else
                {
                    message.CancelCallback?.Invoke();
                }
            };

            await CreateSaveDialogMessageBaseWindow(viewModel, message, callback);
        }

        private async void CreateWindow(CreateSaveDossierDialogMessage message)
        {
            SaveFileDialogViewModel viewModel = _workstationServiceLocator.GetInstance<SaveFileDialogViewModel>(message.Id);

            Action<bool> callback = result =>
            {
                if (result)
                {
                    // The dossier save returns the same values as the generic save except the
                    // overwrite flag.
                    message.Execute(viewModel.ParentBrowsingNode as IWorkstationContainer, viewModel.FileName,
                        viewModel.WillBeCertified, viewModel.PromptOption);
                }
                else
                {
                    message.CancelCallback?.Invoke();
                }
            };

            await CreateSaveDialogMessageBaseWindow(viewModel, message, callback);
        }

        private async void CreateWindow(CreateSaveFileDialogMessage message)
        {
            SaveFileDialogWindow newWindow = new SaveFileDialogWindow(this._localizedConstantsService);
            // SaveFileDialogType is a flags value: without Borderless the window gets the tool
            // window style, and the flags below each switch one part of the dialog on.
            if(!message.SaveFileDialogType.HasFlag( SaveFileDialogOptions.Borderless))
            {
                newWindow.CustomizeWindowStyle = WindowStyle.ToolWindow;
            }

            SaveFileDialogViewModel viewModel = _workstationServiceLocator.GetInstance<SaveFileDialogViewModel>(message.Id);
            viewModel.WindowId = message.Id;

            newWindow.Closing += (o, e) =>
            {
                if ((o as SaveFileDialogWindow).IsClosed)
                {
                    viewModel.GenerateResultFromSubViewModel();
                }
            };
            newWindow.Owner = GetWindow(message.EditorWindowId);

            viewModel.DialogWindowStatus = message.SourceWindowStatus;
            viewModel.FileName = message.FileName;
            newWindow.DataContext = viewModel;

            viewModel.CustomizeButtonCaption = message.CustomizeButtonCaption;
            // For SaveToLocalVisible combined with FileNameVisible, only CanSaveToLocal and
            // IsShowFileName become true; smart mode and certify stay hidden.
            viewModel.CanSaveToLocal = message.SaveFileDialogType.HasFlag(SaveFileDialogOptions.SaveToLocalVisible);
            viewModel.IsSmartModeVisible = message.SaveFileDialogType.HasFlag(SaveFileDialogOptions.SmartModeVisible);
            viewModel.IsShowFileName = message.SaveFileDialogType.HasFlag(SaveFileDialogOptions.FileNameVisible);
            viewModel.IsCertifyVisible = message.SaveFileDialogType.HasFlag(SaveFileDialogOptions.CertifyVisible);

            if (!string.IsNullOrEmpty(message.Title))
            {
                viewModel.Title = message.Title;
            }

            // Missing environments are loaded with local ones filtered out, as for the dossier
            // editor, and written back onto the message.
            if (message.AvailableEnvironments == null)
            {
                var availableEnvironments = await _workstationServiceLocator.GetInstance<IEnvironmentService>().GetEnvironments();
                message.AvailableEnvironments =
                    availableEnvironments.Values.Where(e => e.WorkstationObjectType != ClientObjectType.LocalEnvironment).ToList();
            }

            // The dialog is abandoned only when no environment is connected and local saving is
            // not allowed; Closed is not attached yet and the window is never shown, so the view
            // model is unregistered here, and CancelCallback is not called on this path.
            if (message.AvailableEnvironments.Where(p => p.Status == ConnectionStatus.Connected).IsEmpty() 
                && !viewModel.CanSaveToLocal)
            {
                MessageBoxHelpers.PopupInfoMessage(_localizedConstantsService.NO_AVAILABLE_ENVIRONMENT, message.EditorWindowId);
                viewModel.Unregister<SaveFileDialogViewModel>();
                return;
            }

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<SaveFileDialogViewModel>();
            };

            OperationAuthorization requiredAuthorization = OperationAuthorization.SaveFileDialogAuthorization;

            await viewModel.Initialize(message.AvailableEnvironments, message.OriginalObject, requiredAuthorization);

            Action<bool> callback = result =>
            {
                // SaveToLocalResult is checked before the dialog result, so a local save takes
                // priority and returns the local project, the file name, false for certification
                // and the selected objects.
                if (newWindow.SaveToLocalResult)
                {
                    LocalProject saveToLocalResult = LocalDataObjectHelper.GetLocalProject();
                    message.Execute(saveToLocalResult, viewModel.FileName, false, viewModel.SelectedObjects.ToList());
                }
                else if (result)
                {
                    message.Execute(viewModel.ParentBrowsingNode, viewModel.FileName, viewModel.WillBeCertified, viewModel.SelectedObjects.ToList());
                }
                else
                {
                    message.CancelCallback?.Invoke();
                }
            };

            // With local saving allowed and nothing connected, only the save-to-local form is
            // shown; otherwise the full modal dialog opens over the owner.
            if (viewModel.CanSaveToLocal && message.AvailableEnvironments.Count(p => p.Status == ConnectionStatus.Connected) == 0)
            {
                newWindow.ShowSaveToLocalDialog(newWindow.Owner, viewModel.FileName, callback);
            }
            else
            {
                newWindow.ShowModal(newWindow.Owner, callback);
            }
        }

        private void CreateWindow(CreateSignInCloudDialogMessage message)
        {
            CloudSignInDialogWindow newWindow = new CloudSignInDialogWindow();
            SecurityCloudSignInViewModel viewModel = _workstationServiceLocator.GetInstance<SecurityCloudSignInViewModel>(message.Id);
            viewModel.WindowId = message.Id;

            newWindow.DataContext = viewModel;

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<SecurityCloudSignInViewModel>();
            };

            newWindow.Owner = GetWindow(message.ParentWindowId);
            // message.Execute is passed straight to ShowModal as the callback.
            newWindow.ShowModal(message.Execute);
        }

        private void CreateWindow(CreateForgotPasswordDialogMessage message)
        {
            ForgotPasswordDialogWindow newWindow = new ForgotPasswordDialogWindow();
            ForgotPasswordDialogViewModel viewModel = _workstationServiceLocator.GetInstance<ForgotPasswordDialogViewModel>(message.Id);
            viewModel.WindowId = message.Id;

            // The email from the request is given to the view model before the window is bound.
            viewModel.Initialize(message.Email);
            newWindow.DataContext = viewModel;

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<ForgotPasswordDialogViewModel>();
            };

            newWindow.Owner = GetWindow(message.ParentWindowId);
            newWindow.ShowModal(newWindow.Owner);
        }

        private void CreateWindow(CreateGetShareLinkDialogMessage message)
        {
            GetShareLinkDialogWindow newWindow = new GetShareLinkDialogWindow();
            GetShareLinkDialogViewModel viewModel = _workstationServiceLocator.GetInstance<GetShareLinkDialogViewModel>(message.Id);
            viewModel.WindowId = message.Id;

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<GetShareLinkDialogViewModel>();
            };

            viewModel.RestObject = message.PublishObject;
            newWindow.DataContext = viewModel;

            // The share link is reported whatever the dialog result is.
            Action<bool> callback = p =>
            {
                message.Execute(viewModel.ShareLink);
            };

            newWindow.ShowModal(GetWindow(message.EditorWindowId), callback);
        }

        private void CreateWindow(CreateSystemOpenFileDialogMessage msg)
        {
            // The standard Win32 open file dialog, with every option copied from the message.
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog
            {
                DefaultExt = msg.DefaultExt,
                CheckPathExists = msg.CheckPathExists,
                CheckFileExists = msg.CheckFileExists,
                InitialDirectory = msg.InitialDirectory,
                FileName = msg.FileName,
                Filter = msg.Filter,
                Title = msg.Title,
            };
            bool? result;
            // With a ParentWindowId the dialog is shown with that window as owner; GetWindow can
            // return null when the id matches nothing, and that null is what gets passed.
            if (!string.IsNullOrEmpty(msg.ParentWindowId))
            {
                var parentWindow = GetWindow(msg.ParentWindowId);
                result = dlg.ShowDialog(parentWindow);
            }
            else
            {
                result = dlg.ShowDialog();
            }

            // ShowDialog returns bool?, so only an explicit true counts as confirmation and the
            // chosen path is sent on as a Uri; false or null runs OnCanceled if it is set.
            if (result == true)
            {
                // Open document 
                Uri logFileUri = new Uri(dlg.FileName);
                msg.Execute(logFileUri);
            }
            else
            {
                msg.OnCanceled?.Invoke();
            }
        }

        private void CreateWindow(CreateSystemSaveFileDialogMessage msg)
        {
            // Differs from the open dialog by OverwritePrompt and by not checking that the file
            // already exists; result handling is the same.
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog
            {
                DefaultExt = msg.DefaultExt,
                CheckPathExists = msg.CheckPathExists,
                FileName = msg.FileName,
                Filter = msg.Filter,
                Title = msg.Title,
                InitialDirectory = msg.InitialDirectory,
                OverwritePrompt = msg.OverwritePrompt
            };
            bool? result;
            if (!string.IsNullOrEmpty(msg.ParentWindowId))
            {
                var parentWindow = GetWindow(msg.ParentWindowId);
                result = dlg.ShowDialog(parentWindow);
            }
            else
            {
                result = dlg.ShowDialog();
            }

            if (result == true)
            {
                // Open document 
                Uri logFileUri = new Uri(dlg.FileName);
                msg.Execute(logFileUri);
            }
            else
            {
                msg.OnCanceled?.Invoke();
            }
        }

        /// <summary>
        /// A modeless browser window that takes address, environment, title and bridge straight
        /// from the message and reports nothing back.
        /// </summary>
        private void CreateWindow(CreateBrowserWindowMessage message)
        {
            BrowserWindow newWindow = new BrowserWindow();
            BrowserViewModel viewModel = _workstationServiceLocator.GetInstance<BrowserViewModel>(message.Id);
            viewModel.WindowId = message.Id;
            viewModel.Address = message.AddressToOpen;
            viewModel.EnvironmentDto = message.EnvironmentDto;
            viewModel.Title = message.BrowserTitle;
            viewModel.WebBrowserBridge = message.WebBrowserBridge;

            newWindow.DataContext = viewModel;

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<BrowserViewModel>();
            };


            newWindow.Show();
        }

        /// <summary>
        /// A positive value from the message overrides the window default, while zero or a negative
        /// value keeps it; for example 0 leaves the window's own Height and 600 sets it to 600.
        /// </summary>
        private double GetPropertyValue(double propertyValue, double defaultValue)
        {
            if (propertyValue > 0)
            {
                return propertyValue;
            }
            return defaultValue;
        }

        private void CreateWindow(CreatePluginBrowserWindowMessage message)
        {
            PluginBrowserWindow newWindow = new PluginBrowserWindow();
            newWindow.MinHeight = GetPropertyValue(message.WindowMinHeight, newWindow.MinHeight);
            newWindow.MinWidth = GetPropertyValue(message.WindowMinWidth, newWindow.MinWidth);
            newWindow.Height = GetPropertyValue(message.InitialHeight, newWindow.Height);
            newWindow.Width = GetPropertyValue(message.InitialWidth, newWindow.Width);
            // AllowResize maps to CanResize or NoResize on the window's customized resize mode.
            newWindow.CustomizeResizeMode = message.AllowResize ? ResizeMode.CanResize : ResizeMode.NoResize;

            PluginBrowserViewModel viewModel = _workstationServiceLocator.GetInstance<PluginBrowserViewModel>(message.Id);
            viewModel.PluginId = message.PluginId;
            viewModel.WindowInfoKey = message.WindowInfoKey;
            viewModel.ParentWindowId = message.ParentWindowId;
            viewModel.WindowId = message.Id;
            viewModel.Address = message.AddressToOpen;

            viewModel.IsMenuApplicable = !message.HideMenus;

            // A selected object in a RestProject supplies both project and environment DTOs;
            // otherwise only the environment DTO is taken, and only when the object's environment
            // is a RestEnvironment.
            if (message.SelectedObject != null)
            {
                RestProject project = message.SelectedObject.Project as RestProject;
                if (project != null)
                {
                    viewModel.ProjectDto = project.ProjectDTO;
                    viewModel.EnvironmentDto = project.EnvironmentDTO;
                }
                else
                {
                    RestEnvironment env = message.SelectedObject.GetEnvironment() as RestEnvironment;
                    if (env != null)
                    {
                        viewModel.EnvironmentDto = env.EnvironmentDTO;
                    }
                }
            }
            viewModel.SelectedObject = message.SelectedObject;
            // The bridge gets the view model, the service locator and the scripts to load into the
            // page.
            viewModel.WebBrowserBridge = new WebBrowserFactoryBridge(viewModel, this._workstationServiceLocator, message.ScriptsToLoad);

            if (!string.IsNullOrEmpty(message.BrowserTitle))
            {
                viewModel.Title = message.BrowserTitle;
            }

            // IsActive is set before Initialize, and Initialize runs before DataContext is bound.
            viewModel.IsActive = true;

            viewModel.Initialize();

            newWindow.DataContext = viewModel;

            newWindow.Closing += (s, e) =>
            {
                // The value returned by PromptUserToSaveBeforeClose directly decides whether
                // closing is cancelled.
                e.Cancel = viewModel.PromptUserToSaveBeforeClose();
            };

            // The caller is notified with the selected object before the window is shown, not when
            // it closes.
            message.Execute(viewModel.SelectedObject);

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<PluginBrowserViewModel>();
            };

            // Modal plug-in windows are owned by the parent window; otherwise the window opens
            // modeless.
            if (message.IsShowModal)
            {
                newWindow.ShowModal(GetWindow(message.ParentWindowId));
            }
            else
            {
                newWindow.Show();
            }
        }

        private void CreateWindow(CreateRowLevelFilterEditorMessage message)
        {
            RowLevelFilterEditorWindow newWindow = new RowLevelFilterEditorWindow();
            RowLevelFilterEditorViewModel viewModel = _workstationServiceLocator.GetInstance<RowLevelFilterEditorViewModel>(message.Id);
            viewModel.WindowId = message.Id;
            viewModel.Address = message.AddressToOpen;
            ILocalizedConstantsService localizeService = _workstationServiceLocator.GetInstance<ILocalizedConstantsService>();
            viewModel.WebBrowserBridge = new RowLevelFilterEditorBridge(viewModel, message.Id, Messenger.Default, localizeService);
            // Initiate receives the current filter expression, the report definition and the
            // target dataset after the bridge is attached.
            viewModel.Initiate(message.RowLevelFilterExpression, message.ReportDefinition, message.TargetDataset);
            
            newWindow.DataContext = viewModel;

            newWindow.Closed += (sender, e) =>
            {
                // The new expression is reported on close only if IsFilterChanged is true; closing
                // without a change sends nothing.
                if(viewModel.IsFilterChanged())
                {
                    message.Execute(viewModel.NewFilterExpression);
                }
                viewModel.Unregister<RowLevelFilterEditorViewModel>();
            };

            newWindow.Owner = GetWindow(message.ParentWindowId);
            // The owner is set on the window itself, and ShowModal is called with no arguments or
            // callback.
            newWindow.ShowModal();
        }

        private void CreateWindow(CreateProjectSelectionWindowMessage message)
        {
            ProjectSelectionWindow newWindow = new ProjectSelectionWindow();
            ProjectSelectionDialogViewModel viewModel = _workstationServiceLocator.GetInstance<ProjectSelectionDialogViewModel>(message.Id);

            viewModel.CurrentSelectedProjects = message.SelectedProjects;
            viewModel.AvailableProjects = message.AvailableProjects;
            viewModel.EnvironmentDto = message.EnvironmentDto;
            viewModel.IsEditingEnv = message.IsEditingEnv;
            viewModel.WindowId = message.Id;
            // EnvironmentDto must be non-null here, because its ShouldRememberProjects value is
            // read straight away.
            viewModel.OriginalRememberProjectsFlag = message.EnvironmentDto.ShouldRememberProjects;

            newWindow.DataContext = viewModel;

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<ProjectSelectionDialogViewModel>();
            };

            newWindow.Owner = GetWindow(message.ParentWindowId);

            Action<bool> callback = result =>
            {
                if (result)
                {
                    // A true result returns the selected projects; any other result returns null.
                    message.Execute(viewModel.SelectedProjects);
                }
                else
                {
                    message.Execute(null);
                }

            };

            newWindow.ShowModal(GetWindow(message.ParentWindowId), callback);
        }

        private void CreateWindow(CreateBrowserBasedAuthDialogMessage message)
        {
            BrowserWindow newWindow = new BrowserWindow();
            BrowserViewModel viewModel = _workstationServiceLocator.GetInstance<BrowserViewModel>(message.Id);

            Uri address;
            RestCredentialsRequestHandler handler;
            // Trusted mode uses the trusted handler and the server URL with an api path; SAML uses
            // the SAML handler and the server URL with an empty path; both add the query
            // parameters. Any other mode is logged, no window opens and Execute is not called.
            if (message.EnvironmentDto.AuthenticationMode == AuthenticationMode.Trusted)
            {
                handler = _workstationServiceLocator.GetInstance<TrustedCredentialsRequestHandler>(message.Id);
                address = message.EnvironmentDto.DossierServerURL.ToURI("api", message.QueryStringParameters);
            }
            else if (message.EnvironmentDto.AuthenticationMode == AuthenticationMode.SAML)
            {
                handler = _workstationServiceLocator.GetInstance<SamlCredentialsRequestHandler>(message.Id);
                address = message.EnvironmentDto.DossierServerURL.ToURI(string.Empty, message.QueryStringParameters);
            }
            else
            {
                _logger.Error($"Unexpected authentication mode {message.EnvironmentDto.AuthenticationMode} for browser based authentication");
                return;
            }
            viewModel.WindowId = message.Id;
            viewModel.Address = address;
            viewModel.EnvironmentDto = message.EnvironmentDto;
            // The handler receives the environment, start address and window id that the view
            // model holds.
            handler.EnvironmentDto = viewModel.EnvironmentDto;
            handler.RequestUri = address;
            handler.WindowId = viewModel.WindowId;

            // Attach custom handler to browser
            newWindow.Browser.BrowserInstance.RequestHandler = handler;

            // Get request context handle to check if the request context changed
            var requestContextHandler = newWindow.Browser.ContextHandler;

            newWindow.DataContext = viewModel;

            newWindow.Closed += async (sender, e) =>
            {
                viewModel.Unregister<BrowserViewModel>();

                // NOTE:
                // Apparently Chromium fires two consecutive WindowClosed events. It looks
                // security token we got in the first event is incomplete and can't make
                // authenticated call. And then returned to login screen.
                // Since second WindowClosed event always handles properly, we just
                // skip the incomplete one here. (Even skipping incomplete token doesn't
                // affect final result.)
                RestSecurityTokens tokens = null;
                if (newWindow.IsClosed)
                {
                    tokens = await RestCredentialsRequestHandler.GetTokens(requestContextHandler);
                }
                // Execute is called on every Closed raise; when IsClosed is false it receives null
                // tokens.
                message.Execute(tokens);
            };

            // The sign-in browser is modeless and is focused right after it is shown.
            newWindow.Show();
            newWindow.Focus();
        }

        private void CreateWindow(CreateSendToLibrariesDialogMessage msg)
        {
            SendToLibrariesDialogWindow newWindow = new SendToLibrariesDialogWindow();
            SendToLibrariesDialogViewModel viewModel = _workstationServiceLocator.GetInstance<SendToLibrariesDialogViewModel>(msg.Id);
            viewModel.WindowId = msg.Id;
            viewModel.SourceObjects = msg.SelectedObjects;
            viewModel.ParentWindowId = msg.ParentWindowId;
            newWindow.DataContext = viewModel;

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<SendToLibrariesDialogViewModel>();
            };

            // The result flag is ignored; whenever the callback runs, the caller gets
            // viewModel.SourceObject.
            Action<bool> callback = r =>
            {
                msg.Execute(viewModel.SourceObject);
            };

            newWindow.ShowModal(GetWindow(msg.ParentWindowId), callback);
        }

        private void CreateWindow(CreateLoginAuthenticationDialogMessage message)
        {
            LoginAuthenticationWindow newWindow = new LoginAuthenticationWindow();
            LoginAuthenticationDialogViewModel viewModel = _workstationServiceLocator.GetInstance<LoginAuthenticationDialogViewModel>(message.Id);
            viewModel.WindowId = message.Id;

            viewModel.EnvironmentDto = message.EnvironmentDto;
            viewModel.IsRememberMeAllowed = message.IsRememberMeAllowed;
            newWindow.DataContext = viewModel;

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<LoginAuthenticationDialogViewModel>();
            };

            newWindow.Owner = GetWindow(message.ParentWindowId);

            Action<bool> callback = result =>
            {
                if (result)
                {
                    // A true result returns viewModel.EnvironmentDto; any other result returns
                    // null.
                    message.Execute(viewModel.EnvironmentDto);
                }
                else
                {
                    message.Execute(null);
                }

            };

            newWindow.ShowModal(GetWindow(message.ParentWindowId), callback);
        }

        private void CreateWindow(CreateConsulLoginDialogMessage message)
        {
            ConsulLoginDialogWindow window = new ConsulLoginDialogWindow();
            ConsulLoginDialogViewModel viewModel = _workstationServiceLocator.GetInstance<ConsulLoginDialogViewModel>(message.Id);
            viewModel.WindowId = message.Id;
            viewModel.Environment = message.RestEnvironment;
            window.DataContext = viewModel;

            window.Closed += (sender, e) =>
            {
                viewModel.Unregister<ConsulLoginDialogViewModel>();
            };

            window.Owner = GetWindow(message.ParentWindowId);
            // The Consul login dialog is shown without a callback, so the sender gets no result
            // through this message.
            window.ShowModal();
        }

        private void CreateWindow(CreateTopologySSHLoginDialogMessage message)
        {
            GenericLoginDialogWindow window = new GenericLoginDialogWindow();
            GenericLoginDialogViewModel viewModel = _workstationServiceLocator.GetInstance<GenericLoginDialogViewModel>(message.Id);
            viewModel.WindowId = message.Id;
            viewModel.LoginName = message.PreviousLoginName;
            viewModel.DescriptionText = message.DescriptionText;
            viewModel.DetailDescriptionText = message.DetailDescriptionText;
            viewModel.Title = message.Title;
            viewModel.OKButtonText = message.CustomizedOKButtonText;
            viewModel.AllowEmptyPassword = message.AllowEmptyPassword;
            window.DataContext = viewModel;

            window.Closed += (sender, e) =>
            {
                viewModel.Unregister<GenericLoginDialogViewModel>();
            };

            Action<bool> callback = result =>
            {
                if (result)
                {
                    // On confirmation the entered login name and password are packed into a
                    // ConsulSSHDTO; cancel returns null.
                    ConsulSSHDTO returnValue = new ConsulSSHDTO
                    {
                        LoginName = viewModel.LoginName,
                        Password = viewModel.Password
                    };
                    
                    message.Execute(returnValue);                    
                }
                else
                {
                    message.Execute(null);
                }
            };
            // No owner is passed to this dialog.
            window.ShowModal(null, callback);
        }

        private void CreateWindow(CreatePasswordChangeDialogMessage message)
        {
            PasswordChangeDialogWindow newWindow = new PasswordChangeDialogWindow();
            PasswordChangeDialogViewModel viewModel = _workstationServiceLocator.GetInstance<PasswordChangeDialogViewModel>(message.Id);
            viewModel.WindowId = message.Id;

            newWindow.DataContext = viewModel;

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<PasswordChangeDialogViewModel>();
            };

            newWindow.Owner = GetWindow(message.ParentWindowId);
            
            Action<bool> callback = result =>
            {
                if (result)
                {
                    // Only the encrypted new password is handed back; cancel returns null.
                    message.Execute(viewModel.EncryptedNewPassword);
                }
                else
                {
                    message.Execute(null);
                }

            };
            
            newWindow.ShowModal(newWindow.Owner, callback);
        }

        private async void CreateWindow(CreateAdministerUserDialogMessage msg)
        {
            AdministerUserDialogWindow newWindow = new AdministerUserDialogWindow();
            AdministerUserDialogViewModel viewModel = _workstationServiceLocator.GetInstance<AdministerUserDialogViewModel>(msg.Id);
            viewModel.WindowId = msg.Id;
            newWindow.DataContext = viewModel;

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<AdministerUserDialogViewModel>();
            };
            // The modal dialog is shown only when Initialize with the user and environment returns
            // true.
            bool success = await viewModel.Initialize(msg.UserDto, msg.SelectedEnvironment);
            if (success)
            {
                newWindow.ShowModal();
            }
        }

        private async void CreateWindow(CreateAdministerUserGroupDialogMessage msg)
        {
            AdministerUserGroupDialogWindow newWindow = new AdministerUserGroupDialogWindow();
            AdministerUserGroupDialogViewModel viewModel = _workstationServiceLocator.GetInstance<AdministerUserGroupDialogViewModel>(msg.Id);
            viewModel.WindowId = msg.Id;
            newWindow.DataContext = viewModel;

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<AdministerUserGroupDialogViewModel>();
            };
            // Same rule as the user dialog: the group dialog opens only when Initialize returns
            // true.
            bool success = await viewModel.Initialize(msg.UserGroupDto, msg.SelectedEnvironment);
            if (success)
            {
                newWindow.ShowModal();
            }
        }

        private void CreateWindow(CreateVizBuilderWindowMessage msg)
        {
            try
            {
                VizBuilderViewModel viewModel = _workstationServiceLocator.GetInstance<VizBuilderViewModel>(msg.Id);
                viewModel.WindowId = msg.Id;
                // A null editor API from Initialize means nothing could be loaded, so the view
                // model is unregistered and no window opens.
                var editorAPI = viewModel.Initialize();
                if (editorAPI != null)
                {
                    var newWindow = new VizBuilderWindow
                    {
                        DataContext = viewModel
                    };
                    newWindow.Closed += (s, e) =>
                    {
                        // On close the editor API is closed before the view model is unregistered.
                        editorAPI.Close();
                        viewModel.Unregister<VizBuilderViewModel>();
                    };
                    newWindow.Show();
                }
                else
                {
                    viewModel.Unregister<VizBuilderViewModel>();
                }
            }
            catch (Exception ex)
            {
                // Errors are shown with no parent window id.
                MessageBoxHelpers.PopupErrorMessage(ex, _localizedConstantsService.ERROR_OPENING_VIZ_BUILDER);
            }
        }

        private async void CreateWindow(CreateNewApplicationDialogMessage msg)
        {
            CreateApplicationDialogWindow newWindow = new CreateApplicationDialogWindow();
            CreateApplicationDialogViewModel viewModel = _workstationServiceLocator.GetInstance<CreateApplicationDialogViewModel>(msg.Id);
            viewModel.WindowId = msg.Id;
            newWindow.DataContext = viewModel;

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<CreateApplicationDialogViewModel>();
            };

            // Unlike the administer dialogs, Show does not depend on an initialization result; it
            // runs once Initialize completes.
            await viewModel.Initialize();

            newWindow.Show();
        }

        private void CreateWindow(CreatePreviewCertificateDialogMessage msg)
        {
            PreviewCertificateDialogWindow newWindow = new PreviewCertificateDialogWindow();
            PreviewCertificateDialogViewModel viewModel = _workstationServiceLocator.GetInstance<PreviewCertificateDialogViewModel>(msg.Id);
            viewModel.WindowId = msg.Id;
            viewModel.Initialize(msg.SelectedObject);
            newWindow.DataContext = viewModel;
            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<PreviewCertificateDialogViewModel>();
            };
            // Modeless and reports nothing back.
            newWindow.Show();
        }

        private void CreateWindow(CreateVLDBEditorWindowMessage message)
        {
            VLDBEditorWindow newWindow = new VLDBEditorWindow();
            VLDBEditorViewModel viewModel = _workstationServiceLocator.GetInstance<VLDBEditorViewModel>(message.Id);
            // Initiate gets the API data and lookup table before WindowId, address and bridge are
            // set.
            viewModel.Initiate(message.ApiData, message.LookUpTable);
            viewModel.WindowId = message.Id;
            viewModel.Address = message.AddressToOpen;
            viewModel.SelectedPropertyKey = message.SelectedPropertyKey;
            viewModel.WebBrowserBridge = new VLDBEditorBridge(viewModel, message.Id, Messenger.Default);

            newWindow.DataContext = viewModel;

            newWindow.Closed += (sender, e) =>
            {
                // Execute runs on every close with the lookup table and the put list, whether or
                // not anything was edited.
                message.Execute(viewModel.LookUpTable, viewModel.PutDataList);
                viewModel.Unregister<VLDBEditorViewModel>();
            };

            newWindow.Owner = GetWindow(message.ParentWindowId);
            newWindow.ShowModal();
        }

        private async void CreateWindow(CreateEnvApplicationSelectionMessage msg)
        {
            EnvApplicationSelectionWindow newWindow = new EnvApplicationSelectionWindow();
            EnvApplicationSelectionViewModel viewModel = _workstationServiceLocator.GetInstance<EnvApplicationSelectionViewModel>(msg.Id);
            viewModel.WindowId = msg.Id;
            viewModel.DisabledApplicationToolTipText = msg.DisabledApplicationToolTipText;
            viewModel.EnvApplicationSelectionText = msg.EnvApplicationSelectionText;
            viewModel.EnvironmentCanExecute = msg.EnvironmentCanExecute;
            viewModel.ObjectCanExecute = msg.ObjectCanExecute;
            viewModel.PluginId = msg.PluginId;

            newWindow.DataContext = viewModel;

            newWindow.Closed += delegate (object sender, EventArgs e)
            {
                viewModel.Unregister<EnvApplicationSelectionViewModel>();
            };

            // Initialize is awaited before the owner is set and the window is shown.
            await viewModel.Initialize();

            newWindow.Owner = GetWindow(msg.ParentWindowId);
            newWindow.ShowWindow(result =>
            {
                if (result)
                {
                    // A true result returns the data item of SelectedProject; any other result
                    // returns null.
                    msg.Execute(viewModel.SelectedProject.DataItem);
                }
                else
                {
                    msg.Execute(null);
                }
            });
        }

        private async void CreateWindow(CreateNewSecurityRoleWindowMessage message)
        {
            var newWindow = new SecurityRoleEditorWindow();
            SecurityRoleEditorViewModel viewModel = _workstationServiceLocator.GetInstance<SecurityRoleEditorViewModel>(message.Id);
            viewModel.WindowId = message.Id;
            viewModel.ParentWindowId = message.ParentWindowId;
            newWindow.DataContext = viewModel;

            newWindow.Closed += (sender, e) =>
            {
                viewModel.Unregister<SecurityRoleEditorViewModel>();
            };

            // A new role: Initialize gets the environment and a null role, and the modal editor
            // opens over the parent only when it returns true.
            bool success = await viewModel.Initialize(message.Environment, null);
            if (success)
            {
                newWindow.ShowModal(GetWindow(message.ParentWindowId));
            }
        }
    }
}
