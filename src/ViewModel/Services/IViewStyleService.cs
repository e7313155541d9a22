/*
 * Declares one call that builds a ListCollectionView of items for a SmartFolder under a parent
 * browsing node.
 */
using System.Windows.Data;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Domain;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;

namespace Workstation.ViewModel.Services
{
    public interface IViewStyleService
    {     
        /// <summary>
        /// Browsing Object View
        /// </summary>
        ListCollectionView GetData(SmartFolder smartFolder, IWorkstationObject parentBrowsingNode);
    }
}
