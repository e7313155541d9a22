/*
 * Declares one awaitable send for a RestEnvironment. The CancellationToken defaults to
 * CancellationToken.None, so a caller that passes nothing cannot cancel the send.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading.Tasks;
using Workstation.Model.Domain.RestServer;
using System.Threading;

namespace Workstation.ViewModel.Services
{
    public interface ISendDiagnosticsService
    {
        /// <summary>
        /// Send diagnostics for target environment
        /// </summary>
        /// <param name="paEnv">target environment</param>
        /// <returns>Task</returns>       
        Task SendDiagnostics(RestEnvironment paEnv, CancellationToken cancellationToken = default(CancellationToken));
    }
}
