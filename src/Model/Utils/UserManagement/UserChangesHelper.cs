/*
 * Collects pending edits to a user, keyed by update action, and turns them into one JSON document
 * of op/path/value entries. Callers record each edit through a typed Add overload, which checks
 * only for a null value and an undefined action, then stores the value and replaces any earlier
 * value for the same action. GenerateChangesJson then checks every stored entry against three
 * static tables. These give each action its operation name, target path and required value type,
 * and the entries are serialized as one object holding a changes array. The query members read the
 * same change map, so callers can tell which kinds of edit are pending.
 */
using Workstation.Model.Enums;
using Workstation.Utils.Secure;
using Workstation.ViewModel.Services;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Workstation.Model.Utils.UserManagement
{
    /// <summary>
    /// Acts a middle layer between a ViewModel and the actual user object. It simplifies changes tracking for
    /// purposes of partial user update.
    /// </summary>
    public class UserChangesHelper
    {
        /// <summary>
        /// Operation name emitted as op for each action; an add and a remove on the same list
        /// differ only here, since both map to one path below.
        /// </summary>
        private static Dictionary<UserUpdateAction, string> opDefinitions = new Dictionary<UserUpdateAction, string>()
        {
            { UserUpdateAction.ReplaceLogin, "replace" },
            { UserUpdateAction.ReplaceName, "replace" },
            { UserUpdateAction.ReplaceDescription, "replace" },
            { UserUpdateAction.ReplacePassword, "replace" },
            { UserUpdateAction.ReplaceIsEnabled, "replace" },
            { UserUpdateAction.ReplaceIsPasswordModifiable, "replace" },
            { UserUpdateAction.ReplaceUseStandardAuthorization, "replace" },
            { UserUpdateAction.ReplaceRequiresNewPassword, "replace" },
            { UserUpdateAction.AddMembership, "add" },
            { UserUpdateAction.RemoveMembership, "remove" },
            { UserUpdateAction.AddPrivilege, "add" },
            { UserUpdateAction.RemovePrivilege, "remove" }
        };

        /// <summary>
        /// Target path emitted for each action; the three tables must list the same actions,
        /// because EnsureChangeIsValid rejects an action missing from any of them.
        /// </summary>
        private static Dictionary<UserUpdateAction, string> pathDefinitions = new Dictionary<UserUpdateAction, string>()
        {
            { UserUpdateAction.ReplaceLogin, "/username" },
            { UserUpdateAction.ReplaceName, "/fullName" },
            { UserUpdateAction.ReplaceDescription, "/description" },
            { UserUpdateAction.ReplacePassword, "/password" },
            { UserUpdateAction.ReplaceIsEnabled, "/enabled" },
            { UserUpdateAction.ReplaceIsPasswordModifiable, "/passwordModifiable" },
            { UserUpdateAction.ReplaceUseStandardAuthorization, "/standardAuth" },
            { UserUpdateAction.ReplaceRequiresNewPassword, "/requireNewPassword" },
            { UserUpdateAction.AddMembership, "/memberships" },
            { UserUpdateAction.RemoveMembership, "/memberships" },
            { UserUpdateAction.AddPrivilege, "/privileges" },
            { UserUpdateAction.RemovePrivilege, "/privileges" }
        };

        /// <summary>
        /// Exact runtime type each action's value must have; the check uses !=, so a type derived
        /// from List&lt;string&gt; or List&lt;int&gt; would not match.
        /// </summary>
        private static Dictionary<UserUpdateAction, Type> validTypes = new Dictionary<UserUpdateAction, Type>()
        {
            { UserUpdateAction.ReplaceLogin, typeof(string) },
            { UserUpdateAction.ReplaceName, typeof(string) },
            { UserUpdateAction.ReplaceDescription, typeof(string) },
            { UserUpdateAction.ReplacePassword, typeof(string) },
            { UserUpdateAction.ReplaceIsEnabled, typeof(bool) },
            { UserUpdateAction.ReplaceIsPasswordModifiable, typeof(bool) },
            { UserUpdateAction.ReplaceUseStandardAuthorization, typeof(bool) },
            { UserUpdateAction.ReplaceRequiresNewPassword, typeof(bool) },
            { UserUpdateAction.AddMembership, typeof(List<string>) },
            { UserUpdateAction.RemoveMembership, typeof(List<string>) },
            { UserUpdateAction.AddPrivilege, typeof(List<int>) },
            { UserUpdateAction.RemovePrivilege, typeof(List<int>) }
        };

        private ILocalizedConstantsService _localizedConstantsService;
        /// <summary>
        /// Pending changes keyed by action, so each action appears at most once and a later Add for
        /// it overwrites the earlier value; an add and a remove on one list are separate keys and
        /// can coexist.
        /// </summary>
        private Dictionary<UserUpdateAction, object> _changes = new Dictionary<UserUpdateAction, object>();

        public UserChangesHelper(ILocalizedConstantsService localizedConstantsService)
        {
            _localizedConstantsService = localizedConstantsService;
        }

        /// <summary>
        /// The overloads fix which value types can be passed but not which type goes with which
        /// action: Add(ReplaceName, true) compiles and is stored, and only fails later in
        /// EnsureChangeIsValid.
        /// </summary>
        public void Add(UserUpdateAction action, string value)
        {
            AddToChanges(action, value);
        }

        public void Add(UserUpdateAction action, List<string> value)
        {
            AddToChanges(action, value);
        }

        public void Add(UserUpdateAction action, bool value)
        {
            AddToChanges(action, value);
        }

        public void Add(UserUpdateAction action, List<int> value)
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
            // Each entry is validated while it is built, so one bad entry makes the whole call
            // throw with no JSON returned, and the map is left as it was.
            foreach (var change in _changes)
            {
                changes.Add(CreateChangeEntry(change));
            }

            // A single ReplaceName change yields
            // {"changes":[{"op":"replace","path":"/fullName","value":"New name"}]}; entries follow
            // the map's enumeration order.
            return JsonConvert.SerializeObject(new { changes = changes.ToArray() });
        }

        private void AddToChanges(UserUpdateAction action, Object value)
        {
            // Null is the only value check made on entry; type and content checks wait until
            // GenerateChangesJson.
            if (value == null)
            {
                throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED);
            }

            // Rejects an integer cast to the enum that matches no named member.
            if (!Enum.IsDefined(typeof(UserUpdateAction), action))
            {
                throw new ArgumentException(_localizedConstantsService.INVALID_ACTION_PROVIDED);
            }

            _changes[action] = value;
        }

        /// <summary>
        /// Builds one anonymous object whose property names op, path and value become the JSON
        /// keys.
        /// </summary>
        private Object CreateChangeEntry(KeyValuePair<UserUpdateAction, Object> change)
        {
            EnsureChangeIsValid(change);

            var action = change.Key;
            Object value = change.Value;

            // The password is not sent as stored: its string passes through Decrypt and then
            // SecureStringToString, and that result becomes the value, while every other action
            // sends its value unchanged.
            if (action == UserUpdateAction.ReplacePassword)
            {
                value = value.ToString().Decrypt().SecureStringToString();
            }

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

        private void EnsureChangeIsValid(KeyValuePair<UserUpdateAction, Object> change)
        {
            var action = change.Key;
            Object value = change.Value;

            // Also guards the dictionary indexers in CreateChangeEntry, which would otherwise
            // throw KeyNotFoundException.
            if (!(opDefinitions.ContainsKey(action) && pathDefinitions.ContainsKey(action) && validTypes.ContainsKey(action)))
            {
                throw new ArgumentException(_localizedConstantsService.INVALID_ACTION_PROVIDED);
            }

            // A mismatch such as a bool stored for ReplaceLogin throws here.
            if (validTypes[action] != value.GetType())
            {
                throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED);
            }

            // Only the name must be non-blank; description, login and password may be empty or
            // whitespace.
            if ((action == UserUpdateAction.ReplaceName) && string.IsNullOrWhiteSpace(value.ToString()))
            {
                throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED);
            }
        }

        /// <summary>
        /// Returns false in exactly the case where GenerateChangesJson throws for an empty change
        /// list.
        /// </summary>
        public bool HasChanges()
        {
            return _changes.Count > 0;
        }

        /// <summary>
        /// Merges added and removed memberships into one new list without recording which was
        /// which; for add [a] and remove [b] it returns [a, b], and duplicates are kept.
        /// </summary>
        public List<string> MembershipChanges 
        { 
            get
            {
                List<string> membershipChanges = new List<string>();

                object addMemberships;
                // TryGetValue leaves the out variable null when the action is absent, which the
                // check below handles; the cast assumes the List<string> overload was used and
                // throws InvalidCastException for any other stored type.
                _changes.TryGetValue(UserUpdateAction.AddMembership, out addMemberships);
                if (addMemberships != null)
                {
                    membershipChanges.AddRange((List<string>)addMemberships);
                }

                object removeMemberships;
                _changes.TryGetValue(UserUpdateAction.RemoveMembership, out removeMemberships);
                if (removeMemberships != null)
                {
                    membershipChanges.AddRange((List<string>)removeMemberships);
                }

                return membershipChanges;
            }
        }

        /// <summary>
        /// True only for name or description replacements; other replace actions such as login or
        /// password do not count.
        /// </summary>
        public bool HasDefinitionChanges
        {
            get
            {
                return (_changes.ContainsKey(UserUpdateAction.ReplaceName) ||
                        _changes.ContainsKey(UserUpdateAction.ReplaceDescription));
            }
        }
    }
}
