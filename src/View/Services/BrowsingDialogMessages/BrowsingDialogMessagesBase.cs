/*
 * Common settings for browsing-dialog messages: owner window id, environments to offer, title, a
 * cancel callback and a filter for displayed objects. The callback itself is handled by
 * WindowMessageCallBackBase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Workstation.Model.Domain;
using Workstation.Utils;
using Workstation.View.Services;

namespace Workstation.View.Services.BrowsingDialogMessages
{
    public abstract class BrowsingDialogMessagesBase : WindowMessageCallBackBase
    {
        private List<IWorkstationEnvironment> _availableEnvironments = new List<IWorkstationEnvironment>();

        protected BrowsingDialogMessagesBase(string ownerWindowId,
            List<IWorkstationEnvironment> environments,
            Delegate callback):base(callback)
        {
            // The passed list is copied, so later changes to the caller's list do not reach this
            // message; a null argument leaves the list empty.
            if (environments != null)
            {
                _availableEnvironments.AddRange(environments);
            }
            EditorWindowId = ownerWindowId;
        }

        /// <summary>
        /// Defaults to the application name until a caller sets another title.
        /// </summary>
        public string Title { get; set; } = Constants.ApplicationName;

        public bool ShouldUpdateEnvironments { get; set; } = true;

        public string EditorWindowId { get; set; }

        public IReadOnlyList<IWorkstationEnvironment> AvailableEnvironments
        {
            get => _availableEnvironments;
            set
            {
               // A null assignment makes the property itself null, unlike the constructor, which
               // keeps an empty list.
               _availableEnvironments = value != null ? value.ToList() : null;
            }
        }
     
        public  Action CancelCallback { get; set; }
        public Predicate<IWorkstationObject> CanBeDisplayedPredicate { get; set; }
    }
}
