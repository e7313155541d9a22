using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Workstation.Model.Domain;
using Workstation.Model.DTO;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO.Consul;
using Workstation.Model.Enums;
using Workstation.Model.Services.Rest;
using IWorkstationConnection = Workstation.Model.Domain.IWorkstationEnvironment;
using Workstation.Model.Domain.Cloud;

namespace Workstation.ViewModel.Services
{
    /// <summary>
    /// Keeps saved environments, their connections, projects and cloud status.
    /// </summary>
    public interface IEnvironmentService
    {
        /// <summary>
        /// Parses a file content and returns a connection object as a result
        /// </summary>
        /// <param name="uri">File URI</param>
        /// <returns></returns>
        EnvironmentDTO GetEnvironmentFromFile(Uri uri);

        /// <summary>
        /// Gets list of available environments
        /// </summary>
        /// <param name="defaultStatus">Default environment's status</param>
        /// <returns></returns>
        Task<IReadOnlyDictionary<string, IWorkstationEnvironment>> GetEnvironments(ConnectionStatus defaultStatus = ConnectionStatus.Disconnected);

        /// <summary>
        /// Search for environment by Auth Project Id
        /// </summary>
        /// <param name="uniqueId"></param>
        /// <returns></returns>
        Task<IWorkstationEnvironment> GetEnvironment(string uniqueId);

        /// <summary>
        /// Gets Environment for the object source
        /// </summary>
        /// <returns></returns>
        Task<IWorkstationEnvironment> GetEnvironmentByUrl(string dossierUrl);

        /// <summary>
        /// Saves the environment settings.
        /// </summary>
        /// <param name="env">The env.</param>
        /// <returns></returns>
        Task<EnvironmentDTO> SaveEnvironmentSettings(EnvironmentDTO env);

        /// <summary>
        /// Disconnects from the environment with given parameters
        /// </summary>
        /// <param name="env">Environment object</param>
        /// <returns></returns>
        Task<bool> DisconnectFromEnvironment(EnvironmentDTO env);

        /// <summary>
        /// Disconnects from the environment.
        /// </summary>
        /// <param name="environment">The environment.</param>
        /// <returns></returns>
        Task<bool> DisconnectFromEnvironment(RestEnvironment environment);

        /// <summary>
        /// Disconnects from all.
        /// </summary>
        /// <returns></returns>
        Task<bool> CloseAllSessionsUponExit();

        /// <summary>
        /// Verifies if no other env has the same name and same connection parameters
        /// </summary>
        /// <param name="env">Environment object</param>
        /// <returns>true if it's ok or IsEditMode is true, false otherwise</returns>
        Task<bool> IsUniqueInDatabase(EnvironmentDTO env);

        /// <summary>
        /// Checks if env exists in the database
        /// </summary>
        /// <param name="env"></param>
        /// <returns></returns>
        Task<bool> Exists(EnvironmentDTO env);


        /// <summary>
        /// Tests the connection, saves it to configuration and creates a rest env in Workstation
        /// </summary>
        /// <param name="restEnvironment">Connection datasource</param>
        /// <param name="consulProject">Consul project configuration</param>
        /// <param name="cancellationToken">Cancel button pressed</param>
        /// <returns>Connection test result</returns>
        Task<ConnectionTestResult> TestAndSaveConsulConnection(RestEnvironment restEnvironment, ConsulProjectDTO consulProject, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Connect  to environment
        /// </summary>
        /// <param name="environmentToConnect">Environment dataObject to connect</param>
        /// <param name="windowToken">Window where we launched the connection</param>
        /// <returns></returns>
        Task<bool> ConnectToEnvironment(RestEnvironment environmentToConnect,string windowToken);

        /// <summary>
        /// Disconnects from environments.
        /// </summary>
        /// <param name="environments">The environments to disconnect.</param>
        /// <returns> The list of the result of the disconnection for each environment</returns>
        Task<bool[]> DisconnectFromEnvironment(List<RestEnvironment> environments);

        /// <summary>
        /// Update the current project of the environment
        /// </summary>
        /// <param name="windowToken">The window that calls the update.</param>
        /// <param name="environment">The environment object.</param>
        /// <returns> The result of the operation</returns>
        Task<bool> UpdateProjectSelection(string windowToken, RestEnvironment environment);


        /// <summary>
        /// Adds the new project to environment and needs a connection to works
        /// </summary>
        /// <returns></returns>
        /// <param name="restEnv">The REST environment.</param>
        /// <param name="projectDTO">The project whose to be added.</param>
        Task AddNewProjectToEnvironment(RestEnvironment restEnv, ProjectDTO projectDTO);

        /// <summary>
        /// Tests the and save environment.
        /// </summary>
        /// <param name="environments">The environments - the first one is to be tested (it's the new env) the second one is the connected one.</param>
        /// <param name="windowToken">current window token</param>
        /// <param name="isEditMode">If the environment is edit mode</param>
        /// <returns></returns>
        Task<bool> TestAndSaveEnvironment(EnvironmentDTO environments, string windowToken, bool isEditMode = false);


        /// <summary>
        /// Connects  to environment
        /// </summary>
        /// <param name="environments">List of environments</param>
        /// <param name="windowToken">Window where we launched the connection</param>
        /// <returns></returns>
        Task<bool[]> ConnectToEnvironment(List<RestEnvironment> environments, string windowToken = null);

        /// <summary>
        /// Removes a server environment; it is the counterpart of the EnvironmentDTO overload
        /// below.
        /// </summary>
        Task RemoveEnvironment(RestEnvironment env);

        /// <summary>
        /// Removes the environment by calling the rest svc if it's connected.
        /// </summary>
        /// <param name="envDto">The environment data transfer object.</param>
        /// <returns> </returns>
        Task RemoveEnvironment(EnvironmentDTO envDto);

        /// <summary>
        /// Test connection the specified host.
        /// </summary>
        /// <param name="environmentToTest">Rest Environment to test.</param>
        /// <param name="windowToken">current window token id</param>
        /// <param name="shouldCloseSession">Close the session opened only for populating projects. Is true by default</param>
        /// <param name="cancelToken">The cancel token.</param>
        /// <returns>
        /// The list of projects for the given host.
        /// </returns>
        Task<RestEnvironment> TestConnectionAndLoadProjects(RestEnvironment environmentToTest, string windowToken, bool shouldCloseSession = true, CancellationToken cancelToken = default(CancellationToken));


        /// <summary>
        /// Gets the recent environments.
        /// </summary>
        /// <returns></returns>
        List<EnvironmentDTO> GetRecentEnvironments();


        /// <summary>
        /// Clears the recent environments and keeps only the current ones
        /// </summary>
        void ClearRecentEnvironments();


        /// <summary>
        /// Manages the cloud environment status. Gets environment's project strategy ("Enabled" or "Disabled") and enables or disables the project
        /// </summary>
        /// <param name="cloudEnv">Cloud environment to manage</param>
        /// <param name="newStatus">New status of all cloud environment projects</param>
        /// <returns>Completion Task</returns>
        Task<bool> ManageCloudEnvironmentStatus(CloudEnvironment cloudEnv, CloudEnvironmentAction newStatus);


        /// <summary>
        /// Refreshes the cloud environments for the current user token
        /// </summary>
        /// <returns>Task</returns>
        Task RefreshCloudEnvironments(bool isPopError = true);

        /// <summary>
        /// Determines whether [is signed in to Insight].
        /// </summary>
        /// <returns></returns>
        bool IsSignedInCloud();


        /// <summary>
        /// Determines whether this instance [have connected] has environments.
        /// </summary>
        /// <returns></returns>
        bool HasConnected();

        /// <summary>
        /// Determines whether this instance is connected to any servers.
        /// </summary>
        /// <returns></returns>
        bool IsConnected();

        /// <summary>
        /// Gets the connected environments count.
        /// </summary>
        /// <returns></returns>
        Task<int> GetConnectedEnvironmentsCount();

        /// <summary>
        /// Get list of connected environments
        /// </summary>
        IEnumerable<IWorkstationConnection> ConnectedEnvironments { get; }

        /// <summary>
        /// Gets the Server Outdated above MAX and within BUFFER of MAX
        /// </summary>
        /// <param name="serverUrl"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<string> GetServerOutdatedMessage(string serverUrl, CancellationToken cancellationToken = default(CancellationToken));
    }
}
