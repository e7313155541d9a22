/*
 * Declares generic Consul HTTP calls that deserialize responses to the type argument, plus closing
 * a project's session and testing its connection. Each call takes the environment, the project, a
 * required token and path values that fill the URL.
 */
using System.Threading;
using System.Threading.Tasks;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Consul;
using System.Collections.Specialized;
using System.Net.Http;
using Workstation.Model.Services.Rest;

namespace Workstation.Model.Services
{
    public interface IConsulService
    {
        /// <summary>
        /// pathValues is a params array after a required token, so callers must pass a token before
        /// any path values.
        /// </summary>
        Task<DTOObject> GetAsync<DTOObject>(string url, EnvironmentDTO env, ConsulProjectDTO project, 
            NameValueCollection queryStringParameters, CancellationToken cancelToken, params object[] pathValues);

        /// <summary>
        /// The request body arrives already serialized as a JSON string.
        /// </summary>
        Task<DTOObject> PostAsync<DTOObject>(string url, EnvironmentDTO env, ConsulProjectDTO project,
            string serializedJson, CancellationToken cancelToken, params object[] pathValues);

        /// <summary>
        /// Synchronous, and takes only the project.
        /// </summary>
        void CloseSession(ConsulProjectDTO project);

        Task<ConnectionTestResult> TestConnection(EnvironmentDTO env,
            ConsulProjectDTO project, 
            CancellationToken cancellationToken = default(CancellationToken));
    }
}
