/*
 * Base message for login dialogs whose texts, title and OK button label are all set after
 * construction.
 */
#region using

using System;

#endregion using

namespace Workstation.View.Services
{
    public class CreateGenericLoginDialogMessage : WindowMessageCallBackBase
    {       
        /// <summary>
        /// Defaults to true, so an empty password is accepted unless a caller sets this to false.
        /// </summary>
        public bool AllowEmptyPassword { get; set; } = true;

        #region constructor

        /// <summary>
        /// Accepts any Delegate, so subclasses such as the topology SSH login message can pass
        /// their own typed callback.
        /// </summary>
        public CreateGenericLoginDialogMessage(Delegate callback)
            : base(callback)
        {
        }

        #endregion constructor

        #region properties

        public string DescriptionText { get; set; }

        public string DetailDescriptionText { get; set; }

        public string Title { get; set; }

        public string ParentWindowId { get; set; }


        public string CustomizedOKButtonText { get; set; }

        #endregion properties
    }
}
