using System;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Common;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;

namespace Workstation.Model.ACL
{
	/// <summary>A data object that represents a discretionary ACL.</summary>
	public class AccessControlListDataObject : NotifyPropertyChangedBase
    {
		/// <summary>The ID</summary>
        private string _id;
		/// <summary>Name of the trustee</summary>
        private string _trusteeName;
		/// <summary>The acl group</summary>
        private AccessControlGroup _aclGroup;
		/// <summary>The trustee type</summary>
        private TrusteeType _trusteeType;
		/// <summary>The is row level filter applied</summary>
		private bool _isRowLevelFilterApplied;

        /// <summary>The alternate access control command</summary>
        private RelayCommand<AccessActionType> _alternateAccessControlCommand;

        /// <summary>The access actions</summary>
        private AccessActions _accessActions = new AccessActions();


        #region public properties

        /// <summary>Gets or sets the granted ACLD to.</summary>
        /// <value>The granted ACLD to.</value>
        public AccessControlListDTO GrantedACLDTO
		{
			get { return _grantedACLDTO; }
			set
			{
				_grantedACLDTO = value;
			    if (_grantedACLDTO == null) return;

                TrusteeName = _grantedACLDTO.TrusteeName;
				TrusteeType = _grantedACLDTO.Type;
				Id = _grantedACLDTO.TrusteeId;

			    // Rights that are also denied are removed from the grant. For example, granted
			    // Read|Write with denied Write leaves only Read as granted.
			    var denyRights = _deniedACLDTO == null ? 0 : (int) _deniedACLDTO.Rights;
			    var pureGrant = (int) _grantedACLDTO.Rights & ~denyRights;

                // Setting ACLGroup below applies the group's preset actions and rebuilds both
                // DTOs, which can replace the one just assigned.
                AccessActions = AccessActions.GenerateNewAccessAction((AccessPermission)pureGrant, false);

                ACLGroup = AccessActions.AccessControlGroup;
            }
		}

	    /// <summary>The granted ACLD to</summary>
	    private AccessControlListDTO _grantedACLDTO;

        /// <summary>Gets or sets the denied ACLD to.</summary>
        /// <value>The denied ACLD to.</value>
        public AccessControlListDTO DeniedACLDTO
		{
			get { return _deniedACLDTO; }
			set
			{
				_deniedACLDTO = value;
			    if (_deniedACLDTO == null) return;
			    
                TrusteeName = _deniedACLDTO.TrusteeName;
				TrusteeType = _deniedACLDTO.Type;
				Id = _deniedACLDTO.TrusteeId;

                var deniedPermission = _deniedACLDTO.Rights;
                // Denied rights are applied as given, with no cross-check against the granted DTO.
                AccessActions = AccessActions.GenerateNewAccessAction(deniedPermission, true);

                ACLGroup = AccessActions.AccessControlGroup;
			}
		}

        /// <summary>The denied ACLD to</summary>
        private AccessControlListDTO _deniedACLDTO;

        /// <summary>Gets or sets the identifier.</summary>
        /// <value>The identifier.</value>
        public string Id
        {
            get { return _id; }
            set { _id = value; RaisePropertyChanged("Id"); }
        }

        /// <summary>Gets or sets the name of the trustee.</summary>
        /// <value>The name of the trustee.</value>
        public string TrusteeName
        {
            get { return _trusteeName; }
            set { _trusteeName = value; RaisePropertyChanged("TrusteeName"); }
        }

        /// <summary>Gets or sets the acl group.</summary>
        /// <value>The acl group.</value>
        public AccessControlGroup ACLGroup
        {
            get { return _aclGroup; }
            set
            {
                _aclGroup = value;
                RaisePropertyChanged("ACLGroup");
				// The group always overwrites AccessActions with its preset actions before the
				// DTOs are rebuilt.
				this.AccessActions = _aclGroup.GetAccessActions();
                RefreshACLDTOs();
            }
        }

        /// <summary>Refreshes the acl ds ts os.</summary>
        private void RefreshACLDTOs()
        {
            var grp = ACLGroup;
            switch (grp)
            {
                case AccessControlGroup.Default:
                    // Default keeps the existing DTO objects and only clears their rights.
                    if (DeniedACLDTO != null) DeniedACLDTO.Rights = AccessPermission.Default;
                    if (GrantedACLDTO != null) GrantedACLDTO.Rights = AccessPermission.Default;
                    break;
                case AccessControlGroup.Modify:
                case AccessControlGroup.FullControl:
                case AccessControlGroup.Custom:
                case AccessControlGroup.Deny:
                case AccessControlGroup.View:
                    // These assignments write the backing fields, which skips the setters' trustee
                    // copy and action regeneration and avoids re-entering ACLGroup. A permission
                    // of Default yields a null DTO.
                    _grantedACLDTO = GenerateNewDTOBasedOnPermission(AccessActions.GrantedPermission, false);
                    _deniedACLDTO = GenerateNewDTOBasedOnPermission(AccessActions.DeniedPermission, true);
                    break;
            }
        }

        /// <summary>Generates the new dto based on permission.</summary>
        /// <param name="permission">The permission.</param>
        /// <param name="isDenied">if set to <c>true</c> [is denied].</param>
        /// <returns></returns>
        private AccessControlListDTO GenerateNewDTOBasedOnPermission(AccessPermission permission, bool isDenied)
        {
            if (permission == AccessPermission.Default)
                return null;

            var dto = CreateNewACLDTO(isDenied);
            dto.Rights = permission;
            return dto;
        }

        /// <summary>Creates the new ACL dto.</summary>
        /// <param name="isDeniedDTO">if set to <c>true</c> [is denied dto].</param>
        /// <returns></returns>
        private AccessControlListDTO CreateNewACLDTO(bool isDeniedDTO)
        {
            return new AccessControlListDTO
            {
                TrusteeId = Id,
                TrusteeName = TrusteeName,
                Type = TrusteeType,
                Deny = isDeniedDTO
            };
        }

        /// <summary>Gets or sets the type of the trustee.</summary>
        /// <value>The type of the trustee.</value>
        public TrusteeType TrusteeType
        {
            get { return _trusteeType; }
            set { _trusteeType = value; RaisePropertyChanged("TrusteeType"); }
        }

        /// <summary>Gets or sets the access actions.</summary>
        /// <value>The access actions.</value>
        public AccessActions AccessActions
        {
            get { return _accessActions; }
            set
            {
                // A null is ignored, so AccessActions is never null once constructed.
                if (ReferenceEquals(_accessActions, value) || value == null)
                    return;
                _accessActions = value;
                RaisePropertyChanged("AccessActions");
            }
        }

        /// <summary>
        /// Gets or sets if this ACL is applied on row level filter.
        /// </summary>
        public bool IsRowLevelFilterApplied
        {
            get { return _isRowLevelFilterApplied; }
            set
            { _isRowLevelFilterApplied = value; RaisePropertyChanged("IsRowLevelFilterApplied"); }
        }

        #endregion

        #region commands
        /// <summary>Gets the alternate access control command.</summary>
        /// <value>The alternate access control command.</value>
        public RelayCommand<AccessActionType> AlternateAccessControlCommand
        {
            get
            {
                return _alternateAccessControlCommand ??
                       (_alternateAccessControlCommand = new RelayCommand<AccessActionType>(actionType => {
                           switch (actionType)
                           {
                               case AccessActionType.Browse:
                                   AccessActions.Browse = AccessActions.Browse.AlternateNext();
                                   break;
                               case AccessActionType.Read:
                                   AccessActions.Read = AccessActions.Read.AlternateNext();
                                   break;
                               case AccessActionType.Use:
                                   AccessActions.Use = AccessActions.Use.AlternateNext();
                                   break;
                               case AccessActionType.Execute:
                                   AccessActions.Execute = AccessActions.Execute.AlternateNext();
                                   break;
                               case AccessActionType.Write:
                                   AccessActions.Write = AccessActions.Write.AlternateNext();
                                   break;
                               case AccessActionType.Delete:
                                   AccessActions.Delete = AccessActions.Delete.AlternateNext();
                                   break;
                               case AccessActionType.Control:
                                   AccessActions.Control = AccessActions.Control.AlternateNext();
                                   break;
                           }

                           // Re-derives the group after every toggle, so a combination that
                           // matches a preset snaps to that preset and its DTOs are rebuilt.
                           ACLGroup = AccessActions.AccessControlGroup;
                       }, false));
            }
        }
        #endregion

        #region Object inherited methods
        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            if (obj is AccessControlListDataObject)
                return Equals(obj as AccessControlListDataObject);
            
            if (obj is AccessControlListDTO)
                return Equals(obj as AccessControlListDTO);
            
            return false;
        }

        /// <summary>Compares this entry with the other one.</summary>
        /// <param name="other">The other entry.</param>
        /// <returns></returns>
        private bool Equals(AccessControlListDataObject other)
        {
            if (other == null)
                return false;

            // Equality is by trustee Id and type only; rights and name are ignored.
            if (Id != null)
                return Id.Equals(other.Id) && TrusteeType == other.TrusteeType;

            return other.Id == null;
        }

        /// <summary>Compares this entry with the other one.</summary>
        /// <param name="other">The other entry.</param>
        /// <returns></returns>
        private bool Equals(AccessControlListDTO other)
        {
            if (other == null)
                return false;

            if (Id != null)
                return Id.Equals(other.TrusteeId) && TrusteeType == other.Type;

            return other.TrusteeId == null;
        }

        /// <summary>Returns a hash code for this instance.</summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        public override int GetHashCode()
        {
            // Uses only the fields that Equals compares, so equal objects hash alike.
            return Id == null ? 1 : ((2 | (int)TrusteeType) << 1 | Id.GetHashCode());
        }
		#endregion
	}
}
