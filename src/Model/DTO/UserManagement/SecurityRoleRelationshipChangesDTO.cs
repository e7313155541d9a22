/*
 * Collects, per project, the member ids to add to and remove from a security role, and serializes
 * them as "Add" and "Remove" operations on "/members". The public add, remove and update calls
 * validate the ids and accumulate them in two dictionaries keyed by project id.
 * GenerateChangesJson checks that something was recorded and then emits one entry per project,
 * with all additions before all removals. Adding and removing the same member keeps both
 * operations; neither cancels the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Workstation.Model.Enums;
using Workstation.Utils;
using static Workstation.Utils.Constants;

namespace Workstation.Model.DTO.UserManagement
{
    public class SecurityRoleRelationshipChangesDTO
    {
        /// <summary>
        /// Action-to-operation names; an action missing here is rejected by EnsureChangeIsValid.
        /// </summary>
        private static Dictionary<SecurityRoleUpdateAction, string> opDefinitions = new Dictionary<SecurityRoleUpdateAction, string>
        {
            {
                SecurityRoleUpdateAction.AddMember, "Add"
            },
            {
                SecurityRoleUpdateAction.RemoveMember, "Remove"
            }
        };

        /// <summary>
        /// Both actions target the same "/members" path.
        /// </summary>
        private static Dictionary<SecurityRoleUpdateAction, string> pathDefinitions = new Dictionary<SecurityRoleUpdateAction, string>
        {
            {
                SecurityRoleUpdateAction.AddMember, "/members"
            },
            {
                SecurityRoleUpdateAction.RemoveMember, "/members"
            }
        };

        /// <summary>
        /// Project id mapped to its distinct member ids, kept in the order they were first added.
        /// </summary>
        private Dictionary<string, List<string>> _addedMembers = new Dictionary<string, List<string>>();
        private Dictionary<string, List<string>> _removedMembers = new Dictionary<string, List<string>>();

        /// <summary>
        /// Throws ArgumentException for a null, empty or whitespace project or member id before
        /// anything is stored.
        /// </summary>
        public void AddMember(string projectId, string memberId) 
        {
            EnsureValidID(projectId, "projectId");
            EnsureValidID(memberId, "memberId");
            AddOrUpdateMember(projectId, memberId, _addedMembers);
        }

        public void RemoveMember(string projectId, string memberId) 
        {
            EnsureValidID(projectId, "projectId");
            EnsureValidID(memberId, "memberId");
            AddOrUpdateMember(projectId, memberId, _removedMembers);
        }

        /// <summary>
        /// Enum values other than AddMember and RemoveMember are ignored without error.
        /// </summary>
        public void UpdateMember(string projectId, string memberId, SecurityRoleUpdateAction updateAction) 
        {
            switch (updateAction) {
                case SecurityRoleUpdateAction.AddMember:
                    AddMember(projectId, memberId);
                    break;
                case SecurityRoleUpdateAction.RemoveMember:
                    RemoveMember(projectId, memberId);
                    break;
            }
        }

        /// <summary>
        /// Produces {"value":[...]} with one entry for each project that has additions, then one
        /// for each project that has removals.
        /// </summary>
        public string GenerateChangesJson() 
        {
            // Throws when neither dictionary holds any project.
            EnsureListIsValid();
            var operations = new List<object>();
            foreach (var change in _addedMembers)
            {
                operations.Add(CreateChangeEntry(SecurityRoleUpdateAction.AddMember, change));
            }

            foreach (var change in _removedMembers)
            {
                operations.Add(CreateChangeEntry(SecurityRoleUpdateAction.RemoveMember, change));
            }

            var payload = new {value = operations.ToArray()};
            return JsonConvert.SerializeObject( payload );
        }

        private void EnsureValidID(string id, string propertyName) {
            if (string.IsNullOrWhiteSpace(id)) 
            {
                throw new ArgumentException(INVALID_ID_PROVIDED, propertyName);
            }
        }

        /// <summary>
        /// A member already listed for the project is not added again; e.g. adding (p1,u1) twice
        /// and then (p1,u2) gives p1 → [u1, u2], compared case-sensitively.
        /// </summary>
        private void AddOrUpdateMember(string projectId, string userId, Dictionary<string, List<string>> projectMembers) {
            if (projectMembers.ContainsKey(projectId))
            {
                var members = projectMembers[projectId];
                if (!members.Contains(userId))
                {
                    members.Add(userId);
                }
            }
            else
            {
                projectMembers.Add(projectId, new List<string> { userId });
            }
        }
        /// <summary>
        /// Turns one project's entry into an object such as {projectId:"p1", userIds:["u1","u2"]}.
        /// </summary>
        private object DecodeProjectMemberMap(KeyValuePair<string, List<string>> projectMemberMap)
        {
            var userIds = projectMemberMap.Value;
            return new { projectId = projectMemberMap.Key, userIds = userIds.ToArray() };
        }

        private object CreateChangeEntry(SecurityRoleUpdateAction action, KeyValuePair<string, List<string>> change)
        {
            EnsureChangeIsValid(action, change);
            // For example
            // {"op":"Add","path":"/members","value":{"projectId":"p1","userIds":["u1","u2"]}}.
            return new { op = opDefinitions[action], path = pathDefinitions[action], value =  DecodeProjectMemberMap(change) };
        }

        private void EnsureListIsValid() {
            if (_addedMembers == null && _removedMembers == null) 
            {
                throw new ArgumentException(INVALID_LIST_PROVIDED);
            }

            // Throws when both collections are empty.
            if (_addedMembers?.Count == 0 && _removedMembers?.Count == 0) 
            {
                throw new ArgumentException(INVALID_LIST_PROVIDED);
            }
        }

        /// <summary>
        /// Checks every entry again before it is serialized: the action must be known, the project
        /// id must not be blank, and at least one member id must not be blank.
        /// </summary>
        private void EnsureChangeIsValid( SecurityRoleUpdateAction action, KeyValuePair<string, List<string>> change)
        {
            if (!opDefinitions.ContainsKey(action) || !pathDefinitions.ContainsKey(action))
            {
                throw new ArgumentException(INVALID_ACTION_PROVIDED, nameof(action));
            }

            if (change.Key.IsNullOrWhiteSpace()) 
            {
                throw new ArgumentException(INVALID_ID_PROVIDED, "projectId");
            }

            var userIds = change.Value;
            if (userIds == null || userIds.Count(id => !string.IsNullOrWhiteSpace(id)) == 0)
            {
                throw new ArgumentException(INVALID_ID_PROVIDED, nameof(userIds));
            }
        }
    }
}
