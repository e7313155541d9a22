/*
 * Hosts a WPF window that passes save and insert file choices to system file dialogs by sending
 * MVVM Light messages, then reports the outcome. Dialog requests arrive either through the public
 * Show methods or through a NotificationMessageAction<Uri> that is registered under the view
 * model's WindowId on each DataContext change. Each path builds a dialog message with a selected
 * action and a canceled action, hides this window where needed, and sends the message. The chosen
 * file URI comes back through those actions. CanClose blocks closing on a unique-name check when
 * OverwritePrompt is set, and prompts the user when the name already exists.
 */
using System;
using System.IO;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Utils;

namespace Workstation.View.Widgets
{
    /// <summary>
    /// SaveFileDialogWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SaveFileDialogWindow : WorkStationWindowBase
    {
        /// <summary>
        /// Value returned by CanClose. It is reset to true only inside the overwrite check, so
        /// outside that branch the last stored value is returned.
        /// </summary>
        private bool _canClose = true;
        /// <summary>
        /// Static so the static dialog builders can read the localized titles. Each new window
        /// replaces the value for every instance.
        /// </summary>
        private static ILocalizedConstantsService _constantsService;
        private bool _overwritePrompt;

        public SaveFileDialogWindow(ILocalizedConstantsService localizedConstantsService)
        {
            InitializeComponent();
            _constantsService = localizedConstantsService;
        }

        /// <summary>
        /// Runs on each DataContext change and registers under the new view model's WindowId token,
        /// so only messages sent with that token reach DisplayOpenOrSaveDialog. The cast throws if
        /// the DataContext is not a WorkstationViewModelBase.
        /// </summary>
        protected override void WorkStationWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            base.WorkStationWindow_DataContextChanged(sender, e);
            var vm = (WorkstationViewModelBase)DataContext;
            Messenger.Default.Register<GalaSoft.MvvmLight.Messaging.NotificationMessageAction<Uri>>(this, vm.WindowId,
                DisplayOpenOrSaveDialog);
        }

        /// <summary>
        /// Defaults to false. Every file-selected action in this class sets it to true, and nothing
        /// here resets it.
        /// </summary>
        public static readonly DependencyProperty SaveToLocalResultProperty = DependencyProperty.Register(nameof(SaveToLocalResult), typeof(bool), typeof(SaveFileDialogWindow), new PropertyMetadata(false));

        public bool SaveToLocalResult
        {
            get { return (bool)GetValue(SaveToLocalResultProperty); }
            set { SetValue(SaveToLocalResultProperty, value); }
        }

        /// <summary>
        /// Sends a save dialog without hiding or closing this window and returns true at once. The
        /// real outcome reaches callback: true after viewModel.SaveToLocalCallback has received the
        /// chosen URI, or false on cancel.
        /// </summary>
        public bool? ShowOnlySaveToLocalDialog(Window owner, ISaveDialogViewModel viewModel, string defaultName, Action<bool> callback)
        {
            if(viewModel == null)
            {
                throw new ArgumentOutOfRangeException(nameof(viewModel),"The data context isn't set as expected");
            }

            Action<Uri> saveDialogFileSelected = (Uri selectedFileUri) =>
            {
                viewModel.SaveToLocalCallback(selectedFileUri);
                SaveToLocalResult = true;
                callback(true);
            };

            Action saveDialogCanceled = () =>
            {
                callback(false);
            };

            var fileDialog = GetSaveFileDialogCreator(defaultName, saveDialogFileSelected, saveDialogCanceled);
            Messenger.Default.Send(fileDialog);
            return true;
        }

        /// <summary>
        /// Hides this window, then sends a save dialog. Selecting a file stores its path in the
        /// SaveFileDialogViewModel, keeps callback and closes the window. The method returns true
        /// before the user has chosen anything.
        /// </summary>
        public bool? ShowSaveToLocalDialog(Window owner, string defaultName, Action<bool> callback)
        {
            var vm = DataContext as SaveFileDialogViewModel;
            if (vm == null)
            {
                throw new ArgumentOutOfRangeException("The data context isn't set as expected");
            }
            Action<Uri> saveDialogFileSelected = (Uri selectedFileUri) =>
            {
                // LocalPath turns the selected file URI into an operating-system path, which the
                // view model receives as FileName.
                vm.FileName = selectedFileUri.LocalPath;
                _callback = callback;
                SaveToLocalResult = true;
                CloseWindow(true);
            };

            Action saveDialogCanceled = () =>
            {
                // On cancel the window reopens modally only if a REST environment is available;
                // otherwise it keeps the callback and closes with a negative result.
                if (vm?.AnyRestEnvironmentAvailable ?? false)
                {
                    ShowModal(Owner, callback);
                }
                else
                {
                    _callback = callback;
                    CloseWindow(false);
                }
            };

            Hide();
            var fileDialog = GetSaveFileDialogCreator(defaultName, saveDialogFileSelected, saveDialogCanceled);
            Messenger.Default.Send(fileDialog);

            return true;
        }

        /// <summary>
        /// Handles messages registered in WorkStationWindow_DataContextChanged. message.Target
        /// carries the DialogType and message.Notification the default path. Selecting a file runs
        /// the message's own action before closing, and canceling shows this window again modally.
        /// The window is hidden before the switch, and DialogType values other than the two handled
        /// ones send no dialog.
        /// </summary>
        private void DisplayOpenOrSaveDialog(GalaSoft.MvvmLight.Messaging.NotificationMessageAction<Uri> message)
        {
            Action<Uri> saveDialogFileSelected = (Uri selectedFileUri) =>
            {
                message.Execute(selectedFileUri);
                SaveToLocalResult = true;
                CloseWindow(true);
            };

            Action saveDialogCanceled = () =>
            {
                ShowDialog();
            };

            Hide();

            switch ((DialogType)message.Target)
            {
                case DialogType.SaveDialog:
                    var fileDialogWindow = GetSaveFileDialogCreator(message.Notification, saveDialogFileSelected, saveDialogCanceled);
                    //The window id is the one for the owner of sender of this message (the window initiator),
                    //not for this current file dialog window.
                    fileDialogWindow.ParentWindowId = GetOwnerWindowId();
                    Messenger.Default.Send(fileDialogWindow);
                    break;

                case DialogType.InsertDialog:
                    var insertFileDialogWindow = GetInsertFileDialog(message.Notification, saveDialogFileSelected, saveDialogCanceled);
                    insertFileDialogWindow.ParentWindowId = GetOwnerWindowId();
                    Messenger.Default.Send(insertFileDialogWindow);
                    break;
            }
        }

        /// <summary>
        /// Uses the same fields as the save builder, except that it sets no overwrite prompt and
        /// uses the insert title.
        /// </summary>
        private static CreateSystemOpenFileDialogMessage GetInsertFileDialog(string defaultName, Action<Uri> onSelected, Action onCanceled)
        {
            return new CreateSystemOpenFileDialogMessage(onSelected)
            {
                DefaultExt = "*.evrelor",
                CheckPathExists = true,
                FileName = Path.GetFileName(defaultName),
                InitialDirectory = Path.GetDirectoryName(defaultName),
                Filter = "CallaVia File|*.evrelor",
                Title = _constantsService.InsertFromLocalText,
                OnCanceled = onCanceled
            };
        }

        /// <summary>
        /// Splits defaultName so the dialog opens in its folder. For example, C:\work\plan.evrelor
        /// gives FileName plan.evrelor and InitialDirectory C:\work.
        /// </summary>
        private static CreateSystemSaveFileDialogMessage GetSaveFileDialogCreator(string defaultName, Action<Uri> onSelected, Action onCanceled)
        {
            return new CreateSystemSaveFileDialogMessage(onSelected)
            {
                DefaultExt = "*.evrelor",
                CheckPathExists = true,
                OverwritePrompt = true,
                FileName = Path.GetFileName(defaultName),
                InitialDirectory = Path.GetDirectoryName(defaultName),
                Filter = "CallaVia File|*.evrelor",
                Title = _constantsService.SaveAsLocalText,
                OnCanceled = onCanceled
            };
        }

        public bool OverwritePrompt
        {
            get { return _overwritePrompt; }
            set { _overwritePrompt = value; }
        }

        /// <summary>
        /// Returns false while a name conflict is pending. If IsUniqueName fails and sets
        /// exceptionHappen, a yes/no prompt appears whose yes action allows overwriting and closes
        /// the window again. Without exceptionHappen, only an information message is shown and the
        /// window stays open.
        /// </summary>
        public override bool CanClose
        {
            get
            {
                if (OverwritePrompt && DataContext is SaveFileDialogViewModel)
                {
                    var viewModel = (SaveFileDialogViewModel)(DataContext);
                    _canClose = true;
                    bool exceptionHappen = false;
                    if (!viewModel.IsUniqueName(out exceptionHappen))
                    {
                        if (exceptionHappen)
                        {
                            Action yesAction = () =>
                            {
                                _canClose = true;
                                viewModel.CanOverwrite = true;
                                CloseWindow(true);
                            };
                            MessageBoxHelpers.PopupYesNoConfirmation(string.Format(Constants.CONFIRM_REPLACE_OBJECT, viewModel.FileName),
                                viewModel.WindowId, yesAction);
                            _canClose = false;
                        }
                        else
                        {
                            MessageBoxHelpers.PopupInfoMessage(string.Format(Constants.EXISTING_OBJECT_FOUND, viewModel.FileName), viewModel.WindowId);
                            _canClose = false;
                        }
                    }
                }
                return _canClose;
            }
        }

        /// <summary>
        /// Null when there is no Owner or the Owner is not a WorkStationWindowBase. The dialog
        /// message then carries a null ParentWindowId.
        /// </summary>
        private string GetOwnerWindowId()
        {
            return (Owner as WorkStationWindowBase)?.WindowId;
        }
    }
}
