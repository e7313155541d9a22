/*
 * Base window that lets other layers drive it through messages. When its DataContext becomes a
 * WorkstationViewModelBase, it registers for GenericMessage<WindowActions> under that view model's
 * WindowId and runs each action through WorkstationDispatcher. Actions cover closing, window
 * state, focus, visibility, a counted busy indicator, and enabling or disabling close. The close
 * setting feeds CanCloseWindow and both window commands. Title is kept as a truncated copy of
 * TruncatingTitle and is recomputed when either the text or the maximum length changes.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel;

namespace Workstation.View
{
    using System;

    public class WorkStationWindowBase : CustomizeWindowBase
    {
        public WorkStationWindowBase()
        {
            this.DataContextChanged += WorkStationWindow_DataContextChanged;
        }

        protected virtual void WorkStationWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Drops any earlier registration first, so a swapped or cleared DataContext no longer
            // receives the old view model's messages.
            Messenger.Default.Unregister(this);
            var vm = this.DataContext as WorkstationViewModelBase;
            if (vm != null)
            {
                WindowId = vm.WindowId;

                // The token limits delivery to messages sent for this view model's WindowId.
                Messenger.Default.Register<GenericMessage<WindowActions>>(this, vm.WindowId, msg => WorkstationDispatcher.Invoke(() => DoWindowAction(msg.Content)), false);
            }
        }

        private int _busyCount = 0;

        /// <summary>
        /// Counts outstanding ShowBusy requests, and IsBusy stays true until each one is matched by
        /// a HideBusy; for example, two shows and one hide leave a count of 1, which is still busy.
        /// Going below zero throws, but only after the field has been stored.
        /// </summary>
        protected int BusyCount 
        {
            get { return _busyCount; }
            set 
            {
                _busyCount = value;

                if (_busyCount < 0)
                    throw new IndexOutOfRangeException("BusyCount");

                IsBusy = _busyCount > 0;
            }
        }


        /// <summary>
        /// The standard actions performed by a window, service rpovided to control window from other layer.
        /// </summary>
        /// <param name="windowAction"></param>
        protected void DoWindowAction(WindowActions windowAction)
        {
            switch (windowAction)
            {
                case WindowActions.None:
                    break;

                // Close is ignored while closing is disabled, whereas Cancel below closes
                // regardless.
                case WindowActions.Close:
                    if(CanClose)
                        CloseWindow(true);
                    break;

                case WindowActions.Cancel:
                    CloseWindow(false);
                    break;

                case WindowActions.Minimize:
                    WindowState = WindowState.Minimized;
                    break;

                case WindowActions.NormalSize:
                    WindowState = WindowState.Normal;
                    break;

                case WindowActions.Maximize:
                    WindowState = WindowState.Maximized;
                    break;

                case WindowActions.Zoom:
                    ZoomWindow();
                    break;

                case WindowActions.Focus:
                    // A minimized window is restored before activation so that it becomes visible.
                    if (WindowState == WindowState.Minimized)
                        WindowState = WindowState.Normal;

                    Activate();
                    this.Focus();
                    break;

                case WindowActions.Hide:
                    this.Hide();
                    break;

                case WindowActions.Show:
                    this.ShowWindow();
                    break;

                case WindowActions.ShowBusy:
                    BusyCount++;
                    break;

                case WindowActions.HideBusy:
                    BusyCount--;
                    break;

                case WindowActions.DisableClose:
                    CanClose = false;
                    break;

                case WindowActions.EnableClose:
                    CanClose = true;
                    break;
                default:
                    break;
            }
        }

        private bool _canClose = true;

        public virtual bool CanClose
        {
            get { return _canClose; }
            // Only the DisableClose and EnableClose actions change this value, and each change
            // makes both window commands re-query whether they can execute.
            private set 
            { 
                _canClose = value;
                CancelWindowCommand.RaiseCanExecuteChanged();
                CloseWindowCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Reports CanClose to the base class's close check.
        /// </summary>
        protected override bool CanCloseWindow()
        {
            return CanClose;
        }

        #region TruncatingTitle

        /// <summary>
        /// The default maximum is 50 characters. Values below
        /// StringExtensions.GetMinTruncateLength() are coerced to UnsetValue, so the property
        /// system rejects them.
        /// </summary>
        public static readonly DependencyProperty TruncatingTitleMaxLengthProperty =
            DependencyProperty.Register("TruncatingTitleMaxLength"
                    , typeof (int)
                    , typeof (WorkStationWindowBase)
                    , new PropertyMetadata(50, TruncatingTitleMaxLengthChanged, CoerceTruncatingTitleMaxLength));

        public int TruncatingTitleMaxLength
        {
            get { return (int)GetValue(TruncatingTitleMaxLengthProperty); }
            set { SetValue(TruncatingTitleMaxLengthProperty, value); }
        }

        static void TruncatingTitleMaxLengthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var window = sender as WorkStationWindowBase;
            if (window == null)
                return;

            // Re-applies the new limit to the stored full title, so Title updates without the text
            // being set again.
            var truncatString = StringExtensions.TruncateString(window.TruncatingTitle, (int)args.NewValue);
            window.SetValue(TitleProperty, truncatString);
        }

        static object CoerceTruncatingTitleMaxLength(DependencyObject d, object baseValue)
        {
            var lenLimit = (int)baseValue;
            if (lenLimit < StringExtensions.GetMinTruncateLength())
                return DependencyProperty.UnsetValue;

            return lenLimit;
        }

        public static readonly DependencyProperty TruncatingTitleProperty =
            DependencyProperty.Register("TruncatingTitle"
                    , typeof(string)
                    , typeof(WorkStationWindowBase)
                    , new PropertyMetadata(string.Empty, TruncatingTitleChanged));

        public string TruncatingTitle
        {
            get { return (string)GetValue(TruncatingTitleProperty); }
            set { SetValue(TruncatingTitleProperty, value); }
        }

        static void TruncatingTitleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var window = sender as WorkStationWindowBase;
            if (window == null)
                return;

            // A null title gives an empty Title; any other text is cut to the current maximum
            // length.
            var truncatString = (args.NewValue != null ? StringExtensions.TruncateString(args.NewValue.ToString(), window.TruncatingTitleMaxLength) : null) ?? string.Empty;
            window.SetValue(TitleProperty, truncatString);
        }
        #endregion

        /// <summary>
        /// Set from the view model on each DataContext change, and kept when the new context is not
        /// a WorkstationViewModelBase.
        /// </summary>
        public string WindowId { get; private set; }
    }
}
