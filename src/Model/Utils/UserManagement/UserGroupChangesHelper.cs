/*
 * Collects pending edits to a user group, keyed by update action, and serializes them as a JSON
 * object whose changes array holds op/path/value entries. Add overloads for string, List<string>
 * and List<int> reject a null value or an undefined action and store the value, overwriting any
 * earlier one for that action. GenerateChangesJson throws if nothing is pending, then checks each
 * entry against static tables of operation, path and required type before building its entry. The
 * query properties read the same map to report member, membership and definition edits.
 */
using Workstation.Model.Enums;
using Workstation.ViewModel.Services;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Workstation.Model.Utils.UserManagement
{
    /// <summary>
    /// Acts a middle layer between a ViewModel and the actual user group object. It simplifies changes tracking for
    /// purposes of partial user update.
    /// </summary>
    public class UserGroupChangesHelper
    {
        /// <summary>
        /// Operation emitted as op; each add/remove pair shares one path below and differs only
        /// here.
        /// </summary>
        private static Dictionary<UserGroupUpdateAction, string> opDefinitions = new Dictionary<UserGroupUpdateAction, string>()
        {
            { UserGroupUpdateAction.ReplaceName, "replace" },
            { UserGroupUpdateAction.ReplaceDescription, "replace" },
            { UserGroupUpdateAction.AddMembership, "add" },
            { UserGroupUpdateAction.RemoveMembership, "remove" },
            { UserGroupUpdateAction.AddMember, "add" },
            { UserGroupUpdateAction.RemoveMember, "remove" },
            { UserGroupUpdateAction.AddPrivilege, "add" },
            { UserGroupUpdateAction.RemovePrivilege, "remove" }
        };

        /// <summary>
        /// Target paths; an action must appear in all three tables or EnsureChangeIsValid rejects
        /// it.
        /// </summary>
        private static Dictionary<UserGroupUpdateAction, string> pathDefinitions = new Dictionary<UserGroupUpdateAction, string>()
        {
            { UserGroupUpdateAction.ReplaceName, "/name" },
            { UserGroupUpdateAction.ReplaceDescription, "/description" },
            { UserGroupUpdateAction.AddMembership, "/memberships" },
            { UserGroupUpdateAction.RemoveMembership, "/memberships" },
            { UserGroupUpdateAction.AddMember, "/members" },
            { UserGroupUpdateAction.RemoveMember, "/members" },
            { UserGroupUpdateAction.AddPrivilege, "/privileges" },
            { UserGroupUpdateAction.RemovePrivilege, "/privileges" }
        };

        /// <summary>
        /// Required runtime type per action, compared exactly; members and memberships both take
        /// List&lt;string&gt;, privileges List&lt;int&gt;.
        /// </summary>
        private static Dictionary<UserGroupUpdateAction, Type> validTypes = new Dictionary<UserGroupUpdateAction, Type>()
        {
            { UserGroupUpdateAction.ReplaceName, typeof(string) },
            { UserGroupUpdateAction.ReplaceDescription, typeof(string) },
            { UserGroupUpdateAction.AddMembership, typeof(List<string>) },
            { UserGroupUpdateAction.RemoveMembership, typeof(List<string>) },
            { UserGroupUpdateAction.AddMember, typeof(List<string>) },
            { UserGroupUpdateAction.RemoveMember, typeof(List<string>) },
            { UserGroupUpdateAction.AddPrivilege, typeof(List<int>) },
            { UserGroupUpdateAction.RemovePrivilege, typeof(List<int>) }
        };


        private ILocalizedConstantsService _localizedConstantsService;
        /// <summary>
        /// One value per action; a repeated Add for the same action overwrites, while add and
        /// remove of the same list are separate keys.
        /// </summary>
        private Dictionary<UserGroupUpdateAction, object> _changes = new Dictionary<UserGroupUpdateAction, object>();

        public UserGroupChangesHelper(ILocalizedConstantsService localizedConstantsService)
        {
            _localizedConstantsService = localizedConstantsService;
        }

        /// <summary>
        /// Any overload accepts any action, so a value of the wrong type for its action is stored
        /// here and rejected only at generation time.
        /// </summary>
        public void Add(UserGroupUpdateAction action, string value)
        {
            AddToChanges(action, value);
        }

        public void Add(UserGroupUpdateAction action, List<string> value)
        {
            AddToChanges(action, value);
        }

        public void Add(UserGroupUpdateAction action, List<int> value)
        {
            AddToChanges(action, value);
        }

        /// <summary>
        /// When this method is invoked all the ops added so far will
        /// get serialized to be able to be sent to API
        /// </summary>
        /// <returns>json</returns>
        public string GenerateChangesJson()
        {
            EnsureListIsValid();

            var changes = new List<Object>();
            // Validation runs per entry inside CreateChangeEntry, so one bad entry aborts the
            // whole call and the map is left as it was.
            foreach (var change in _changes)
            {
                changes.Add(CreateChangeEntry(change));
            }

            // A single AddMember change of ["u1"] yields
            // {"changes":[{"op":"add","path":"/members","value":["u1"]}]}.
            return JsonConvert.SerializeObject(new { changes = changes.ToArray() });
        }

        private void AddToChanges(UserGroupUpdateAction action, Object value)
        {
            // Null is the only value check made here; type and blank-name checks happen during
            // GenerateChangesJson.
            if (value == null)
            {
                throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED);
            }

            // Rejects an integer cast to the enum that matches no named member.
            if (!Enum.IsDefined(typeof(UserGroupUpdateAction), action))
            {
                throw new ArgumentException(_localizedConstantsService.INVALID_ACTION_PROVIDED);
            }

            _changes[action] = value;
        }

        private Object CreateChangeEntry(KeyValuePair<UserGroupUpdateAction, Object> change)
        {
            EnsureChangeIsValid(change);

            var action = change.Key;
            Object value = change.Value;

            // Every value is sent exactly as stored, with no conversion.
            Object changeObject = new { op = opDefinitions[action], path = pathDefinitions[action], value = value };

            return changeObject;
        }

        private void EnsureListIsValid()
        {
            if (_changes == null || _changes.Count == 0)
            {
                throw new ArgumentException(_localizedConstantsService.INVALID_LIST_PROVIDED);
            }
        }

        private void EnsureChangeIsValid(KeyValuePair<UserGroupUpdateAction, Object> change)
        {
            var action = change.Key;
            Object value = change.Value;

            // Also guards the dictionary indexers in CreateChangeEntry against
            // KeyNotFoundException.
            if (!(opDefinitions.ContainsKey(action) && pathDefinitions.ContainsKey(action) && validTypes.ContainsKey(action)))
            {
                throw new ArgumentException(_localizedConstantsService.INVALID_ACTION_PROVIDED);
            }

            // For example, a string stored under AddMember fails here because List<string> is
            // required.
            if (validTypes[action] != value.GetType())
            {
                throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED);
            }

            // Only the group name must be non-blank; an empty or whitespace description is
            // accepted.
            if ((action == UserGroupUpdateAction.ReplaceName) && string.IsNullOrWhiteSpace(value.ToString()))
            {
                throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED);
            }
        }

        /// <summary>
        /// False in exactly the case where GenerateChangesJson throws for an empty change list.
        /// </summary>
        public bool HasChanges()
        {
            return _changes.Count > 0;
        }

        /// <summary>
        /// True when members are being added or removed, independently of membership changes.
        /// </summary>
        public bool HasMembersChanges 
        { 
            get
            {
                return _changes.ContainsKey(UserGroupUpdateAction.AddMember) || _changes.ContainsKey(UserGroupUpdateAction.RemoveMember);
            }
        }

        /// <summary>
        /// Returns a new list of added then removed memberships with no marker of direction; add
        /// [g1] and remove [g2] give [g1, g2].
        /// </summary>
        public List<string> MembershipChanges 
        { 
            get
            {
                List<string> membershipChanges = new List<string>();

                object addMemberships;
                // An absent action leaves the out variable null; the cast throws
                // InvalidCastException if the entry was not stored as List<string>.
                _changes.TryGetValue(UserGroupUpdateAction.AddMembership, out addMemberships);
                if (addMemberships != null)
                {
                    membershipChanges.AddRange((List<string>)addMemberships);
                }

                object removeMemberships;
                _changes.TryGetValue(UserGroupUpdateAction.RemoveMembership, out removeMemberships);
                if (removeMemberships != null)
                {
                    membershipChanges.AddRange((List<string>)removeMemberships);
                }

                return membershipChanges;
            }
        }

        /// <summary>
        /// True only when the name or description is being replaced.
        /// </summary>
        public bool HasDefinitionChanges
        {
            get
            {
                return (_changes.ContainsKey(UserGroupUpdateAction.ReplaceName) ||
                        _changes.ContainsKey(UserGroupUpdateAction.ReplaceDescription));
            }
        }
    }
}
