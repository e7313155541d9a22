using System;
using System.Collections.Generic;
using Workstation;
using System.Collections.ObjectModel;
using Workstation.Model.ACL;
using Workstation.ViewModel.Classes;

namespace Workstation.View.Services
{
    /// <summary>
    /// The createing advanced ACL window message
    /// </summary>
    public class CreateAdvancedACLWindowMessage : WindowMessageCallBackBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="callback"></param>
        public CreateAdvancedACLWindowMessage(Action<ObservableCollection<WidgetCollectionDataItem<AccessControlListDataObject>>> callback)
            : base(callback)
        {
            
        }

        /// <summary>
        /// Trustee List
        /// </summary>
        public ObservableCollection<WidgetCollectionDataItem<AccessControlListDataObject>> TrusteeList { get; set; }
        
        /// <summary>
        /// Id of the owner window
        /// </summary>
        public string ParentWindowId { get; set; }
        
        /// <summary>
        /// Callback
        /// </summary>
        /// <param name="trusteeList"></param>
        public void Execute(ObservableCollection<WidgetCollectionDataItem<AccessControlListDataObject>> trusteeList)
        {
            // The list is wrapped as the only element of an object array to match the callback
            // type given to the constructor; a null list still yields a one-element array.
            this.Execute(new object[] { trusteeList });
        }
    }
}
