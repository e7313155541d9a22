/*
 * Caches one SSH login result per Consul topology node, keyed by the node's UniqueId, and asks the
 * user for credentials through a messenger dialog when a node has no entry. A second dictionary
 * records which node keys were cached under each environment id. When a ChangeEnvironmentMessage
 * arrives, every token belonging to the environments it carries is dropped. GetSSHToken checks the
 * cache first; on a miss it sends CreateTopologySSHLoginDialogMessage, awaits the dialog's
 * callback and stores any non-null result through AddSSHToken. Writes lock the dictionary they
 * change, and ResetSSHToken takes the index lock before the token lock.
 */
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Consul;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Consul;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel.Services;

namespace Workstation.Model.Services.Consul
{
    public class ConsulSSHManageService : IConsulSSHManageService
    {
        private readonly ILocalizedConstantsService _localizedConstantsService;
        private readonly IMessenger _messenger;
        /// <summary>
        /// Login result per topology node, keyed by the node's UniqueId; GetSSHToken returns an
        /// entry from here before it would show any dialog.
        /// </summary>
        private Dictionary<string, ConsulSSHDTO> _sshDictionary = new Dictionary<string, ConsulSSHDTO>();
        /// <summary>
        /// Maps an environment id to the node keys cached under it; AddSSHToken fills it and
        /// ResetSSHToken empties it. AddSSHToken appends without checking, so re-adding a node
        /// lists its key twice, which removal by membership tolerates.
        /// </summary>
        private Dictionary<int, List<string>> _environmentIndexDictionary = new Dictionary<int, List<string>>();

        public ConsulSSHManageService(ILocalizedConstantsService localizedConstantsService, IMessenger messenger)
        {
            _localizedConstantsService = localizedConstantsService;
            _messenger = messenger;
            // Register to discover when the environment changes, in order to reset the SSH token
            _messenger.Register<ChangeEnvironmentMessage>(this, HandleEnvironmentChanged);
        }

        private void HandleEnvironmentChanged(ChangeEnvironmentMessage changeEnvMsg)
        {
            if (changeEnvMsg.WorkstationEnvironments == null)
                return;

            // Every environment in the message is reset, whatever the change type; entries that
            // are not RestEnvironment are skipped.
            changeEnvMsg.WorkstationEnvironments.ForEach(e =>
            {
                if (e.Value is RestEnvironment)
                {
                    var envDTO = (e.Value as RestEnvironment).EnvironmentDTO;
                    ResetSSHToken(envDTO);
                }
            });
        }

        private void ResetSSHToken(EnvironmentDTO envDTO)
        {
            if (envDTO == null)
                throw new ArgumentNullException("envDTO", _localizedConstantsService.INVALID_VALUE_PROVIDED);

            //We need a copy over this value NOT to be overwritten by the param
            var envId = envDTO.Id;

            lock (_environmentIndexDictionary)
            {
                if (_environmentIndexDictionary.ContainsKey(envId))
                {
                    var cachedTokenKeys = _environmentIndexDictionary[envId];
                    lock (_sshDictionary)
                    {
                        // Removes every token whose key was recorded for this environment, then
                        // drops the index entry so that a later AddSSHToken starts a fresh list.
                        _sshDictionary.RemoveAllSync(s => cachedTokenKeys.Contains(s.Key));
                    }
                    _environmentIndexDictionary.Remove(envId);
                }
            }
        }

        public void RemoveSSHToken(ConsulTopologyNode topologyNode)
        {
            //Topology project cannot be null, the user cannot have any connections, so no SSH tokens inserted.
            var cacheTokenKey = topologyNode?.UniqueId;

            if (string.IsNullOrWhiteSpace(cacheTokenKey))
                throw new ArgumentNullException("topologyNode", _localizedConstantsService.INVALID_VALUE_PROVIDED);

            lock (_sshDictionary)
            {
                _sshDictionary.Remove(cacheTokenKey);
            }
        }

        public async Task<ConsulSSHDTO> GetSSHToken(ConsulTopologyNode topologyNode, string previousLoginName = null)
        {
            var cacheTokenKey = topologyNode?.UniqueId;
            if (string.IsNullOrWhiteSpace(cacheTokenKey))
                throw new ArgumentNullException("topologyNode", _localizedConstantsService.INVALID_VALUE_PROVIDED);

            // A hit returns the cached value without prompting, even when a different
            // previousLoginName is passed.
            if (_sshDictionary.ContainsKey(cacheTokenKey))
            {
                return _sshDictionary[cacheTokenKey];
            }

            var sshDTO = await GetLoginAuthentication(topologyNode, previousLoginName);
            // A null result is returned but not cached, so the next call for this node prompts
            // again.
            if (sshDTO != null)
                AddSSHToken(topologyNode, sshDTO);

            return sshDTO;
        }

        private async Task<ConsulSSHDTO> GetLoginAuthentication(ConsulTopologyNode topologyNode, string previousLoginName)
        {
            // Turns the dialog's callback into an awaitable task; TrySetResult ignores any
            // callback after the first instead of throwing.
            var callBackTask = new TaskCompletionSource<ConsulSSHDTO>();

            var message = new CreateTopologySSHLoginDialogMessage(sshDTO =>
            {
                callBackTask.TrySetResult(sshDTO);
            }, topologyNode)
            {
                PreviousLoginName = previousLoginName,
                DescriptionText = _localizedConstantsService.ConsulSSHLoginDialogMessage,
                DetailDescriptionText = string.Format(_localizedConstantsService.ConsulSSHLoginDialogDetailMessage, topologyNode.Name, topologyNode.Address),
                Title = _localizedConstantsService.ConsulSSHLoginDialogTitle,
                CustomizedOKButtonText = _localizedConstantsService.ConsulSSHLoginOKButtonText,
                AllowEmptyPassword = false //User name/password
            };
            _messenger.Send(message);

            // Completes only when the dialog invokes its callback; sending the message does not
            // itself supply a result.
            return await callBackTask.Task;
        }

        public bool IsSSHTokenCached(ConsulTopologyNode topologyNode)
        {
            var cacheTokenKey = topologyNode?.UniqueId;
            if (string.IsNullOrWhiteSpace(cacheTokenKey))
                return false;

            return _sshDictionary.ContainsKey(cacheTokenKey);
        }

        public void AddSSHToken(ConsulTopologyNode topologyNode, ConsulSSHDTO sshDTO)
        {
            var cacheTokenKey = topologyNode?.UniqueId;

            //Topology project cannot be null, the user cannot have any connections, so no SSH tokens inserted.
            if (string.IsNullOrWhiteSpace(cacheTokenKey))
                throw new ArgumentNullException("topologyNode", _localizedConstantsService.INVALID_VALUE_PROVIDED);

            // The environment is checked before anything is cached, so every stored token also
            // gets an index entry that ResetSSHToken can find.
            var envDTO = topologyNode.ConsulProject?.EnvironmentDTO;
            if (envDTO == null)
                throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED, "envDTO");


            lock (_sshDictionary)
            {
                // Indexer assignment replaces an existing token for the same node instead of
                // throwing.
                _sshDictionary[cacheTokenKey] = sshDTO;
            }

            var envId = envDTO.Id;

            lock (_environmentIndexDictionary)
            {
                if (_environmentIndexDictionary.ContainsKey(envId))
                {
                    _environmentIndexDictionary[envId].Add(cacheTokenKey);
                }
                else
                {
                    _environmentIndexDictionary[envId] = new List<string> { cacheTokenKey };
                }
            }
        }
    }
}
