/*
 * Holds seven per-action AccessControl values with change notification and maps them to a
 * permission group and to granted and denied AccessPermission flags. Five static presets serve as
 * keys in three lookup tables. Because Equals and GetHashCode compare the seven values, any
 * instance matching a preset gets the table's answer, while other combinations fall back to Custom
 * or to flags computed action by action. GenerateNewAccessAction produces an adjusted copy and
 * leaves the current instance unchanged.
 */
using System.Collections.Generic;
using Workstation.Model.Common;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;

namespace Workstation.Model.ACL
{
	/// <summary>Contains/manages discrete access control actions inside an <see cref="AccessControlListDataObject.AccessActions"/>.
	/// Implements <seealso cref="NotifyPropertyChangedBase" />
	/// </summary>
	/// <seealso cref="Workstation.Model.Common.NotifyPropertyChangedBase" />
	public class AccessActions : NotifyPropertyChangedBase
    {
        /// <summary>The browse</summary>
        private AccessControl _browse;
        /// <summary>The read</summary>
        private AccessControl _read;
        /// <summary>The use</summary>
        private AccessControl _use;
        /// <summary>The execute</summary>
        private AccessControl _execute;
        /// <summary>The write</summary>
        private AccessControl _write;
        /// <summary>The delete</summary>
        private AccessControl _delete;
        /// <summary>The control</summary>
        private AccessControl _control;

	    #region constructors

        /// <summary>Initializes a new instance of the <see cref="AccessActions"/> class.</summary>
        public AccessActions()
	    {
            // All seven start at Default, which equals the DefaultAccess preset, so a fresh
            // instance reports AccessControlGroup.Default and the table's Default for both
            // permissions.
            _browse = AccessControl.Default;
            _read = AccessControl.Default;
            _use = AccessControl.Default;
            _execute = AccessControl.Default;
            _write = AccessControl.Default;
            _delete = AccessControl.Default;
            _control = AccessControl.Default;
        }

        /// <summary>Initializes a new instance of the <see cref="AccessActions"/> class.</summary>
        /// <param name="sourceActions">The source actions.</param>
        public AccessActions(AccessActions sourceActions)
        {
            // Copies into the fields rather than through the setters, so no PropertyChanged is
            // raised; a null source throws NullReferenceException.
            _browse = sourceActions.Browse;
            _read = sourceActions.Read;
            _use = sourceActions.Use;
            _execute = sourceActions.Execute;
            _write = sourceActions.Write;
            _delete = sourceActions.Delete;
            _control = sourceActions.Control;
        }

	    #endregion

        #region public properties

        /// <summary>Gets or sets the browse.</summary>
        /// <value>The browse.</value>
        public AccessControl Browse
        {
            get { return _browse; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            // Changing any action also changes the Equals and GetHashCode results, so an instance
            // must not be altered while it is a key in a hashed collection, the presets included.
            set { _browse = value; RaisePropertyChanged("Browse"); }
        }

        /// <summary>Gets or sets the read.</summary>
        /// <value>The read.</value>
        public AccessControl Read
        {
            get { return _read; }
            set { _read = value; RaisePropertyChanged("Read"); }
        }

        /// <summary>Gets or sets the use.</summary>
        /// <value>The use.</value>
        public AccessControl Use
        {
            get { return _use; }
            set { _use = value; RaisePropertyChanged("Use"); }
        }

        /// <summary>Gets or sets the execute.</summary>
        /// <value>The execute.</value>
        public AccessControl Execute
        {
            get { return _execute; }
            set { _execute = value; RaisePropertyChanged("Execute"); }
        }

        /// <summary>Gets or sets the write.</summary>
        /// <value>The write.</value>
        public AccessControl Write
        {
            get { return _write; }
            // Write at Deny while Browse, Read, Use and Execute are Grant, together with Delete
            // and Control at Deny, is the combination ViewAccess holds.
            set { _write = value; RaisePropertyChanged("Write"); }
        }

        /// <summary>Gets or sets the delete.</summary>
        /// <value>The delete.</value>
        public AccessControl Delete
        {
            get { return _delete; }
            // Delete at Grant is shared by ModifyAccess and FullControlAccess; ViewAccess and
            // DeniedAccess hold it at Deny.
            set { _delete = value; RaisePropertyChanged("Delete"); }
        }

        /// <summary>Gets or sets the control.</summary>
        /// <value>The control.</value>
        public AccessControl Control
        {
            get { return _control; }
            // Control is the only action whose value separates ModifyAccess (Deny) from
            // FullControlAccess (Grant).
            set { _control = value; RaisePropertyChanged("Control"); }
        }

	    #endregion

        #region Predefined Access Actions
        /// <summary>The view access</summary>
        public static readonly AccessActions ViewAccess = new AccessActions
		{
			Browse =  AccessControl.Grant,
			Read = AccessControl.Grant,
			Use = AccessControl.Grant,
			Execute = AccessControl.Grant,
			Write = AccessControl.Deny,
			Delete = AccessControl.Deny,
			Control = AccessControl.Deny
		};

        /// <summary>The modify access</summary>
        public static readonly AccessActions ModifyAccess = new AccessActions
		{
			Browse =  AccessControl.Grant,
			Read = AccessControl.Grant,
			Use = AccessControl.Grant,
			Execute = AccessControl.Grant,
			Write = AccessControl.Grant,
			Delete = AccessControl.Grant,
			Control = AccessControl.Deny
		};

        /// <summary>The full control access</summary>
        public static readonly AccessActions FullControlAccess = new AccessActions
		{
			Browse = AccessControl.Grant,
			Read = AccessControl.Grant,
			Use = AccessControl.Grant,
			Execute = AccessControl.Grant,
			Write = AccessControl.Grant,
			Delete = AccessControl.Grant,
			Control = AccessControl.Grant
		};

        /// <summary>The denied access</summary>
        public static readonly AccessActions DeniedAccess = new AccessActions
		{
			Browse = AccessControl.Deny,
			Read = AccessControl.Deny,
			Use = AccessControl.Deny,
			Execute = AccessControl.Deny,
			Write = AccessControl.Deny,
			Delete = AccessControl.Deny,
			Control = AccessControl.Deny
		};

        /// <summary>The default access</summary>
        public static readonly AccessActions DefaultAccess = new AccessActions
		{
			Browse = AccessControl.Default,
			Read = AccessControl.Default,
			Use = AccessControl.Default,
			Execute = AccessControl.Default,
			Write = AccessControl.Default,
			Delete = AccessControl.Default,
			Control = AccessControl.Default
		};

        #endregion

        #region Predefined AccessGroup/Permissions Dictionary
        /// <summary>The acl group dictionary</summary>
        static private Dictionary<AccessActions, AccessControlGroup> _aclGroupDictionary = new Dictionary<AccessActions, AccessControlGroup>()
        {
            { ViewAccess, AccessControlGroup.View }, 
            { ModifyAccess, AccessControlGroup.Modify }, 
            { FullControlAccess, AccessControlGroup.FullControl }, 
            { DeniedAccess, AccessControlGroup.Deny }, 
            { DefaultAccess, AccessControlGroup.Default }
        };
        /// <summary>The acl granted permission dictionary</summary>
        static private Dictionary<AccessActions, AccessPermission> _aclGrantedPermissionDictionary = new Dictionary<AccessActions, AccessPermission>()
        {
            { ViewAccess, AccessPermission.Default | AccessPermission.Browse | AccessPermission.UseExecute | AccessPermission.Read | AccessPermission.Use | AccessPermission.Execute },
            { ModifyAccess, AccessPermission.Default | AccessPermission.Browse | AccessPermission.UseExecute | AccessPermission.Read | AccessPermission.Write | AccessPermission.Delete | AccessPermission.Use | AccessPermission.Execute },
            { FullControlAccess, AccessPermission.FullPermission},
            { DeniedAccess, AccessPermission.Default }, 
            { DefaultAccess, AccessPermission.Default }
        };
        /// <summary>The acl denied permission dictionary</summary>
        static private Dictionary<AccessActions, AccessPermission> _aclDeniedPermissionDictionary = new Dictionary<AccessActions, AccessPermission>()
        {
            { ViewAccess, AccessPermission.Default| AccessPermission.Write | AccessPermission.Delete | AccessPermission.Control }, 
            { ModifyAccess, AccessPermission.Default| AccessPermission.Control }, 
            { FullControlAccess, AccessPermission.Default }, 
            { DeniedAccess, AccessPermission.FullPermission}, 
            { DefaultAccess, AccessPermission.Default }
        };
        #endregion

        /// <summary>Gets the access control group.</summary>
        /// <value>The access control group.</value>
        public AccessControlGroup AccessControlGroup
        {
            get
            {
                // Dictionary lookup goes through the overridden Equals and GetHashCode, so it
                // matches by value, not by reference. For example, Browse through Delete at Grant
                // with Control at Deny equals ModifyAccess and yields Modify, while flipping only
                // Read to Deny matches no preset and yields Custom. The tables are filled
                // correctly because static initializers run in textual order, so the presets exist
                // before the dictionaries are built.
                return _aclGroupDictionary.ContainsKey(this)
                    ? _aclGroupDictionary[this]
                    : AccessControlGroup.Custom;
            }
        }

        /// <summary>Gets the granted permission.</summary>
        /// <value>The granted permission.</value>
        public AccessPermission GrantedPermission
        {
            get
            {
                // A preset match returns the table entry, where the View and Modify entries also
                // list AccessPermission.UseExecute; any other combination is computed action by
                // action.
                return _aclGrantedPermissionDictionary.ContainsKey(this)
                    ? _aclGrantedPermissionDictionary[this]
                    : GetGrantedPermission();
            }
        }

        /// <summary>Gets the denied permission.</summary>
        /// <value>The denied permission.</value>
        public AccessPermission DeniedPermission
        {
            get
            {
                // Likewise for denials: ViewAccess yields Default with Write, Delete and Control,
                // and DeniedAccess yields FullPermission straight from the table.
                return _aclDeniedPermissionDictionary.ContainsKey(this)
                    ? _aclDeniedPermissionDictionary[this]
                    : GetDeniedPermission();
            }
        }

        /// <summary>Gets the granted permission.</summary>
        /// <returns></returns>
        private AccessPermission GetGrantedPermission()
        {
            // Starts from Default and ORs in the flag of each action set to Grant; actions at Deny
            // or Default add only Default. For example, Browse and Read at Grant with the rest at
            // Deny gives Default | Browse | Read.
            return AccessPermission.Default |
                (Browse == AccessControl.Grant ? AccessPermission.Browse : AccessPermission.Default) |
                (Read == AccessControl.Grant ? AccessPermission.Read : AccessPermission.Default) |
                (Use == AccessControl.Grant ? AccessPermission.Use : AccessPermission.Default) |
                (Execute == AccessControl.Grant ? AccessPermission.Execute : AccessPermission.Default) |
                (Write == AccessControl.Grant ? AccessPermission.Write : AccessPermission.Default) |
                (Delete == AccessControl.Grant ? AccessPermission.Delete : AccessPermission.Default) |
                (Control == AccessControl.Grant ? AccessPermission.Control : AccessPermission.Default);
        }

        /// <summary>Creates the denied actions.</summary>
        /// <returns></returns>
        private AccessPermission GetDeniedPermission()
        {
            // Mirror of GetGrantedPermission keyed on Deny, so an action left at Default appears
            // in neither result. With Browse and Read at Grant and the rest at Deny, this gives
            // Default | Use | Execute | Write | Delete | Control.
            return AccessPermission.Default |
                (Browse == AccessControl.Deny ? AccessPermission.Browse : AccessPermission.Default) |
                (Read == AccessControl.Deny ? AccessPermission.Read : AccessPermission.Default) |
                (Use == AccessControl.Deny ? AccessPermission.Use : AccessPermission.Default) |
                (Execute == AccessControl.Deny ? AccessPermission.Execute : AccessPermission.Default) |
                (Write == AccessControl.Deny ? AccessPermission.Write : AccessPermission.Default) |
                (Delete == AccessControl.Deny ? AccessPermission.Delete : AccessPermission.Default) |
                (Control == AccessControl.Deny ? AccessPermission.Control : AccessPermission.Default);
        }

        /// <summary>Generates the new access action.</summary>
        /// <param name="accessPermission">The access permission.</param>
        /// <param name="isDeniedPermission">if set to <c>true</c> [is denied permission].</param>
        /// <returns></returns>
        public AccessActions GenerateNewAccessAction(AccessPermission accessPermission, bool isDeniedPermission)
        {
            // Inside the initializer the right-hand Browse, Read and so on read this instance, not
            // the new one. Each new value is therefore derived from the current value, whether
            // accessPermission contains that action's flag, and isDeniedPermission. All seven
            // values from the copy constructor are overwritten, and the current instance and its
            // subscribers are untouched, so callers must assign the result to see the change.
            return new AccessActions(this)
            {
                Browse = Browse.RefreshAccessControl(accessPermission.HasFlag(AccessPermission.Browse), isDeniedPermission),
                Read = Read.RefreshAccessControl(accessPermission.HasFlag(AccessPermission.Read), isDeniedPermission),
                Use = Use.RefreshAccessControl(accessPermission.HasFlag(AccessPermission.Use), isDeniedPermission),
                Execute = Execute.RefreshAccessControl(accessPermission.HasFlag(AccessPermission.Execute), isDeniedPermission),
                Write = Write.RefreshAccessControl(accessPermission.HasFlag(AccessPermission.Write), isDeniedPermission),
                Delete = Delete.RefreshAccessControl(accessPermission.HasFlag(AccessPermission.Delete), isDeniedPermission),
                Control = Control.RefreshAccessControl(accessPermission.HasFlag(AccessPermission.Control), isDeniedPermission)
            };
        }

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            // Any object that is not an AccessActions, including null, compares unequal.
            AccessActions access = obj as AccessActions;

            if (access == null)
                return false;

            // Equality uses exactly the seven action values, the same fields GetHashCode packs, so
            // equal instances hash alike as the lookup tables require.
            return (access.Browse == this.Browse &&
                    access.Read == this.Read &&
                    access.Use == this.Use &&
                    access.Execute == this.Execute &&
                    access.Write == this.Write &&
                    access.Delete == this.Delete &&
                    access.Control == this.Control);
        }

        /// <summary>Returns a hash code for this instance.</summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        public override int GetHashCode()
        {
            // Packs the actions into one int: a leading 0x4 marker, then each cast value ORed into
            // the low bits after a two-bit left shift, with Browse highest and Control lowest. If
            // every value fits in two bits, distinct combinations get distinct codes. For example,
            // if every action casts to 1, the steps give 5, 21, 85, 341, 1365, 5461 and finally
            // 21845.
            return (((((((0x4 | (int)Browse)) << 2 | (int)Read) << 2 | (int)Use) << 2 | (int)Execute) << 2 | (int)Write) << 2 | (int)Delete) << 2 | (int)Control;
        }
    }
}
