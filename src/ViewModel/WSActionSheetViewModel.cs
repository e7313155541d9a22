/*
 * Backs an action sheet with a title, a message and labelled options, each tied to a number that
 * the view passes back to GenericOptionCommand. InitiateActionSheet sets the texts and rebuilds
 * both action tables through GenerateOptions, so it must run before the command executes, since
 * the command reads those tables. The command runs the action stored under that number and, unless
 * the action returns false, sends a Close message.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Workstation.View.Services;
using Workstation.ViewModel;
using System.Threading.Tasks;

namespace Workstation.ViewModel
{
    public class WSActionSheetViewModel : WorkstationViewModelBase
    {
        /// <summary>
        /// Label and number pairs shown to the user; numbering starts at 1, and the numbers key the
        /// two action tables below.
        /// </summary>
        private List<KeyValuePair<string, int>> _optionalActions;
        /// <summary>
        /// Synchronous actions by option number; labels whose delegate was null get an option but
        /// no entry here.
        /// </summary>
        private Dictionary<int, Func<bool>> _actions;
        private Dictionary<int, Func<Task<bool>>> _asyncActions;

        /// <param name="actions">
        /// if the function call returns FALSE the view will not close after the function call
        /// </param>
        public void InitiateActionSheet(string infoText, string caption, List<KeyValuePair<string, Func<bool>>> actions, List<KeyValuePair<string, Func<Task<bool>>>> asyncActions)
        {
            this.Title = caption;
            this.InteractiveMessage = infoText;

            // Assigned to the field, not the property, so no OptionalActions change notification
            // is raised here.
            this._optionalActions = this.GenerateOptions(actions, asyncActions);
        }

        public List<KeyValuePair<string, int>> OptionalActions
        {
            get
            {
                return _optionalActions;
            }

            set
            {
                _optionalActions = value;
                RaisePropertyChanged("OptionalActions");
            }
        }

        /// <summary>
        /// Numbers synchronous actions first, then awaitable ones; an awaitable action whose label
        /// matches a synchronous label reuses that number. Example: sync [Save→f, Skip→null] and
        /// async [Skip→g, Upload→h] give Save=1, Skip=2, Upload=3, with _actions {1:f} and
        /// _asyncActions {2:g, 3:h}.
        /// </summary>
        private List<KeyValuePair<string, int>> GenerateOptions(List<KeyValuePair<string, Func<bool>>> originalActions, List<KeyValuePair<string, Func<Task<bool>>>> originalAwaitableActions)
        {
            this._actions = new Dictionary<int, Func<bool>>();
            this._asyncActions = new Dictionary<int, Func<Task<bool>>>();
            var options = new List<KeyValuePair<string, int>>();
            Dictionary<string, int> optionDictionary = new Dictionary<string, int>();
            var index = 0;

            originalActions?.ForEach((p) =>
            {
                index++;
                if (p.Value != null)
                {
                    _actions.Add(index, p.Value);
                }
                // On a repeated synchronous label the later number overwrites the earlier, though
                // both entries stay in options.
                optionDictionary[p.Key] = index;
                options.Add(new KeyValuePair<string, int>(p.Key, index));
            });

            originalAwaitableActions?.ForEach((p) =>
            {
                if (optionDictionary.ContainsKey(p.Key))
                {
                    var freeSlot = optionDictionary[p.Key];
                    // Add throws if this slot already holds an awaitable action, as when two
                    // awaitable labels match one synchronous label.
                    _asyncActions.Add(freeSlot, p.Value);
                }
                else
                {
                    // Awaitable labels are not recorded in optionDictionary, so repeated new
                    // labels each get their own number.
                    _asyncActions.Add(++index, p.Value);
                    options.Add(new KeyValuePair<string, int>(p.Key, index));
                }
            });

            return options;
        }

        private RelayCommand<int> _genericOptionCommand;
        /// <summary>
        /// Gets the GenericOptionCommand.
        /// </summary>
        public RelayCommand<int> GenericOptionCommand
        {
            get
            {
                return _genericOptionCommand ?? (_genericOptionCommand = new RelayCommand<int>(
                    async (index) =>
                    {
                        // Close the window if the action returns true
                        bool doCloseView = true;

                        // Synchronous entries are checked first, so an awaitable action sharing a
                        // slot runs only when the synchronous delegate was null. An unknown number
                        // runs nothing and still closes the view.
                        if (_actions.ContainsKey(index))
                        {
                            doCloseView = _actions[index]();
                        }
                        else if (_asyncActions.ContainsKey(index))
                        {
                            doCloseView = await _asyncActions[index]();
                        }

                        // WindowId is the Messenger token, so only recipients registered with that
                        // token receive the Close message.
                        if (doCloseView)
                            Messenger.Default.Send<GenericMessage<WindowActions>>(new GenericMessage<WindowActions>(WindowActions.Close), WindowId);
                    }));
            }
        }

        private string _title = null;

        /// <summary>
        /// Gets the Title property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }


        private string _interactiveMessage = null;

        public string InteractiveMessage
        {
            get
            {
                return _interactiveMessage;
            }
            set
            {
                _interactiveMessage = value;
                RaisePropertyChanged("InteractiveMessage");
            }
        }

        /// <summary>
        /// Not set by InitiateActionSheet; callers assign it directly.
        /// </summary>
        private string _additionalInformation = null;

        public string AdditionalInformation
        {
            get
            {
                return _additionalInformation;
            }
            set
            {
                _additionalInformation = value;
                RaisePropertyChanged("AdditionalInformation");
            }
        }
    }
}
