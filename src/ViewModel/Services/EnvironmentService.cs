/*
 * Keeps the workstation's list of server environments: saved ones from the local database plus a
 * local environment, and cloud environments fetched once a cloud user is signed in. All of them
 * sit in one lazily built dictionary cache. Connecting runs a version check and an optional
 * credential dialog loop, then loads projects, privileges, session user, API status and
 * configuration in parallel before the status becomes Connected. Each add, update, delete or
 * status change is written to the cache and broadcast as a ChangeEnvironmentMessage.
 * Per-environment cancellation sources let a newer connect, a disconnect or a removal cancel a
 * connect still in progress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Common.Logging;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Workstation.Model.DTO;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Cloud;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Domain.Local;
using Workstation.Model.DTO.Cloud;
using Workstation.Model.DTO.Consul;
using Workstation.Model.DTO.DB;
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Enums;
using Workstation.Model.Exceptions;
using Workstation.Model.Extensions;
using Workstation.Model.Services;
using Workstation.Model.Services.Cloud;
using Workstation.Model.Services.DB;
using Workstation.Model.Services.Local;
using Workstation.Model.Services.Rest;
using Workstation.Utils;
using Workstation.Utils.Extensions;
using Workstation.View.Services;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Utils;

namespace Workstation.ViewModel.Services
{
	public class EnvironmentService : IEnvironmentService
	{ 
		/// <summary>
		/// Static, yet reassigned in every constructor call from the runtime type's full name, so
		/// the most recently constructed instance sets the logger that all instances use.
		/// </summary>
		private static ILog _logger;

		/// <summary>
		/// Maps an environment id to the cancellation source of its latest connect attempt.
		/// ConnectToEnvironment replaces the entry after cancelling the old one. ReleaseTokens,
		/// reached through ProcessCloseSession on disconnect or removal, cancels, disposes and
		/// removes it. A connect that finishes normally leaves its source here until then.
		/// </summary>
		private readonly Dictionary<int, CancellationTokenSource> _connectionTokenSources = new Dictionary<int, CancellationTokenSource>();

		// Services
		private IDBAPIService _dbService;
		private ICloudManagerServices _cloudService;
		private IMessenger _messenger;
		private ILocalizedConstantsService _constantsService;
		private IRestEnvironmentPAManageService _paManageService;

		protected IWorkstationServiceLocator _workstationServiceLocator;
		/// <summary>
		/// Falls back to ViewModelLocator.WorkstationServiceLocator on first use unless the
		/// protected field was set beforehand; every lazily resolved service below goes through
		/// this locator.
		/// </summary>
		private IWorkstationServiceLocator _WorkstationServiceLocator => _workstationServiceLocator ?? (_workstationServiceLocator = ViewModelLocator.WorkstationServiceLocator);

		protected IRestService _protectedRestService;
		/// <summary>
		/// Resolved from the locator on first access and reused afterwards; the lookup, action,
		/// privilege and Consul properties below follow the same pattern.
		/// </summary>
		protected IRestService _restService
		{
			get
			{
				if (_protectedRestService == null)
				{
					_protectedRestService = _WorkstationServiceLocator.GetInstance<IRestService>();
				}
				return _protectedRestService;
			}
		}

		protected IAPIDataServiceLookups _protectedRestLookupService;
		protected IAPIDataServiceLookups _apiServiceLookup
		{
			get
			{
				if (_protectedRestLookupService == null)
				{
					_protectedRestLookupService = _WorkstationServiceLocator.GetInstance<IAPIDataServiceLookups>();
				}
				return _protectedRestLookupService;
			}
		}

		protected IAPIDataServiceActions _protectedRestActionService;
		protected IAPIDataServiceActions _apiServiceAction
		{
			get
			{
				if (_protectedRestActionService == null)
				{
					_protectedRestActionService = _WorkstationServiceLocator.GetInstance<IAPIDataServiceActions>();
				}
				return _protectedRestActionService;
			}
		}

		protected IUserPrivilegeService _protectedUserPrivilegeService;

		protected IUserPrivilegeService _privilegeLookupService
		{
			get
			{
				if (_protectedUserPrivilegeService == null)
				{
					_protectedUserPrivilegeService = _WorkstationServiceLocator.GetInstance<IUserPrivilegeService>();
				}
				return _protectedUserPrivilegeService;
			}
		}


		protected IConsulActionsService _consulActionService;

		protected IConsulActionsService _ConsulActionService
		{
			get
			{
				if (_consulActionService == null)
				{
					_consulActionService = _WorkstationServiceLocator.GetInstance<IConsulActionsService>();
				}
				return _consulActionService;
			}
		}

		protected Workstation.Utils.IAssemblyHelpers _assemblyHelpers;

		/// <summary>
		/// Unlike the other lazy properties, this one comes from AssemblyHelpers.GetInstance rather
		/// than the service locator; it supplies the application version that GetVersionStatus
		/// compares with the server's.
		/// </summary>
		protected Workstation.Utils.IAssemblyHelpers _AssemblyHelpers
		{
			get
			{
				if (_assemblyHelpers == null)
				{
					_assemblyHelpers = Workstation.Utils.AssemblyHelpers.GetInstance();
				}
				return _assemblyHelpers;
			}
		}

		private ISettings _currentSettings;

		// Caching
		private Dictionary<string, IWorkstationEnvironment> _cachedEnvironments;
		/// <summary>
		/// Holds one task per server URL string exactly as passed, so callers asking for the same
		/// URL await the same request. Entries are removed when a request fails, when
		/// GetServerOutdatedMessage finds an unsupported version, and on disconnect or removal.
		/// </summary>
		private Dictionary<string, Task<ApiStatusDTO>> _cachedAPIStatusDictionary = new Dictionary<string, Task<ApiStatusDTO>>();

		#region constructor
		/// <summary>
		/// Stores the injected services and subscribes to cloud sign-in and sign-out messages. The
		/// handler is an async lambda registered as an Action, so Send returns at its first await
		/// and the cache changes it makes finish later.
		/// </summary>
		public EnvironmentService(ISettings currentSettings,
									IDBAPIService dbService,
									IMessenger messenger,
									ICloudManagerServices cloudService,
									ILocalizedConstantsService constantsService,
									IRestEnvironmentPAManageService paManageService
									)
		{
			_logger = LogManager.GetLogger(GetType().FullName);
			_currentSettings = currentSettings;
			_dbService = dbService;
			_messenger = messenger;
			_cloudService = cloudService;
			_constantsService = constantsService;
			_paManageService = paManageService;
			// do the one time initialization here

			_messenger.Register<GenericMessage<CloudEnvironmentAction>>(
				this,
				async msg =>
				{
					await HandleCloudLogin(msg.Content);
				}
				);
		}
		#endregion constructor

		#region public methods

		public ISettings CurrentSettings
		{
			get
			{
				return _currentSettings;
			}
			set
			{
				_currentSettings = value;
			}
		}
		
		/// <summary>
		/// Rejects null or whitespace input with ArgumentNullException before parsing. JSON errors
		/// are logged and rethrown unchanged, and a parsed object goes through Validation(true)
		/// before it is returned.
		/// </summary>
		private EnvironmentDTO GetEnvironmentFromJSON(string envJSON)
		{
			if (envJSON.IsNullOrWhiteSpace())
			{
				throw new ArgumentNullException();
			}

			EnvironmentDTO env = null;
			_logger.InfoFormat(@"Parsed JSON {0}", envJSON);
			try
			{
				env = Newtonsoft.Json.JsonConvert.DeserializeObject<EnvironmentDTO>(envJSON);
			}
			catch (JsonException jsonException)
			{
				_logger.Error(message => message("Error on:{0}", "GetEnvironmentFromJSON"), jsonException);
				throw;
			}
			env.Validation(true);
			return env;
		}

		/// <summary>
		/// A null uri yields null rather than an exception. The file read is allowed to throw, and
		/// a missing file gives an empty string, which GetEnvironmentFromJSON then rejects with
		/// ArgumentNullException.
		/// </summary>
		public EnvironmentDTO GetEnvironmentFromFile(Uri uri)
		{
			if (uri == null)
			{
				return null;
			}
			var envJSON = GetJSONFromFile(uri, true);
			return GetEnvironmentFromJSON(envJSON);
		}

		/// <summary>
		/// Returns an empty string when the file doesn't exist. Read failures are rethrown only
		/// when canThrowException is set; otherwise they are logged and the empty string is
		/// returned, so the caller can't tell a failed read from a missing file.
		/// </summary>
		private string GetJSONFromFile(Uri uri, bool canThrowException = false)
		{
			var envJSON = string.Empty;
			if (File.Exists(uri.LocalPath))
			{
				try
				{
					envJSON = File.ReadAllText(uri.LocalPath, Encoding.UTF8);
					_logger.InfoFormat(@"Load json from file {0}", uri.LocalPath);
				}
				catch (Exception e)
				{
					if (canThrowException)
					{
						throw;
					}
					_logger.Error(e);
				}
			}
			else
			{
				_logger.Debug(m=>m("file not found: {0}", uri.LocalPath));
			}
			return envJSON;
		}

		/// <summary>
		/// Adds or Updates a user environment
		/// </summary>
		/// <param name="env"></param>
		public async Task<EnvironmentDTO> SaveEnvironmentSettings(EnvironmentDTO env)
		{
			// Uniqueness is checked against database records with a different id. An id above zero
			// is always treated as an update, even when another record shares the URL. A new
			// environment (id zero or less) whose URL is already saved is rejected with
			// ArgumentException.
			var unique = await IsUniqueInDatabase(env);
			EnvironmentAction action;
			if (env.Id > 0)
				action = EnvironmentAction.Update;
			else if (unique)
				action = EnvironmentAction.Add;
			else
				throw new ArgumentException("The environment already exist on the database");

			EnvironmentDTO resultEnvironment = env;

			if (!env.IsRememberMeChecked)    // Do not save username and password while IsRememberMeChecked is false
			{
				resultEnvironment = new EnvironmentDTO(env)
				{
					UserName = null,
					EncryptedPassword = null,
				};
			}

			// The database result supplies the id, which is written back onto the caller's env.
			// That env is then returned, cached and broadcast, so it keeps its credentials even
			// when only a stripped copy was persisted.
			var newEnv = await _dbService.UpsertEnvironmentDTO(resultEnvironment);
			resultEnvironment = newEnv;

			env.Id = resultEnvironment.Id;

			var restEnv = new RestEnvironment(env);

			// The recent list gets the same credential-free copy when remember-me is off, so
			// settings never hold credentials the database didn't keep.
			AddToRecent(env.IsRememberMeChecked ? env : new EnvironmentDTO(env) { UserName = null, EncryptedPassword = null }); // Add or Update
			await UpdateCachedEnvironments(restEnv, action);
			_messenger.Send(new ChangeEnvironmentMessage(restEnv, action));

			return env;
		}

		public async Task RemoveEnvironment(RestEnvironment env)
		{
			if (env == null)
			{
				throw new ArgumentNullException("env", "The Environment to remove cannot be null");
			}

			await RemoveEnvironment(env.EnvironmentDTO);
		}

		public async Task RemoveEnvironment(EnvironmentDTO envDto)
		{
			if (envDto == null)
			{
				throw new ArgumentNullException("envDto", "The Environment to remove cannot be null");
			}

			if (envDto.Id <= 0)
			{
				throw new ArgumentException("The id of the environment to remove is required", "Id");
			}

			// Order matters: first the session is closed and any pending connect for this id is
			// cancelled, then the cached API status for the URL is dropped. Only after that is the
			// record deleted and the cache entry removed and broadcast. Ids of zero or less are
			// rejected above because such environments were never saved.
			ProcessCloseSession(envDto);
			CleanApiStatusTask(envDto.DossierServerURL);
			await _dbService.DeleteEnvironment(envDto);

			var restEnv = new RestEnvironment(envDto);

			await UpdateCachedEnvironments(restEnv, EnvironmentAction.Delete);
			_messenger.Send(new ChangeEnvironmentMessage(restEnv, EnvironmentAction.Delete));
		}

		protected Dictionary<string, IWorkstationEnvironment> CachedEnvironments
		{
			get
			{
				return _cachedEnvironments;
			}
			set
			{
				_cachedEnvironments = value;
			}
		}

		/// <summary>
		/// Loads the cache on the first call and returns it directly afterwards. defaultStatus
		/// applies only to that first load, where every saved environment gets it. The returned
		/// dictionary is the live cache, so later updates show through it.
		/// </summary>
		public async Task<IReadOnlyDictionary<string, IWorkstationEnvironment>> GetEnvironments(ConnectionStatus defaultStatus = ConnectionStatus.Disconnected)
		{
			if (CachedEnvironments == null)
			{
				Dictionary<string, IWorkstationEnvironment> newCachedEnvironments = await LoadEnvironments(defaultStatus);
				CachedEnvironments = newCachedEnvironments;
			}
			return CachedEnvironments;
		}

		/// <summary>
		/// Keys are the cache's strings, so a saved environment with id 42 is found under "42". A
		/// missing key gives null rather than an exception.
		/// </summary>
		public async Task<IWorkstationEnvironment> GetEnvironment(string uniqueId)
		{
			var environments = await GetEnvironments(ConnectionStatus.Disconnected);
			if (environments.ContainsKey(uniqueId))
			{
				return environments[uniqueId];
			}
			return null;
		}

		/// <summary>
		/// Looks the URL up in the database with FindEnvironmentInDatabase's normalization, then
		/// uses that record's id as the cache key. A URL with no saved record gives null.
		/// </summary>
		public async Task<IWorkstationEnvironment> GetEnvironmentByUrl(string dossierUrl)
		{
			var env = await FindEnvironmentInDatabase(dossierUrl);

			if (env != null)
			{
				string uniqueId = env.Id.ToString();
				return await GetEnvironment(uniqueId);
			}
			return null;
		}

		/// <summary>
		/// True when no database record with a different id has the same normalized URL. A null
		/// environment throws ArgumentNullException, and a blank URL throws ArgumentException from
		/// FindEnvironmentInDatabase.
		/// </summary>
		public async Task<bool> IsUniqueInDatabase(EnvironmentDTO env)
		{
			if (env == null)
			{
				throw new ArgumentNullException("env", "The Environment cannot be null while checking if it exists");
			}

			var envActual = await FindEnvironmentInDatabase(env.DossierServerURL, env.Id);

			return envActual == null;
		}

		private async Task<EnvironmentDTO> FindEnvironmentInDatabase(string serverUrl, int envId = -1)
		{
			if (string.IsNullOrWhiteSpace(serverUrl))
			{		
				throw new ArgumentException(@"One of the values  required for the database validation is missing");
			}

			var dossierServerURL = 
				serverUrl.Trim().ToLower().Replace("http://", string.Empty).Replace("https://", string.Empty);

			dossierServerURL = dossierServerURL.AppendSlashIfNecessary();

			// Records whose id equals envId are skipped, so an edited environment doesn't match
			// itself. With the default of -1, only a record with id -1 would be skipped.
			var env = 
				await 
					_dbService.FindEnvironment(
						s=> s.EnvironmentDTO.DossierServerURL.Trim().ToLower()
							.Replace("http://", string.Empty).Replace("https://", string.Empty) == dossierServerURL 
						    && s.EnvironmentId != envId);

			return env;
		}

		/// <summary>
		/// Loads the cache if needed. Returns true only for a positive id that is in the cache and
		/// whose cached RestEnvironment has the same URL, compared case-insensitively with no other
		/// normalization. A null env, an id of zero or less, a missing key or a cached entry that
		/// isn't a RestEnvironment all give false.
		/// </summary>
		public async Task<bool> Exists(EnvironmentDTO env)
		{
			if (CachedEnvironments == null)
			{
				var  newCachedEnvironments = await LoadEnvironments(ConnectionStatus.Disconnected);
				CachedEnvironments = newCachedEnvironments;
			}

			if (env?.Id != null && env.Id > 0)
			{
				var envId = env.Id.ToString();
				if (CachedEnvironments.ContainsKey(envId))
				{
					return String.Equals((CachedEnvironments[envId] as RestEnvironment)?.EnvironmentDTO.DossierServerURL,
						env.DossierServerURL, StringComparison.CurrentCultureIgnoreCase);
				}
			}
			return false;
		}

		/// <summary>
		/// Every saved DTO gets defaultStatus before it is wrapped, so statuses left in storage
		/// never reach the cache. A storage failure, or a duplicate UniqueId that makes
		/// ToDictionary throw inside the try, is logged and leaves the dictionary empty. The result
		/// can then hold only the local environment.
		/// </summary>
		private async Task<Dictionary<string, IWorkstationEnvironment>> GetEnvironmentsFromDB(ConnectionStatus defaultStatus = ConnectionStatus.Disconnected)
		{
			var restEnv = new Dictionary<string, IWorkstationEnvironment>();
			try
			{
				var envDtos = await _dbService.GetEnvironments();
				envDtos.ForEach(edto =>
				{
					edto.Status = defaultStatus;
				});

				restEnv = 
					envDtos
						.Select(dto => new RestEnvironment(dto))
						.Cast<IWorkstationEnvironment>()
						.ToDictionary(e=>e.UniqueId);
			}
			catch (Exception e)
			{
				_logger.Error("Could not load the saved environments from storage, using empty list instead", e);
			}

			// The local environment is added even when loading from storage failed, keyed by its
			// Id.
			var localEnv = LocalDataObjectHelper.GetLocalEnvironment();
			restEnv.Add(localEnv.Id, localEnv);
			return restEnv;
		}

		/// <summary>
		/// Builds a fresh cache dictionary without assigning it; callers store it into
		/// CachedEnvironments. The API status requests and the cloud fetch started here finish in
		/// the background after this returns.
		/// </summary>
		private async Task<Dictionary<string, IWorkstationEnvironment>> LoadEnvironments(ConnectionStatus defaultStatus = ConnectionStatus.Disconnected)
		{
			var restEnv = await GetEnvironmentsFromDB(defaultStatus);
			// Each saved RestEnvironment gets an API status request for its URL. The continuation
			// fills ApiStatus only while it is still null, so a status set meanwhile by a connect
			// is kept. These continuations aren't awaited, and a failed request yields null and
			// leaves ApiStatus unset.
			restEnv.Values.OfType<RestEnvironment>().ForEach(r => GetApiStatusTask(r.EnvironmentDTO.DossierServerURL).ContinueWith(async t=>
			{
				var result = await t;
				if (result!=null && r.ApiStatus == null)
				{
					r.ApiStatus = result;
				}
			}));

			// The cloud fetch runs only when a cloud user is signed in, and it isn't awaited. When
			// it finds environments it merges them into the cache and broadcasts them as added;
			// when it finds none, nothing is sent.
			if (!string.IsNullOrEmpty(_cloudService.LogonUserName))
			{	// load cloud only if users have signed in
				Task.Run(async () =>
				{
					var cloudEnvironments = await GetEnvironmentsFromCloud();
					if (cloudEnvironments.Count() > 0)
					{
						await UpdateCachedCloudEnvironments(cloudEnvironments);
						_messenger.Send(new ChangeEnvironmentMessage(cloudEnvironments, EnvironmentAction.Add));
					}
				}).RunAsyncNoAwait();
			}
			

			return restEnv;
		}

		/// <summary>
		/// Terminated cloud environments are filtered out. Any failure signs the user out of the
		/// cloud: a SignOut message is sent, which this class's own handler turns into removal of
		/// the cached cloud environments, and SignOut is started without waiting. The exception is
		/// rethrown only when isThrowException is set; otherwise the result is an empty list, never
		/// null.
		/// </summary>
		private async Task<IEnumerable<IWorkstationEnvironment>> GetEnvironmentsFromCloud(bool isThrowException = false)
		{
			IEnumerable<CloudEnvironment> cloudEnvironments = null;
			try
			{
				var envsFromCloud = await _cloudService.GetEnvironments();
				cloudEnvironments = envsFromCloud?.Where(cloudDTO=>cloudDTO.EnvironmentState != CloudEnvironmentState.Terminated).Select(cloudDTO=> new CloudEnvironment(cloudDTO));
			}
			catch (Exception e)
			{
				_logger.Error(@"Try to load cloud environments but failed.", e);
				_messenger.Send(new GenericMessage<CloudEnvironmentAction>(CloudEnvironmentAction.SignOut));
				_cloudService.SignOut().RunAsyncNoAwait();
				if (isThrowException)
				{
					throw;
				}
			}

			return cloudEnvironments ?? new List<CloudEnvironment>();
		}


		/// <summary>
		/// Reloads the cache if it is null, then applies the action. Delete removes the UniqueId
		/// entry if present, and any other action passes the pair to AddSync. The same env is
		/// returned.
		/// </summary>
		private async Task<IWorkstationEnvironment> UpdateCachedEnvironments(IWorkstationEnvironment env, EnvironmentAction executedAction)
		{
			if (CachedEnvironments == null)
			{
				var newCachedEnvironments = await LoadEnvironments(ConnectionStatus.Disconnected);
				CachedEnvironments = newCachedEnvironments;
			}
            if (executedAction == EnvironmentAction.Delete)
            {
                if (CachedEnvironments.ContainsKey(env.UniqueId))
                {
                    CachedEnvironments.RemoveSync(env.UniqueId);
                }
			}
			else
			{
				CachedEnvironments.AddSync(new KeyValuePair<string, IWorkstationEnvironment>(env.UniqueId, env));
			}
			return env;
		}

		/// <summary>
		/// Wraps the DTO in a new RestEnvironment so that all status changes follow one path.
		/// </summary>
		private async Task UpdateEnvironmentStatus(EnvironmentDTO envDto, ConnectionStatus newStatus)
		{
			await UpdateEnvironmentStatus(new RestEnvironment(envDto), newStatus);
		}
	
		private async Task UpdateEnvironmentStatus(RestEnvironment restEnv, ConnectionStatus newStatus)
		{
			// NOTE: DO NOT change anything in dosser env here, this is just a generic function.
			// For such change, add a new API here to avoid unexpected changed triggered by connection.
			var envs = await GetEnvironments(ConnectionStatus.Disconnected);

			IWorkstationEnvironment cachedEnv;
			// Locks the dictionary instance itself, the same object GetCachedEnvironment locks.
			// The key is the environment's Id as a string.
			lock (envs)
			{
				cachedEnv = envs.Where(p => p.Key == restEnv.Id.ToString())
					.Select(p => p.Value).FirstOrDefault();
			}

			// Nothing happens when either the passed environment or its cached copy already has
			// the new status. For example, a second Disconnected for an environment cached as
			// Disconnected is ignored, so no duplicate messages go out.
			if (restEnv.Status != newStatus && (cachedEnv == null || cachedEnv.Status != newStatus))
			{
				restEnv.EnvironmentDTO.Status = newStatus;

				// Credentials are dropped on the DTO itself, before the cache update below stores
				// it. Example: a Standard environment without remember-me loses its username and
				// password on Disconnected. A mode that needs no user name loses only the
				// username, on any status change.
				if (!restEnv.EnvironmentDTO.IsRememberMeChecked && newStatus == ConnectionStatus.Disconnected)
				{
					// If user uncheck remember me, we should not remember his credential.
					restEnv.EnvironmentDTO.UserName = null;
					restEnv.EnvironmentDTO.EncryptedPassword = null;
				}
				else if (!DoesAuthModeNeedsUserName(restEnv.EnvironmentDTO.AuthenticationMode))
				{
					// If auth mode doesn't need user name, we shouldn't remember it.
					restEnv.EnvironmentDTO.UserName = null;
				}

				// Entering MaintenanceMode stamps the connection date too, the same as Connected.
				if (newStatus == ConnectionStatus.Connected ||
					newStatus == ConnectionStatus.MaintenanceMode)
				{
					restEnv.LastConnectionDate = DateTime.Now;
				}

				if (cachedEnv != null)
				{
					var cachedApiStatus = (cachedEnv as RestEnvironment)?.ApiStatus;
					if (cachedApiStatus != null && restEnv.ApiStatus == null)
					{
						// If caller doesn't inject a api status to use, fetch it from cached.
						restEnv.ApiStatus = cachedApiStatus;
					}

					// ToEnvironmentAction picks the action used both for the cache update and for
					// the broadcast message.
					var envAction = newStatus.ToEnvironmentAction();

					await UpdateCachedEnvironments(restEnv, envAction);

					_messenger.Send(new ChangeEnvironmentMessage(restEnv, envAction));

					// ConnectedEnvironments is a deferred Where over the live cache, so it is
					// re-evaluated on each enumeration and reflects later changes. Only Connected
					// IWorkstationContainer entries count. _hasConnected latches true the first
					// time one is found.
					ConnectedEnvironments = envs.Values.Where(e =>
						e.Status == ConnectionStatus.Connected && e is IWorkstationContainer);

					_isConnected = ConnectedEnvironments.Any();
					if (_isConnected)
					{
						_hasConnected = true;
					}
					_messenger.Send(new Messages.OnlineStatusChangeMsg(ConnectedEnvironments));
				}
				else
				{
					// We come to here because user disconnected an environment which isn't loaded by app at all.
					// This should only be happen by add/edit env disconnecting.
					// So, don't fire any messages to avoid unnecessary behavior by connect/disconnect.

					_logger.Debug(@"I'm not sure whether do we support broadcast connect changed while it's not exist in cache.");
					_logger.Debug(@"Let's do it, when this error appears.");
					_logger.Debug(@"We should not throw exception here, because all caller of marking connect/disconnect don't catch exception.");
				}
			}
		}

		/// <summary>
		/// Only a successful Consul test stores the project on the environment, clears Children and
		/// moves the environment to MaintenanceMode. That move also refreshes the cache, messages
		/// and online state. The test result is returned either way.
		/// </summary>
		public async Task<ConnectionTestResult> TestAndSaveConsulConnection(
			RestEnvironment restEnvironment,
			ConsulProjectDTO consulProject,
			CancellationToken cancellationToken = new CancellationToken()
		)
		{
			var testResult = 
				await 
					_ConsulActionService
					.TestConsulConnection(restEnvironment.EnvironmentDTO, consulProject, cancellationToken);

			if (testResult.IsSuccess)
			{
				restEnvironment.ConsulProject.ProjectDTO = consulProject;
                restEnvironment.Children = null;
				await UpdateEnvironmentStatus(restEnvironment, ConnectionStatus.MaintenanceMode);
			}

			return testResult;
		}

		/// <summary>
		/// Counts Connected entries that are IRestContainer, a narrower check than the
		/// IWorkstationContainer filter used for ConnectedEnvironments.
		/// </summary>
		public async Task<int> GetConnectedEnvironmentsCount()
		{
			var envs = await GetEnvironments(ConnectionStatus.Disconnected);
			return envs.Values.Count(e => e.Status == ConnectionStatus.Connected && e is IRestContainer);
		}

		/// <summary>
		/// Marks the DTO Connecting and persists it; SaveEnvironmentSettings throws for a new
		/// environment whose URL is already saved. It then installs the earlier test's tokens
		/// through SetSessionTokens and connects with a token that can't be cancelled.
		/// </summary>
		private async Task<bool> SaveNewEnvironment(EnvironmentDTO envToConnect, string windowToken, RestSecurityTokens tokens = null, bool isEditMode = false)
		{
			envToConnect.Status = ConnectionStatus.Connecting;

			var savedEnv = await SaveEnvironmentSettings(envToConnect);
			envToConnect = savedEnv;

			_restService.SetSessionTokens(envToConnect, tokens, false);

			return await Connect(envToConnect, windowToken, new CancellationToken(), isEditMode);
		}

		/// <summary>
		/// Turns the login dialog's callback into an awaitable: the message carries a callback that
		/// completes the TaskCompletionSource, and the await resumes only when the dialog calls it.
		/// TrySetResult keeps the first value if the callback fires again. Callers read a null
		/// result as the user cancelling.
		/// </summary>
		private async Task<EnvironmentDTO> GetLoginAuthenticationDetails(EnvironmentDTO env, string parentWindowId, bool isRememberMeAllowed = true)
		{
			TaskCompletionSource<EnvironmentDTO> callBackTask = new TaskCompletionSource<EnvironmentDTO>();

			var createPADMessage = new CreateLoginAuthenticationDialogMessage(parentWindowId, envDTO =>
			{
				callBackTask.TrySetResult(envDTO);
			}, env, isRememberMeAllowed);
			_messenger.Send(createPADMessage);

			EnvironmentDTO credentials = await callBackTask.Task;
			return credentials;
		}

		/// <summary>
		/// Same callback-to-task bridge as GetLoginAuthenticationDetails, for the password change
		/// dialog. The result is the new encrypted password, or null.
		/// </summary>
		private async Task<string> GetNewPassword(string parentWindowId)
		{
			TaskCompletionSource<string> callBackTask = new TaskCompletionSource<string>();

			var createPADMessage = new CreatePasswordChangeDialogMessage(parentWindowId, newEncryptedPassword =>
			{
				callBackTask.TrySetResult(newEncryptedPassword);
			});
			_messenger.Send(createPADMessage);

			string newEncryptedPassword = await callBackTask.Task;
			return newEncryptedPassword;
		}

		/// <summary>
		/// Basic, Standard and LDAP need a user name; every other mode returns false and skips the
		/// credential dialog in the connect and test paths.
		/// </summary>
		private bool DoesAuthModeNeedsUserName(AuthenticationMode envAuthMode)
		{
			switch (envAuthMode)
			{
				case AuthenticationMode.Basic:
				case AuthenticationMode.Standard:
				case AuthenticationMode.LDAP:
					return true;
				default:
					break;
			}
			return false;
		}

		/// <summary>
		/// Keeps prompting for a new password until one passes all tests or the dialog returns
		/// null. A passing password is stored on envToSave, which is returned; cancelling returns
		/// null. After each failed test an error box is shown, unless there is no window or the
		/// failure was the user cancelling, and the prompt appears again.
		/// </summary>
		private async Task<EnvironmentDTO> GetNewPasswordAndTest(EnvironmentDTO envToSave, string windowToken)
		{
			EnvironmentDTO returnedEnvDTO = null;

			string newEncryptedPassword;
			do
			{	// loop while new password is not null and is not successful
				newEncryptedPassword = await GetNewPassword(windowToken);
				if (newEncryptedPassword != null)
				{
					var passwordResetResult = await _restService.TestEnvironmentSettings(envToSave, newEncryptedPassword);
					if (passwordResetResult.Status == ConnectionTestResultValue.AllTestPassed)
					{
						envToSave.EncryptedPassword = newEncryptedPassword;

						returnedEnvDTO = envToSave;
						break;
					}

					if (!string.IsNullOrEmpty(windowToken) && ConnectionTestResultValue.UserCanceledRequest != passwordResetResult.Status)
					{
						var messageBox = new CreateMessageBoxMessage(windowToken, passwordResetResult.Status.GetConnectionErrorText(_constantsService),
							_constantsService.CONNECTION_ERROR_TITLE, ViewModel.Enums.WorkstationMessageBoxButton.OK,
							MessageBoxImage.Error,
							ViewModel.Enums.WorkstationMessageBoxResult.None, ViewModel.Enums.WorkstationMessageBoxResult.OK);
						messageBox.AdditionalInformation = passwordResetResult.ExceptionMessage;
						_messenger.Send(messageBox);
					}
				}
			} while (newEncryptedPassword != null);

			return returnedEnvDTO;
		}

		/// <summary>
		/// Keeps showing the login dialog until the credentials pass, the dialog returns null
		/// (returned as is, meaning cancel), or the server demands a password change. In that last
		/// case the password change loop's result, possibly null, is returned instead. Other
		/// failures except a user cancel show an error box when a window is given, and the dialog
		/// is shown again with the original envToSave.
		/// </summary>
		private async Task<EnvironmentDTO> GetCredentialsAndTest(EnvironmentDTO envToSave, string windowToken, bool isRememberMeAllowed = true)
		{
			EnvironmentDTO returnedEnvDTO;
			do
			{ // loop while returnedEnv is not null and is not successful
				returnedEnvDTO = await GetLoginAuthenticationDetails(envToSave, windowToken, isRememberMeAllowed);
				if (returnedEnvDTO != null)
				{
					var testResult = await _restService.TestEnvironmentSettings(returnedEnvDTO);
					if (testResult.Status == ConnectionTestResultValue.AllTestPassed)
					{
						// Returning the user's credentials
						return returnedEnvDTO;
					}
					if (testResult.Status == ConnectionTestResultValue.NewPasswordRequiredToConnect)
					{
						return await GetNewPasswordAndTest(returnedEnvDTO, windowToken);
					}

					if (!string.IsNullOrEmpty(windowToken) && ConnectionTestResultValue.UserCanceledRequest != testResult.Status)
					{
						var messageBox = new CreateMessageBoxMessage(windowToken, testResult.Status.GetConnectionErrorText(_constantsService),
							_constantsService.CONNECTION_ERROR_TITLE, ViewModel.Enums.WorkstationMessageBoxButton.OK,
							MessageBoxImage.Error, ViewModel.Enums.WorkstationMessageBoxResult.None,
							ViewModel.Enums.WorkstationMessageBoxResult.OK);
						messageBox.AdditionalInformation = testResult.ExceptionMessage;
						_messenger.Send(messageBox);
					}
				}
			} while (returnedEnvDTO != null);
			return returnedEnvDTO;
		}

		/// <summary>
		/// Tests the connection, then saves the environment and connects to it with the session tokens of the test
		/// </summary>
		/// <param name="envToSave"> environment to test and connect</param>
		/// <param name="windowToken"> parent window Id</param>
		/// <param name="isEditMode"> environment edit mode, default is false</param>
        /// <returns></returns>
		public async Task<bool> TestAndSaveEnvironment(EnvironmentDTO envToSave, string windowToken, bool isEditMode = false)
		{
			var resolvedEnvDTO = envToSave;
			if (resolvedEnvDTO == null)
			{
				_logger.Error("Escaped while try to connect an null environment.");
				return false;
			}

			ConnectionTestResult testResult;
			// Username-based modes go through the dialog loop, which has already tested the
			// credentials, so a passing result is built here instead of testing again. Other modes
			// are tested once directly. A cancel in either path returns false with no message.
			if (DoesAuthModeNeedsUserName(resolvedEnvDTO.AuthenticationMode))
			{
				resolvedEnvDTO = await GetCredentialsAndTest(resolvedEnvDTO, windowToken);
				if (resolvedEnvDTO != null)
				{
					testResult = new ConnectionTestResult(ConnectionTestResultValue.AllTestPassed, "");
				}
				else
				{
					// return here because user cancels while we try to get the user name
					return false;
				}
			}
			else
			{
				testResult = await _restService.TestEnvironmentSettings(resolvedEnvDTO);
				if (ConnectionTestResultValue.UserCanceledRequest == testResult.Status)
				{
					// Return here because user cancels while testing a Trusted/SAML environment
					return false;
				}
			}
	
			// Only a passing test saves and connects, and the test's Tokens go along to
			// SaveNewEnvironment. Other failures show an error box when a window is given, and
			// false is returned.
			if (testResult.Status == ConnectionTestResultValue.AllTestPassed)
			{
				var testedTokens = testResult.Tokens;
                return await SaveNewEnvironment(resolvedEnvDTO, windowToken, testedTokens, isEditMode);
            }
			if (!string.IsNullOrEmpty(windowToken) && ConnectionTestResultValue.UserCanceledRequest != testResult.Status)
			{
				var messageBox = new CreateMessageBoxMessage(windowToken, testResult.Status.GetConnectionErrorText(_constantsService),
					_constantsService.CONNECTION_ERROR_TITLE, ViewModel.Enums.WorkstationMessageBoxButton.OK,
					System.Windows.MessageBoxImage.Error, ViewModel.Enums.WorkstationMessageBoxResult.None,
					ViewModel.Enums.WorkstationMessageBoxResult.OK);
				messageBox.AdditionalInformation = testResult.ExceptionMessage;
				_messenger.Send(messageBox);
			}
			return false;
		}

		public async Task<bool> ConnectToEnvironment(RestEnvironment environmentToConnect, string windowToken)
		{
			var resolvedEnvDTO = environmentToConnect?.EnvironmentDTO;
			if (resolvedEnvDTO == null)
			{
				_logger.Error("Escaped while try to connect an null environment.");
				return false;
			}

			// An environment that is already Connected returns true at once, without touching its
			// status or tokens.
			if (environmentToConnect.Status == ConnectionStatus.Connected)
			{
				_logger.Debug(m=>m("Escape trying to connect a connected environment({0}).", environmentToConnect.Name));
				return true;
			}
			// The Connecting status is set without waiting, so it is broadcast while the checks
			// below run.
			UpdateEnvironmentStatus(resolvedEnvDTO, ConnectionStatus.Connecting).RunAsyncNoAwait();

			// A source of token we could control lifecycle
			var connectCts = new CancellationTokenSource();
			var connectToken = connectCts.Token;
			// Cancelling the previous source first makes any earlier connect for the same id see
			// IsCancellationRequested and return false at the check below. The new source is then
			// the one a later connect, disconnect or removal will cancel.
			ReleaseTokens(resolvedEnvDTO.Id);
			_connectionTokenSources[resolvedEnvDTO.Id] = connectCts;

			// An Inconclusive result does not fail the connect, so the credential and settings
			// tests below still run.
			var serverSupportedResult = await CheckServerVersionSupported(resolvedEnvDTO.DossierServerURL, windowToken, connectToken);

			var testResult = serverSupportedResult;
			if (testResult.IsSuccess)
			{
			    // The credential dialog appears only when the mode needs a user name and none is
			    // stored. Entered credentials are saved only under remember-me. A dialog cancel
			    // becomes UserCanceledRequest, so it ends without an error box.
			    if (DoesAuthModeNeedsUserName(resolvedEnvDTO.AuthenticationMode) &&
			        string.IsNullOrEmpty(resolvedEnvDTO.UserName))
			    {
			        var credentialsEnvDTO = await GetCredentialsAndTest(resolvedEnvDTO, windowToken);
			        if (credentialsEnvDTO != null)
			        {
			            resolvedEnvDTO = credentialsEnvDTO;
			            if (resolvedEnvDTO.IsRememberMeChecked)
			            {	// Save the username and session tokens only if remember me is checked
			                resolvedEnvDTO = await SaveEnvironmentSettings(resolvedEnvDTO);
			            }
			            testResult = new ConnectionTestResult(ConnectionTestResultValue.AllTestPassed, "");
			        }
			        else
			        {
			            testResult = new ConnectionTestResult(ConnectionTestResultValue.UserCanceledRequest, "User Canceled the request");
			        }
			    }
			    else
			    {
			        testResult = await _restService.TestEnvironmentSettings(resolvedEnvDTO);
			    }
            } 

			// A newer connect, a removal or a disconnect of this environment cancelled this one
			// while it waited; that call now owns the environment's state.
			if (connectToken.IsCancellationRequested)
			{
				return false;
			}

			if (testResult.IsSuccess)
			{
				return await Connect(resolvedEnvDTO, windowToken, connectToken);
			}

			// Every failure, a user cancel included, sets the status back to Disconnected before
			// any message is shown.
			await UpdateEnvironmentStatus(resolvedEnvDTO, ConnectionStatus.Disconnected);

			if (!string.IsNullOrEmpty(windowToken) && ConnectionTestResultValue.UserCanceledRequest != testResult.Status)
			{
				// The two server-side failures offer a Consul login instead of an error box; if
				// the user confirms, a Consul login dialog is requested for this environment.
				// RestServerOutdated returns silently because CheckServerVersionSupported already
				// showed its message.
				switch(testResult.Status)
				{
					case ConnectionTestResultValue.IntelligenceServerNotAvailable:
					case ConnectionTestResultValue.ProjectsCouldNotBeRetrieved:
						var questionPrompt = _constantsService.PromptForConsulLogin;
						Action yesAction = () => { _messenger.Send(new CreateConsulLoginDialogMessage(windowToken, environmentToConnect)); };
						MessageBoxHelpers.PopupConfirmation(questionPrompt, windowToken, yesAction, testResult.ExceptionMessage, _messenger, null);
						return false;
					case ConnectionTestResultValue.RestServerOutdated:
						// already gave a message for the version mismatch
						return false;
				}
				var messageBox = new CreateMessageBoxMessage(windowToken, testResult.Status.GetConnectionErrorText(_constantsService),
					_constantsService.CONNECTION_ERROR_TITLE, ViewModel.Enums.WorkstationMessageBoxButton.OK,
					MessageBoxImage.Error,
					ViewModel.Enums.WorkstationMessageBoxResult.None, ViewModel.Enums.WorkstationMessageBoxResult.OK);
				messageBox.AdditionalInformation = testResult.ExceptionMessage;
				_messenger.Send(messageBox);

			}
			return false;
		}

		/// <summary>
		/// Closing the session isn't awaited. Releasing the tokens right after it cancels any
		/// connect still running for this id.
		/// </summary>
		private void ProcessCloseSession(EnvironmentDTO environmentDTO)
		{
			_restService.CloseSession(environmentDTO).RunAsyncNoAwait();
			ReleaseTokens(environmentDTO.Id);
		}

		/// <summary>
		/// Release the resources of the CancellationTokenSource and remove it from our dictionary
		/// </summary>
		/// <param name="envId"> identification int of environment to release tokens on</param>
		private void ReleaseTokens(int envId)
		{
			try
			{
				CancellationTokenSource existingCts;
				if (_connectionTokenSources.TryGetValue(envId, out existingCts))
				{
					// Cancel runs before Dispose so that a connect waiting on the token sees the
					// cancellation. If Cancel, Dispose or a registered callback throws, the
					// exception is logged at debug level and Remove is skipped, leaving the entry
					// in place.
					existingCts.Cancel();
					existingCts.Dispose();
					_connectionTokenSources.Remove(envId);
				}
			}
			catch (Exception exc)
			{
				_logger.Debug(@"Failed processing token source", exc);
			}
		}

		/// <summary>
		/// Gives three outcomes. Inconclusive when no API status could be fetched;
		/// RestServerOutdated, after sending the outdated message box, when the web version isn't
		/// supported; and AllTestPassed otherwise.
		/// </summary>
		private async Task<ConnectionTestResult> CheckServerVersionSupported(string serverUrl, string windowToken, CancellationToken cancellationToken)
		{
			var apiStatus = await GetApiStatusTask(serverUrl, cancellationToken);
			if (apiStatus == null)
			{
				// Try to get server status, but failed.
				// Do not return false or return any error, because maybe it's Trusted/SAML/Basic Authentication server.
				_logger.Debug(m=>m("Try to get server status failed. The test is inconclusive because maybe it's Trusted/SAML/Basic Authentication server."));
				return new ConnectionTestResult(ConnectionTestResultValue.Inconclusive, "");
			}

			if (!apiStatus.IsWebVersionSupported())
			{
				var message = GetServerOutdatedMessage(windowToken, apiStatus.GetWebVersion());
				_messenger.Send(message);
				return new ConnectionTestResult(ConnectionTestResultValue.RestServerOutdated, "");
			}
			
			return new ConnectionTestResult(ConnectionTestResultValue.AllTestPassed, "");
		}

		/// <summary>
		/// Builds the error box without sending it; the detail line formats the server's web
		/// version into the localized template.
		/// </summary>
		private CreateMessageBoxMessage GetServerOutdatedMessage(string windowToken, Version webVersion)
		{
			var message = 
				new CreateMessageBoxMessage(windowToken, _constantsService.LibraryServerOutdated,
					_constantsService.CONNECTION_ERROR_TITLE, ViewModel.Enums.WorkstationMessageBoxButton.OK,
					MessageBoxImage.Error, ViewModel.Enums.WorkstationMessageBoxResult.None,
					ViewModel.Enums.WorkstationMessageBoxResult.OK)
				{
					AdditionalInformation = 
						string.Format(_constantsService.LibraryServerOutdatedDetail, webVersion)
				};
			return message;
		}

		/// <summary>
		/// When the URL already has a cached task, that shared task is awaited through the string
		/// overload. Otherwise, unless cancelled, the lookup service is asked directly and the
		/// result isn't cached, so only string-overload callers fill the cache.
		/// </summary>
		private async Task<ApiStatusDTO> GetApiStatusTask(EnvironmentDTO envDTO, CancellationToken cancellationToken = default(CancellationToken))
		{
			var serverUrl = envDTO?.DossierServerURL;
			if (serverUrl.IsNullOrWhiteSpace())
			{
				return null;
			}

			if (_cachedAPIStatusDictionary.ContainsKey(serverUrl))
			{
				return await GetApiStatusTask(serverUrl, cancellationToken);
			}

			if (cancellationToken.IsCancellationRequested)
			{
				return null;
			}

			return await _apiServiceLookup.GetApiStatus(envDTO, cancellationToken);
		}


		/// <summary>
		/// Returns localized text naming the server's web version when that version isn't
		/// supported. Returns null when it is supported or when no status could be fetched. The
		/// outdated case drops the cached status so the next query asks the server again.
		/// </summary>
		public async Task<string> GetServerOutdatedMessage(string serverUrl, CancellationToken cancellationToken = default(CancellationToken))
		{
			var apiStatus = await GetApiStatusTask(serverUrl, cancellationToken);
			if (apiStatus!=null && !apiStatus.IsWebVersionSupported())
			{
				CleanApiStatusTask(serverUrl);
				return string.Format(_constantsService.LibraryServerOutdatedWithVersion, apiStatus.GetWebVersion());
			}
			return null;
		}

		/// <summary>
		/// The first caller for a URL starts the request with its own cancellation token and stores
		/// the task; later callers await that same task even if their tokens differ. Any exception
		/// while awaiting removes the entry so the next call retries, and null is returned.
		/// </summary>
		private async Task<ApiStatusDTO> GetApiStatusTask(string serverUrl, CancellationToken cancellationToken = default(CancellationToken))
		{
			if (serverUrl.IsNullOrWhiteSpace())
			{
				return null;
			}

			try
			{

				if (!_cachedAPIStatusDictionary.ContainsKey(serverUrl))
				{
					// The task is stored before it is awaited, so concurrent callers for this URL
					// share one request instead of each starting their own.
					var apiStatus = _restService.GetServerApiStatus(serverUrl, cancellationToken);
					_cachedAPIStatusDictionary.AddSync(new KeyValuePair<string, Task<ApiStatusDTO>>(serverUrl, apiStatus));
				}

				return await _cachedAPIStatusDictionary[serverUrl];
			}
			catch (Exception ex)
			{
				_logger.Debug(m=>m("Try to get api status but failed because {0}. Return null.", ex.Message));
				CleanApiStatusTask(serverUrl);
				return null;
			}

		}

		private void CleanApiStatusTask(string url)
		{
			_cachedAPIStatusDictionary.RemoveSync(url);
		}

		/// <summary>
		/// Succeeds only if the loaded environment passes ValidateConnectedEnv, after which the
		/// status becomes Connected. Any exception from loading pops up an error box. An invalid
		/// result and an exception both end in DisconnectFromEnvironment, which resets the status,
		/// closes the session and releases the tokens for the id.
		/// </summary>
		private async Task<bool> Connect(EnvironmentDTO envDTO, string windowToken, CancellationToken cancellationToken = default(CancellationToken), bool isEditMode = false)
		{
			envDTO.Status = ConnectionStatus.Connecting;

			try
			{
				var newRestEnv = await DoConnectRestEnvironment(envDTO, windowToken, cancellationToken, isEditMode);
				if (ValidateConnectedEnv(newRestEnv, windowToken))
				{
					await UpdateEnvironmentStatus(newRestEnv, ConnectionStatus.Connected);
					return true;
				}
			}
			catch (Exception e)
			{
				MessageBoxHelpers.PopupErrorMessage(e, _constantsService.CONNECTION_INVALID, windowToken, _messenger);
			}

			await DisconnectFromEnvironment(envDTO);
			return false;
		}

		/// <summary>
		/// Fails when loading was cancelled (null) or no children are present. Also fails, with an
		/// outdated-server message, when the loaded API status says the web version isn't
		/// supported. A missing API status doesn't fail the check.
		/// </summary>
		private bool ValidateConnectedEnv(RestEnvironment newRestEnv, string windowToken)
		{
			if (newRestEnv == null || newRestEnv.Children.IsEmpty())
			{
				return false;
			}

			if (newRestEnv.ApiStatus != null && !newRestEnv.ApiStatus.IsWebVersionSupported())
			{
				var message = GetServerOutdatedMessage(windowToken, newRestEnv.ApiStatus.GetWebVersion());
				_messenger.Send(message);
				return false;
			}

			return true;
		}

		/// <summary>
		/// The five requests start together. Project loading can open the project selection dialog,
		/// so the other requests proceed while the user chooses.
		/// </summary>
		private async Task<RestEnvironment> DoConnectRestEnvironment(EnvironmentDTO envDTO, string windowToken, CancellationToken cancellationToken, bool isEditMode = false)
		{
			var newRestEnv = new RestEnvironment(envDTO);

			var apiStatusTask = GetApiStatusTask(envDTO, cancellationToken);
			var projectsTask = GetProjects(windowToken, newRestEnv, cancellationToken, isEditMode);
			var privilegesTask = _privilegeLookupService.GetUserPrivileges(envDTO);
			var logonUserTask = _apiServiceLookup.GetSessionUser(envDTO, cancellationToken);
			var envConfigTask = GetEnvironmentConfiguration(envDTO, cancellationToken);

			// Task.WhenAll rethrows if any request fails, and Connect catches it; the
			// configuration request can't fail this way because GetEnvironmentConfiguration turns
			// errors into null. After cancellation the results are dropped and null is returned.
			await Task.WhenAll(apiStatusTask, projectsTask, privilegesTask, logonUserTask, envConfigTask);

			if (cancellationToken.IsCancellationRequested)
			{
				return null;
			}

			var logonUser = await logonUserTask;
			newRestEnv.Owner = logonUser;

			var projects = await projectsTask;
			newRestEnv.ReplaceChildren(projects);

			var privileges = await privilegesTask;
			_privilegeLookupService.UpdateProjectPrivileges(privileges, newRestEnv.ConfigurationProject, projects);

			var apiStatus = await apiStatusTask;
			newRestEnv.ApiStatus = apiStatus;
			// A null API status gives a null server version, which GetVersionStatus reports as
			// ServerBehind.
			newRestEnv.IServerVersionStatus = GetVersionStatus(apiStatus?.ServerVersion, _AssemblyHelpers.GetVersion());

			var envConfig = await envConfigTask;
			newRestEnv.MetaDataId = envConfig?.MetaDataId;

			var project = GetPAConfigProject(newRestEnv, envConfig);
			_paManageService.AddPlatformAnalyticsConfigProject(newRestEnv, project);

			return newRestEnv;
		}

		private ServerVersionStatus GetVersionStatus(Version serverVersion, Version appVersion)
		{
			if (serverVersion == null)
			{
				return ServerVersionStatus.ServerBehind;
			}

			// take only major and minor from the server version
			var serverVersionComparableToApp = new Version(serverVersion.Major, serverVersion.Minor, appVersion.Build, appVersion.Revision);

			if (serverVersionComparableToApp > appVersion)
			{
				return ServerVersionStatus.ServerAhead;
			}

			if (serverVersionComparableToApp < appVersion)
			{
				return ServerVersionStatus.ServerBehind;
			}
			return ServerVersionStatus.SameVersion;
		}

		/// <summary>
		/// Any failure, cancellation included, is logged at debug level and becomes null, so a
		/// missing configuration never fails a connect. Callers read null as no PA project and no
		/// metadata id.
		/// </summary>
		private async Task<EnvironmentConfigDTO> GetEnvironmentConfiguration(EnvironmentDTO envDTO, CancellationToken cancelToken = new CancellationToken())
		{
			try
			{
				return await _apiServiceAction.GetEnvironmentConfiguration(envDTO, cancelToken);
			}
			catch (Exception ex)
			{
				_logger.Debug($"Failed to get the environment configuration info for {envDTO.EnvironmentName}.", ex);
				return null;
			}
		}

		/// <summary>
		/// A null configuration gives null. The environment's local Platform Analytics project is
		/// used when its id matches the configured project id and no environment URL is configured.
		/// Otherwise, with both id and URL set, a RestProject carrying only the id is built under a
		/// RestEnvironment carrying only that URL. Any other combination gives null, such as an id
		/// with no URL that doesn't match the local project.
		/// </summary>
		private static RestProject GetPAConfigProject(RestEnvironment newRestEnv, EnvironmentConfigDTO envConfigDTO)
		{
			RestProject project = null;
			if (envConfigDTO != null)
			{
				var defaultPlatformAnalyticsProject = newRestEnv.GetLocalPlatformAnalyticsProject();
				if (defaultPlatformAnalyticsProject != null && defaultPlatformAnalyticsProject.Id == envConfigDTO.PAConfigProjectId && envConfigDTO.PAConfigEnvironmentUrl.IsNullOrEmpty())
				{
					project = defaultPlatformAnalyticsProject;
				}
				else if (!envConfigDTO.PAConfigProjectId.IsNullOrWhiteSpace() && !envConfigDTO.PAConfigEnvironmentUrl.IsNullOrWhiteSpace())
				{
					var env = new RestEnvironment(new EnvironmentDTO() { DossierServerURL = envConfigDTO.PAConfigEnvironmentUrl });
					project = new RestProject(env, new ProjectDTO() { Id = envConfigDTO.PAConfigProjectId });
				}
			}

			return project;
		}

		public async Task<bool> DisconnectFromEnvironment(RestEnvironment environment)
		{
			if (environment == null)
			{
				_logger.Error("Escaped while try to disconnect an null rest environment.");
				return false;
			}

			var envDto = environment.EnvironmentDTO;

			return await DisconnectFromEnvironment(envDto);
		}

        /// <summary>
        /// Order: the status is set to Disconnected first, which applies the credential rules and
        /// broadcasts. Then the cached API status for the URL is dropped, the session closed and
        /// pending connects cancelled, and the Consul disconnect started without waiting. Returns
        /// true for any non-null DTO.
        /// </summary>
        public async Task<bool> DisconnectFromEnvironment(EnvironmentDTO envDto)
        {
            if (envDto == null)
            {
                _logger.Error("Escaped while try to disconnect an null environment.");
                return false;
            }
            await UpdateEnvironmentStatus(envDto, ConnectionStatus.Disconnected);
            CleanApiStatusTask(envDto.DossierServerURL);
            ProcessCloseSession(envDto);
            DisconnectFromConsul(envDto).RunAsyncNoAwait();

            return true;

        }
        /// <summary>
        /// Looks the environment up in the cache by id and disconnects its Consul project. An
        /// environment that is missing from the cache or isn't a RestEnvironment is skipped.
        /// </summary>
        private async Task DisconnectFromConsul(EnvironmentDTO envDto)
        {
            var env = await GetCachedEnvironment(envDto?.Id.ToString()) as RestEnvironment;
            if (env != null)
            {
                var consulProject = env.ConsulProject.ProjectDTO;
                _ConsulActionService.DisconnectConsulConnection(consulProject);
            }
        }

        /// <summary>
        /// Locks the cache dictionary while scanning for the key, as UpdateEnvironmentStatus does.
        /// A missing id gives null.
        /// </summary>
        private async Task<IWorkstationEnvironment> GetCachedEnvironment(string id)
		{
			var envs = await GetEnvironments(ConnectionStatus.Disconnected);
			lock (envs)
			{
				return envs.Where(p => p.Key == id).Select(p => p.Value).FirstOrDefault();
			}
		}

		/// <summary>
		/// Starts every disconnect at once and awaits them together. The result array follows the
		/// input order, and a null entry gives false at its position.
		/// </summary>
		public async Task<bool[]> DisconnectFromEnvironment(List<RestEnvironment> environments)
		{
			if (environments == null)
			{
				throw new ArgumentNullException(nameof(environments));
			}

			List<Task<bool>> taskList = new List<Task<bool>>();

			environments.ForEach(e =>
			{
				taskList.Add(DisconnectFromEnvironment(e));
			});

			return await Task.WhenAll(taskList);
		}

		/// <summary>
		/// Close all sessions upon menu item exit option before closing this workstation app.
		/// </summary>
		/// <returns>
		/// true or false
		/// </returns>
		public async Task<bool> CloseAllSessionsUponExit()
		{
			// Only Connected RestEnvironment entries are closed, concurrently, from a snapshot
			// taken by ToList. With no cache yet the answer is true, and with no connected
			// environments All over an empty set also gives true. Otherwise the result is true
			// only when every response has RestStatus.Success.
			var tasks = CachedEnvironments?.ToList().Where(e => e.Value is RestEnvironment && e.Value.Status == ConnectionStatus.Connected)
				.Select(e => _restService.CloseSession((e.Value as RestEnvironment).EnvironmentDTO));
			if (tasks == null)
			{
				return true;
			}
			var responses = await Task.WhenAll(tasks);
			return responses.All(r => r.Status == RestStatus.Success);
		}

		/// <summary>
		/// Connects all environments concurrently with the same window, so several credential or
		/// project dialogs may be requested at once. Results keep the input order.
		/// </summary>
		public async Task<bool[]> ConnectToEnvironment(List<RestEnvironment> environments, string windowToken = null)
		{
			if (environments == null)
			{
				throw new ArgumentNullException(nameof(environments));
			}

			List<Task<bool>> taskList = new List<Task<bool>>();

			environments.ForEach(e =>
			{
				taskList.Add(ConnectToEnvironment(e, windowToken));
			});

			return await Task.WhenAll(taskList);
		}

		/// <summary>
		/// When the environment already has selected projects, the database is skipped and the
		/// dialog opens with them preselected. An empty choice returns false without replacing the
		/// children. Otherwise privileges are applied, the children replaced, the cache updated and
		/// ChangeProjectSelection broadcast. Errors show a popup and give false.
		/// </summary>
		public async Task<bool> UpdateProjectSelection(string windowToken, RestEnvironment restEnv)
		{
			try
			{
				var projects = await GetProjects(windowToken, restEnv);
				if (projects.IsEmpty())
				{
					return false;
				}

				var privileges = await _privilegeLookupService.GetUserPrivileges(restEnv.EnvironmentDTO);
				_privilegeLookupService.UpdateProjectPrivileges(privileges, restEnv.ConfigurationProject, projects);
				restEnv.ReplaceChildren(projects);
				await UpdateCachedEnvironments(restEnv, EnvironmentAction.ChangeProjectSelection);
				_messenger.Send(new ChangeEnvironmentMessage(restEnv, EnvironmentAction.ChangeProjectSelection));
				return true;
			}
			catch (Exception e)
			{
				MessageBoxHelpers.PopupErrorMessage(e, _constantsService.UpdateProjectSelectionFailed, messenger:_messenger);
                return false;
			}
		}

		/// <summary>
		/// Null arguments throw through EnsureObjectNotNull. The new project gets the user's
		/// privileges and is added to both AllChildren and Children with a change notification. The
		/// environment is then re-cached and broadcast as Update. Nothing is written to the
		/// database here.
		/// </summary>
		public async Task AddNewProjectToEnvironment(RestEnvironment restEnv, ProjectDTO projectDTO)
		{
			restEnv.EnsureObjectNotNull(nameof(restEnv));
			projectDTO.EnsureObjectNotNull(nameof(projectDTO));

			var restProject = new RestProject(restEnv, projectDTO);
			var privileges = await _privilegeLookupService.GetUserPrivileges(restEnv.EnvironmentDTO);
			_privilegeLookupService.UpdateProjectPrivileges(privileges, restEnv.ConfigurationProject, new List<IWorkstationObject> { restProject });

			restEnv.AllChildren.Add(restProject);
			restEnv.Children.Add(restProject);
			restEnv.RaiseChildrenPropertyChanged();

			await UpdateCachedEnvironments(restEnv, EnvironmentAction.Update);
			_messenger.Send(new ChangeEnvironmentMessage(restEnv, EnvironmentAction.Update));
		}

		/// <summary>
		/// Tests without connecting. On success, a copy of the DTO marked Connected is wrapped in a
		/// new RestEnvironment and given every server project as AllChildren, with no selection
		/// dialog. A failed test gives null, with an error box unless the user cancelled. Any
		/// exception also gives null.
		/// </summary>
		public async Task<RestEnvironment> TestConnectionAndLoadProjects(
			RestEnvironment environmentToTest,
			string windowToken,
			bool shouldCloseSession = true,
			CancellationToken cancelToken = new CancellationToken())
		{
			try
			{
				environmentToTest.EnsureObjectNotNull(nameof(environmentToTest));

				var testResult = await TestConnection(environmentToTest, windowToken, cancelToken);
				RestEnvironment newRestEnv = null;
				if (ConnectionTestResultValue.AllTestPassed == testResult?.Status)
				{
					var envDto = new EnvironmentDTO(environmentToTest.EnvironmentDTO)
					{
						Status = ConnectionStatus.Connected
					};

					newRestEnv = new RestEnvironment(envDto);

					var allProjectDataObjects = await GetAllProjects(newRestEnv, windowToken, cancelToken);
					newRestEnv.AllChildren = allProjectDataObjects;
				}
				else if (!string.IsNullOrEmpty(windowToken) &&
					ConnectionTestResultValue.UserCanceledRequest != testResult.Status)
				{
					var messageBox = new CreateMessageBoxMessage(windowToken, testResult.Status.GetConnectionErrorText(_constantsService),
						_constantsService.CONNECTION_ERROR_TITLE, ViewModel.Enums.WorkstationMessageBoxButton.OK,
						System.Windows.MessageBoxImage.Error, ViewModel.Enums.WorkstationMessageBoxResult.None,
						ViewModel.Enums.WorkstationMessageBoxResult.OK);
					messageBox.AdditionalInformation = testResult.ExceptionMessage;
					_messenger.Send(messageBox);
				}
				return newRestEnv;
			}
			catch (Exception ex)
			{
				_logger.Debug("Failed to test connection and load projects", ex);
				return null;
			}
			finally
			{
				// The test session is closed unless the caller asked to keep it or the tested
				// environment was already Connected; in that case the session belongs to the live
				// connection and stays open.
				if (shouldCloseSession && environmentToTest.Status != ConnectionStatus.Connected)
				{
					ProcessCloseSession(environmentToTest.EnvironmentDTO);
				}
			}
		}

		/// <summary>
		/// An already Connected environment passes at once. Username modes with no stored user name
		/// run the dialog loop with remember-me not allowed, and the result records only whether
		/// credentials were obtained. Other cases test the stored settings. Exceptions become a
		/// result from ConnectionTestResult.CreateFromException.
		/// </summary>
		private async Task<ConnectionTestResult> TestConnection(RestEnvironment environmentToTest,
			string windowToken,
			CancellationToken cancelToken = new CancellationToken())
		{
			try
			{
				environmentToTest.EnsureObjectNotNull(nameof(environmentToTest));

				if (environmentToTest.Status == ConnectionStatus.Connected)
				{
					_logger.Debug(m=>m("Escape trying to connect a connected environment({0}).", environmentToTest.Name));
					return new ConnectionTestResult(ConnectionTestResultValue.AllTestPassed, "");
				}

				ConnectionTestResult testResult = null;
				var envDTO = environmentToTest?.EnvironmentDTO;

				if (DoesAuthModeNeedsUserName(envDTO.AuthenticationMode) &&
					string.IsNullOrEmpty(envDTO.UserName))
				{
					EnvironmentDTO newEnvDTO = await GetCredentialsAndTest(envDTO, windowToken, false);
					if (newEnvDTO != null)
					{
						testResult = new ConnectionTestResult(ConnectionTestResultValue.AllTestPassed, "");
					}
					else
					{
						testResult = new ConnectionTestResult(ConnectionTestResultValue.UserCanceledRequest, "User Canceled the request");
					}
				}
				else
				{
					testResult = await _restService.TestEnvironmentSettings(envDTO);
				}
				return testResult;
			}
			catch (Exception ex)
			{
				_logger.Info($"Test connection failed for {environmentToTest?.Name}", ex);
				return ConnectionTestResult.CreateFromException(ex);
			}
		}

		public List<EnvironmentDTO> GetRecentEnvironments()
		{
			// Sorts by DateModified, newest first, keeps at most MAX_NUMBER_OF_RECENT_ENV entries
			// and saves the trimmed list back. Example: with 12 stored entries, the two oldest are
			// dropped from settings for good.
			var result= _currentSettings.RecentEnvironments.OrderByDescending(env => env.DateModified).Take(MAX_NUMBER_OF_RECENT_ENV).ToList();
			_currentSettings.RecentEnvironments = result;
			_currentSettings.Save();
			return result;
		}

		public void ClearRecentEnvironments()
		{
			_currentSettings.RecentEnvironments.Clear();
			_currentSettings.Save();
		}

		/// <summary>
		/// Upper bound used by GetRecentEnvironments; AddToRecent itself doesn't trim.
		/// </summary>
		private readonly int MAX_NUMBER_OF_RECENT_ENV = 10;

		// update or add
		private void AddToRecent(EnvironmentDTO envDtoToAdd)
		{
			// The stored copy gets id 0, so a recent entry carries no database id. Matching is by
			// name, trimmed and lowercased, so "Prod " and "prod" replace each other, and the new
			// entry takes the position of the one it replaces. Settings are saved and then
			// reloaded.
			var environmentDTO = new EnvironmentDTO(envDtoToAdd);
			// user may want to change the settings of recent environment
			environmentDTO.Id = 0;

			var recentEnvs = _currentSettings.RecentEnvironments;
			var name = environmentDTO.EnvironmentName.ToLower().Trim();
			var match = recentEnvs.Find(f => f.EnvironmentName.ToLower().Trim() == name);
			if (match == null)
			{
				recentEnvs.Add(environmentDTO);
			}
			else
			{
				int index = _currentSettings.RecentEnvironments.IndexOf(match);
				_currentSettings.RecentEnvironments[index] = environmentDTO;
			}
			_currentSettings.Save();
			_currentSettings.Reload();
		}

		/// <summary>
		/// Runs the requested action on the cloud service for this one environment, then applies
		/// the state it returns through the cloud status update. An unsupported action is logged as
		/// fatal and returns false. A null environment or DTO throws ArgumentNullException.
		/// </summary>
		public async Task<bool> ManageCloudEnvironmentStatus(CloudEnvironment cloudEnv, CloudEnvironmentAction newStatus)
		{
			if (cloudEnv?.CloudEnvironmentDTO == null)
			{
				throw new ArgumentNullException(nameof(cloudEnv));
			}

			var targetCloudDTOs = new List<CloudEnvironmentDTO>() { cloudEnv.CloudEnvironmentDTO };
			CloudEnvironmentState updatedStatus;
			switch (newStatus)
			{
				case CloudEnvironmentAction.Start:
					updatedStatus = await _cloudService.StartEnvironments(targetCloudDTOs);
					break;
				case CloudEnvironmentAction.Restart:
					updatedStatus = await _cloudService.RestartEnvironments(targetCloudDTOs);
					break;
				case CloudEnvironmentAction.Stop:
					updatedStatus = await _cloudService.StopEnvironments(targetCloudDTOs);
					break;
				case CloudEnvironmentAction.Terminate:
					updatedStatus = await _cloudService.TerminateEnvironments(targetCloudDTOs);
					break;
				default:
					_logger.Fatal($@"Unsupported cloud environment action {newStatus}");
					return false;
			}

			await UpdateEnvironmentStatus(cloudEnv.CloudEnvironmentDTO, updatedStatus);
			return true;
		}

		/// <summary>
		/// Does nothing unless signed in. With isPopError the fetch rethrows and the failure is
		/// shown in a popup. Without it, a failed fetch returns an empty list, which makes every
		/// cached cloud environment look deleted. Either way, a fetch failure signs the user out.
		/// </summary>
		public async Task RefreshCloudEnvironments(bool isPopError = true)
		{
			if (!IsSignedInCloud())
			{
				return;
			}

			try
			{
				var coudEnvs = await GetEnvironmentsFromCloud(isPopError);
				var lastestClouds = coudEnvs;
				var envs = await GetEnvironments(ConnectionStatus.Disconnected);
				var cachedCloudEnvs = envs.Values.Where(p => p is CloudEnvironment);

				// The diff uses deferred queries over the live cache, which Count() evaluates
				// before the cache is replaced at the end. Example: cached {A, B} and fetched {B2,
				// C}, where B2 has B's identity but a different state, gives C as Add, A as Delete
				// and B2 as Update.
				var newCloudEnvs = lastestClouds.Except(cachedCloudEnvs, CloudEnvironmentUniqueComparer);
				if (newCloudEnvs != null && newCloudEnvs.Count() > 0)
				{
					_messenger.Send(new ChangeEnvironmentMessage(newCloudEnvs.Cast<IWorkstationEnvironment>(), EnvironmentAction.Add));
				}

				var deleteCloudEnvs = cachedCloudEnvs.Except(lastestClouds, CloudEnvironmentUniqueComparer);
				if (deleteCloudEnvs != null && deleteCloudEnvs.Count() > 0)
				{
					_messenger.Send(new ChangeEnvironmentMessage(deleteCloudEnvs.Cast<IWorkstationEnvironment>(), EnvironmentAction.Delete));
				}

				// Updates are fetched entries whose identity matches a cached one but which
				// CloudEnvironmentComparer finds different from every cached entry; unchanged
				// entries send nothing.
				var updateCloudEnvs = lastestClouds.Intersect(cachedCloudEnvs, CloudEnvironmentUniqueComparer)
					.Cast<CloudEnvironment>().Except(cachedCloudEnvs.Cast<CloudEnvironment>(), CloudEnvironmentComparer);
				if (updateCloudEnvs != null && updateCloudEnvs.Count() > 0)
				{
					_messenger.Send(new ChangeEnvironmentMessage(updateCloudEnvs, EnvironmentAction.Update));
				}
				await UpdateCachedCloudEnvironments(lastestClouds);
			}
			catch (Exception ex)
			{
				var message = this._constantsService.LOAD_SECURITY_CLOUD_FAILED;
				if (isPopError)
				{
					MessageBoxHelpers.PopupErrorMessage(ex, message, messenger: _messenger);
				}else
				{
					_logger.Error(message, ex);
				}
			}																
		}

		/// <summary>
		/// Both comparers are created on first use and kept for the diffs in
		/// RefreshCloudEnvironments.
		/// </summary>
		private WorkstationObjectUniqueComparer _cloudEnvironmentUniqueComparer;
		private WorkstationObjectUniqueComparer CloudEnvironmentUniqueComparer => _cloudEnvironmentUniqueComparer ?? (_cloudEnvironmentUniqueComparer = new WorkstationObjectUniqueComparer());

		private CloudEnvironmentComparer _cloudEnvironmentComparer;
		private CloudEnvironmentComparer CloudEnvironmentComparer => _cloudEnvironmentComparer ?? (_cloudEnvironmentComparer = new CloudEnvironmentComparer());

		#endregion public methods

		#region public props
		public bool IsSignedInCloud()
		{
			return !string.IsNullOrEmpty(_cloudService.LogonUserName);
		}

		/// <summary>
		/// Set in UpdateEnvironmentStatus once any environment is seen connected, and never cleared
		/// in this class, unlike _isConnected.
		/// </summary>
		private bool _hasConnected = false;

		public bool HasConnected()
		{
			return _hasConnected;
		}

		/// <summary>
		/// Null until the first status change of a cached environment.
		/// </summary>
		public IEnumerable<IWorkstationEnvironment> ConnectedEnvironments { get; private set; } = null;

		private bool _isConnected = false;

		public bool IsConnected()
		{
			return _isConnected;
		}

		#endregion public props

		#region private method
		/*
		 * Here we should do some cache initialization.
		 * 
		 * While logined:
		 * Sign in: retrieve cloud environment from cloud server then build cache base on those two data resources.
		 * Sign out: clear cached cloud environments. (Don't clear cache, we need cached env once more user signed in again.)
		 * 
		 * Section: retrieve cloud environment from cloud server then build cache base on those two data resources.
		 * Get cloud environment: async method that call cloud service to get cloud environments, throw exception in case of failure. 
		 */
		private async Task HandleCloudLogin(CloudEnvironmentAction cloudAction)
		{
			// Sign-in fetches with exceptions enabled; a failure has already triggered sign-out
			// inside GetEnvironmentsFromCloud, so here it is only reported. Sign-out removes
			// cached cloud environments only when the cache exists, so no load is started just to
			// empty it.
			switch (cloudAction)
			{
				case CloudEnvironmentAction.SignIn:
					try
					{
						var cloudEnvironments = await GetEnvironmentsFromCloud(true);
						if (cloudEnvironments.Count() > 0)
						{
							await UpdateCachedCloudEnvironments(cloudEnvironments);
							_messenger.Send(new ChangeEnvironmentMessage(cloudEnvironments, EnvironmentAction.Add));
						}
					}
					catch (Exception ex)
					{
						_logger.Info($"Try to load cloud environments but failed while {_cloudService.LogonUserName} has signed in. So force user to sign out.");
						var message = this._constantsService.LOAD_SECURITY_CLOUD_FAILED;
						MessageBoxHelpers.PopupErrorMessage(ex, message, messenger: _messenger);
					}
					break;
				case CloudEnvironmentAction.SignOut:
					if (CachedEnvironments != null)
					{
						var existCloudEnvironments = CachedEnvironments.Values.Where(p => p is CloudEnvironment);
						await CleanCloudEnvironments(existCloudEnvironments);
					}
					break;
			}
		}

		/// <summary>
		/// ToList snapshots the cloud entries for the Delete message because the query reads the
		/// live cache, which UpdateCachedCloudEnvironments(null) then strips of its cloud entries.
		/// </summary>
		private async Task CleanCloudEnvironments(IEnumerable<IWorkstationEnvironment> existCloudEnvironments)
		{
			if (existCloudEnvironments?.Count() > 0)
			{
				_messenger.Send(new ChangeEnvironmentMessage(existCloudEnvironments.ToList(), EnvironmentAction.Delete));
			}
			await UpdateCachedCloudEnvironments(null);
		}

		/// <summary>
		/// Replaces rather than merges: all cloud entries are removed before the new ones are
		/// added, keyed by Id. When the cache is null, a fresh load supplies the saved environments
		/// first.
		/// </summary>
		private async Task UpdateCachedCloudEnvironments(IEnumerable<IWorkstationEnvironment> cloudEnvironments)
		{
			if (CachedEnvironments == null)
			{
				CachedEnvironments = await LoadEnvironments(ConnectionStatus.Disconnected);
			}
			else
			{
				CachedEnvironments.RemoveAllSync(p => p.Value is CloudEnvironment);
			}
			CachedEnvironments.AddRangeSync(cloudEnvironments?.ToDictionary(p=>p.Id));
		}

		/// <summary>
		/// Finds the cached cloud environment by DTO id and changes nothing if the DTO or the
		/// cached copy already has the new state. A real change replaces the cache entry with a new
		/// CloudEnvironment and broadcasts Update. An uncached environment is logged as fatal, with
		/// the new state still written to the DTO.
		/// </summary>
		private async Task UpdateEnvironmentStatus(CloudEnvironmentDTO envDto, CloudEnvironmentState newStatus)
		{
			var envs = await GetEnvironments(ConnectionStatus.Disconnected);
			var cachedEnv = envs.Values.FirstOrDefault(p => p is CloudEnvironment && (p as CloudEnvironment)?.CloudEnvironmentDTO.Id == envDto.Id) as CloudEnvironment;
			if (envDto.EnvironmentState != newStatus && (cachedEnv == null || cachedEnv.EnvironmentState != newStatus))
			{
				envDto.EnvironmentState = newStatus;
				if (cachedEnv != null)
				{
					var cloudEnv = new CloudEnvironment(envDto);
					var action = EnvironmentAction.Update;
					await UpdateCachedEnvironments(cloudEnv, action);
					_messenger.Send(new ChangeEnvironmentMessage(cloudEnv, action));
				}
				else
				{
					_logger.Fatal($@"We should not update cloud environment which isn't cached.");
				}
			}
		}

		/// <summary>
		/// Wraps every server project without prompting; any error, a null environment included, is
		/// logged and gives null.
		/// </summary>
		private async Task<List<RestProject>> GetAllProjects(RestEnvironment restEnv, string windowToken, CancellationToken cancelToken = new CancellationToken())
		{
			try
			{
				restEnv.EnsureObjectNotNull(nameof(restEnv));
				var envDto = restEnv.EnvironmentDTO;
				var DTOProjects = await _apiServiceLookup.GetProjects(envDto);
				return DTOProjects.Select(proj => new RestProject(restEnv, proj)).ToList();
			}
			catch (Exception e)
			{
				_logger.Info($"Failed to get projects for {restEnv?.Name}.", e);
				return null;
			}
		}

		/// <summary>
		/// Same callback-to-task bridge as the credential dialogs. The await lasts until the
		/// selection window calls back, and isEditMode is passed as IsEditingEnv.
		/// </summary>
		private async Task<List<ProjectDTO>> PromptForProjects(EnvironmentDTO envDto,
			List<ProjectDTO> availableProjects,
			List<ProjectDTO> currentProjects,
			string windowToken, bool isEditMode = false)
		{
			TaskCompletionSource<List<ProjectDTO>> callBackTask = new TaskCompletionSource<List<ProjectDTO>>();

			var loadProjectSelectionMessage =
				new CreateProjectSelectionWindowMessage(windowToken, projects => callBackTask.TrySetResult(projects),
					envDto, availableProjects, currentProjects)
				{
					IsEditingEnv = isEditMode
				};
			_messenger.Send(loadProjectSelectionMessage);

			var chosenProjects = await callBackTask.Task;
			return chosenProjects;
		}

		/// <summary>
		/// Sets AllChildren to every server project, then decides the selection. With no current
		/// selection, saved projects still on the server are reused directly when adding, or become
		/// the dialog's preselection when editing. Otherwise, or when nothing saved matches, the
		/// selection dialog opens.
		/// </summary>
		private async Task<List<IWorkstationObject>> GetProjects(string windowToken, RestEnvironment restEnv,
			CancellationToken cancelToken = new CancellationToken(), bool isEditMode = false)
		{
			List<IWorkstationObject> projectDataObjects = new List<IWorkstationObject>();
			List<RestProject> allProjectDataObjects = new List<RestProject>();

			try
			{
				var envDto = restEnv.EnvironmentDTO;
				var projects = await _apiServiceLookup.GetProjects(envDto, cancelToken);

				if (projects.Count > 0)
				{
					projects.ForEach(project =>
					{
						var restProject = new RestProject(restEnv, project);
						allProjectDataObjects.Add(restProject);
					});
				}

				// AllChildren is replaced before the dialog opens, even if the selection is later
				// cancelled or fails.
				restEnv.AllChildren = allProjectDataObjects;

				//This is the part that recalls previously selected project or prompt user to select if
				//it's the fresh connection
				var currentProjects =
					restEnv.ChildrenContainers.Where(p => p is RestProject).Select(p => ((RestProject)p).ProjectDTO)
						.ToList();
				if (currentProjects.IsEmpty()) // new connection
				{
					projectDataObjects = await GetProjectsFromDb(restEnv, envDto, projects);
					if (!isEditMode)
					{
                        // If this is add env and saved projects in DB is not empty, well, use it.
						if (projectDataObjects.Any())
						{
							return projectDataObjects;
						}
                    }
                    else
					{
                        // If this is edit env, saved projects in DB must align with environment selection, and mark current selected projects instill selectable at later project prompt.
                        projectDataObjects.ForEach(x => currentProjects.Add((x as RestProject)?.ProjectDTO));
						projectDataObjects.Clear();
					}
				}

				// A non-empty choice replaces the saved projects: the environment's saved list is
				// deleted, and each chosen project is written back only if ShouldRememberProjects
				// is set. An empty choice adds nothing to the result.
				var selectedProjects = await PromptForProjects(envDto, projects, currentProjects, windowToken, isEditMode);
				if (!selectedProjects.IsEmpty())
				{
					await _dbService.DeleteProjects(envDto);
					selectedProjects.ForEach(project =>
					{
						if (envDto.ShouldRememberProjects)
						{
							_dbService.UpsertProjectDTO(envDto, project);
						}
						projectDataObjects.Add(new RestProject(restEnv, project));
					});
				}

			}
			catch (WorkstationWebException ex)
			{
				// A resource-not-found error shows the not-supported-server message and returns
				// the projects collected so far. Other web errors, and all other exceptions after
				// logging, are rethrown to the caller.
				if (ex.RestCode == RestErrorConstants.ERR_RESOURCE_NOT_FOUND)
				{
					MessageBoxHelpers.PopupErrorMessage(ex, _constantsService.CONNECTION_NOT_SUPPORTED_REST_SERVER);
				}
				else
				{
					throw;
				}
			}
			catch (Exception e)
			{
				_logger.ErrorFormat(@"Load projects from env({0}) failed. {1}", restEnv?.ToString(), e);
				throw;
			}

			return projectDataObjects;
		}

		/// <summary>
		/// Any saved project turns on ShouldRememberProjects, so a later reselection is saved
		/// again. Only saved projects that List.Contains finds among the server's current projects
		/// are returned.
		/// </summary>
		private async Task<List<IWorkstationObject>> GetProjectsFromDb(RestEnvironment restEnv, EnvironmentDTO envDto,
			List<ProjectDTO> projects)
		{
			List<IWorkstationObject> projectDataObjects = new List<IWorkstationObject>();
			var prevSavedProjects = await _dbService.GetProjects(envDto);
			if (!prevSavedProjects.IsEmpty())
			{
				envDto.ShouldRememberProjects = true;
				prevSavedProjects.ForEach(project =>
				{
					if (projects.Contains(project))
					{
						var restProject = new RestProject(restEnv, project);
						projectDataObjects.Add(restProject);
					}
				});
			}
			return projectDataObjects;
		}
		#endregion private method
	}
}
