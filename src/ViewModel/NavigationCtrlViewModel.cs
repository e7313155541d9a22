/*
 * Keeps a back stack and a forward stack of MainViewModelStatus snapshots for one window and
 * carries out the back, forward and up commands. Initialize must run first: it sets the current
 * status, clears both stacks and subscribes to MainViewModelStatusChangedMsg under the window's
 * WindowId. Incoming messages update _currentStatus and record the old place when the place
 * changes. The commands change _currentStatus themselves and send a message with this as Sender,
 * which HandleUIChangedMsg then ignores, so a move is never recorded twice. Every change ends with
 * RaiseCanExecuteChanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Messages;

namespace Workstation.ViewModel
{
    /// <summary>
    /// Back, forward and up over the places (smart folder and browsed container) a browsing
    /// window has shown. It follows the window's status messages and answers with the same
    /// messages, so the browsing view model and the window move together.
    /// </summary>
    public class NavigationCtrlViewModel : WorkstationViewModelBase, INavigationCtrlViewModel
    {
        private readonly IBrowsingRestObjectService _browsingRestObjectService;
        /// <summary>
        /// Supplies the cancellation token for the parent lookup in GoUp.
        /// </summary>
        private readonly CancellationTokenHelper _cancellationTokenHelper = new CancellationTokenHelper();
        /// <summary>
        /// The top of each stack is the most recent place. Entries are separate status objects that
        /// later view changes do not alter.
        /// </summary>
        private readonly Stack<MainViewModelStatus> _backHistory = new Stack<MainViewModelStatus>();
        private readonly Stack<MainViewModelStatus> _forwardHistory = new Stack<MainViewModelStatus>();
        /// <summary>
        /// This stays null until Initialize runs. Until then, incoming messages are ignored and Up
        /// cannot execute.
        /// </summary>
        private MainViewModelStatus _currentStatus;
        private RelayCommand _goBackCommand;
        private RelayCommand _goForwardCommand;
        private RelayCommand _goUpCommand;

        public NavigationCtrlViewModel(IBrowsingRestObjectService browsingRestObjectService)
        {
            _browsingRestObjectService = browsingRestObjectService;
        }

        public void Initialize(MainViewModelStatus initialStatus)
        {
            // A copy is kept, so later changes the caller makes to its own status object do not
            // reach this history.
            _currentStatus = new MainViewModelStatus(initialStatus);
            _backHistory.Clear();
            _forwardHistory.Clear();
            RaiseCanExecuteChanged();

            // Unregistering first means that calling Initialize again does not register the
            // handler twice.
            MessengerInstance.Unregister<MainViewModelStatusChangedMsg>(this);
            MessengerInstance.Register<MainViewModelStatusChangedMsg>(this, WindowId, HandleUIChangedMsg);
        }

        /// <summary>
        /// The canExecute checks read the stack counts, but buttons only refresh on
        /// RaiseCanExecuteChanged. That is why every path that changes the stacks ends by calling
        /// it.
        /// </summary>
        public RelayCommand GoBackCommand => _goBackCommand ?? (_goBackCommand = new RelayCommand(
            () => Navigate(_backHistory, _forwardHistory), () => _backHistory.Count > 0));

        public RelayCommand GoForwardCommand => _goForwardCommand ?? (_goForwardCommand = new RelayCommand(
            () => Navigate(_forwardHistory, _backHistory), () => _forwardHistory.Count > 0));

        /// <summary>
        /// Up is enabled for a RestObject or a project. For a RestObject whose DecodedAncestors is
        /// null, GoUp still does nothing.
        /// </summary>
        public RelayCommand GoUpCommand => _goUpCommand ?? (_goUpCommand = new RelayCommand(
            () => GoUp().RunAsyncNoAwait(), () => _currentStatus?.ParentBrowsingNode is RestObject || _currentStatus?.ParentBrowsingNode is IWorkstationProject));

        /// <summary>
        /// A change of place made elsewhere becomes a history entry, unless it is transient (an
        /// adjustment the browsing view model makes on its own). Other status changes only update
        /// the current status, so going back keeps the current view, sort and search.
        /// </summary>
        private void HandleUIChangedMsg(MainViewModelStatusChangedMsg msg)
        {
            if (msg == null || msg.Sender == this || _currentStatus == null)
            {
                return;
            }

            // Works on a copy, so the new place can be compared with the current one before it
            // replaces it.
            var newStatus = new MainViewModelStatus(_currentStatus);
            switch (msg.ChangedUIElement)
            {
                case ChangedStatusElement.SmartFolder:
                    newStatus.BrowseObjectKey = (SmartFolder)msg.NewValue;
                    break;
                case ChangedStatusElement.ParentBrowsingNode:
                    // A value that is not a container becomes a null parent node.
                    newStatus.ParentBrowsingNode = msg.NewValue as IWorkstationContainer;
                    break;
                case ChangedStatusElement.MultipleUI:
                    // MultipleUI carries a whole status, but only its two place fields are taken.
                    // The current view, sort and search settings stay.
                    var status = msg.NewValue as MainViewModelStatus;
                    if (status == null)
                    {
                        return;
                    }
                    newStatus.BrowseObjectKey = status.BrowseObjectKey;
                    newStatus.ParentBrowsingNode = status.ParentBrowsingNode;
                    break;
                case ChangedStatusElement.ViewStyle:
                    // View, arrange, sort and search changes are written into _currentStatus in
                    // place and return early. They make no history entry and do not touch the
                    // snapshots already on the stacks.
                    _currentStatus.ViewStyle = (ViewStyle)msg.NewValue;
                    return;
                case ChangedStatusElement.ArrangeBy:
                    _currentStatus.ArrangeBy = (ArrangeBy)msg.NewValue;
                    return;
                case ChangedStatusElement.SortBy:
                    var sortByOrder = (SortByOrder)msg.NewValue;
                    _currentStatus.SortBy = sortByOrder.Sort;
                    _currentStatus.IsAscending = sortByOrder.IsAscending;
                    return;
                case ChangedStatusElement.SearchBy:
                    _currentStatus.SearchBy = (KeyValuePair<string, SearchOptions>)msg.NewValue;
                    return;
                default:
                    return;
            }

            // A transient message or an unchanged place adds no entry, and any real entry clears
            // the forward stack. For example, at A, moving to B gives back [A]. Back then gives
            // current A and forward [B]. Moving to C then gives back [A] and an empty forward
            // stack.
            if (!msg.IsTransient && (newStatus.BrowseObjectKey != _currentStatus.BrowseObjectKey || newStatus.ParentBrowsingNode != _currentStatus.ParentBrowsingNode))
            {
                _backHistory.Push(_currentStatus);
                _forwardHistory.Clear();
            }
            // The copy replaces the current status even when nothing was recorded, so the next
            // comparison uses the latest place.
            _currentStatus = newStatus;
            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Moves to the latest place of one history, keeping the current place in the other.
        /// </summary>
        private void Navigate(Stack<MainViewModelStatus> from, Stack<MainViewModelStatus> to)
        {
            if (from.Count == 0)
            {
                return;
            }
            var oldStatus = _currentStatus;
            var place = from.Pop();
            to.Push(oldStatus);
            // The new status keeps the current view settings and takes only the place from the
            // popped entry. The old status object moves to the other stack unchanged.
            _currentStatus = new MainViewModelStatus(oldStatus)
            {
                BrowseObjectKey = place.BrowseObjectKey,
                ParentBrowsingNode = place.ParentBrowsingNode
            };
            // The message carries both statuses so the browsing view model can apply the move.
            // Sender = this makes this object's own handler skip it.
            MessengerInstance.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.MultipleUI, oldStatus, _currentStatus) { Sender = this }, WindowId);
            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// A folder goes to its parent container (its project at the top), a project to its
        /// environment.
        /// </summary>
        private async Task GoUp()
        {
            IWorkstationContainer parent = null;
            var node = _currentStatus?.ParentBrowsingNode;
            if (node is RestObject restObject && restObject.DecodedAncestors != null)
            {
                // The lookup is awaited. A null result ends the method in the check below, with no
                // history change.
                parent = await _browsingRestObjectService.FindParentContainer(restObject, _cancellationTokenHelper.MutexCancellationToken);
            }
            else if (node is IWorkstationProject project)
            {
                parent = project.Environment as IWorkstationContainer;
            }
            if (parent == null)
            {
                return;
            }

            var oldNode = _currentStatus.ParentBrowsingNode;
            // Going up is recorded like an ordinary move: the current status is pushed and the
            // forward stack is cleared.
            _backHistory.Push(_currentStatus);
            _forwardHistory.Clear();
            _currentStatus = new MainViewModelStatus(_currentStatus) { ParentBrowsingNode = parent };
            // Only the parent node changes, so the message carries the old and the new node rather
            // than whole statuses.
            MessengerInstance.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.ParentBrowsingNode, oldNode, parent) { Sender = this }, WindowId);
            RaiseCanExecuteChanged();
        }

        private void RaiseCanExecuteChanged()
        {
            GoBackCommand.RaiseCanExecuteChanged();
            GoForwardCommand.RaiseCanExecuteChanged();
            GoUpCommand.RaiseCanExecuteChanged();
        }
    }
}
