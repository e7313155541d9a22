/*
 * Declares the contract for a view model that browses workstation objects and environments. It
 * exposes filtered and sorted collection views and commands for navigation, selection, copy,
 * paste, rename and delete, and it acts as both drag source and drop target. Callers pass in the
 * environment list and an authorization level through SetInitialStatus, which returns a Task to
 * await. This interface lets callers read the search, arrangement, sort and parent-node state but
 * not set it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using GalaSoft.MvvmLight.Command;
using GongSolutions.Wpf.DragDrop;
using Workstation.Model.Domain;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Widgets;
using Workstation.ViewModel.Widgets.Menus;

namespace Workstation.ViewModel.Interfaces
{
    public interface IObjectsBrowsingViewModel : IWorkstationViewModelBase, IDropTarget, IDragSource
    {
        ListCollectionView BrowsingDataObjects { get; set; }
        ListCollectionView BrowsingEnvironmentObjects { get; }
        IApplicationMenuItemViewModel ContextMenuViewModel { get; set; }

        UserManagementCtrlViewModel UserManagementCtrlViewModel { get; set; }

        RelayCommand DeleteCommand { get; }

        ListCollectionView EnvironmentsView { get; }

        bool IsLoading { get; set; }

        RelayCommand<object> NavigationCommand { get; }

        RelayCommand<object> SelectionChangedCommand { get; }

        OperationAuthorization OperationAuthorization { get; }

        RelayCommand CopyCommand { get; }
        RelayCommand PasteCommand { get; }
        RelayCommand RenameCommand { get; }
        RelayCommand CloseDialogCommand { get; set; }

        string RenameText { get; set; }

        /// <summary>
        /// Each IWorkstationObject is wrapped in a WidgetCollectionDataItem, so callers unwrap an
        /// item to reach the object.
        /// </summary>
        IEnumerable<WidgetCollectionDataItem<IWorkstationObject>> SelectedObjects { get; }

        KeyValuePair<string, SearchOptions> SearchValue { get; }

        ArrangeBy ArrangeBy { get; }

        SortByOrder SortValue { get; }

        IWorkstationContainer ParentBrowsingNode { get; }

        SmartFolder BrowsingObjectKey { get; }

        /// <summary>
        /// Write-only: callers supply the filter that decides which objects may be shown, but they
        /// cannot read it back through this interface.
        /// </summary>
        Predicate<IWorkstationObject> CanBeDisplayedPredicate { set; }

        void Dispose();

        /// <summary>
        /// When the optional arguments are omitted, no new status is passed and the authorization
        /// falls back to OperationAuthorization.Default.
        /// </summary>
        System.Threading.Tasks.Task SetInitialStatus(IReadOnlyList<IWorkstationEnvironment> environments,
            MainViewModelStatus newStatus = null, OperationAuthorization authorization = OperationAuthorization.Default);

        TopologyViewModel TopologyVM { get; set; }

        CertificatesViewModel CertificatesVM { get; set; }

        bool ShouldUpdateEnvironments { get; set; }

        LicenseViewModel LicenseVM { get; set; }

    }
}
