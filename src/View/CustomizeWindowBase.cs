/*
 * Implements a custom-chrome WPF window whose control template supplies the title bar, caption
 * buttons, eight resize grips and an adorner mask. OnApplyTemplate wires the grips, and a Loaded
 * handler on the template grid wires header dragging and the caption buttons to lazily built
 * commands. The ShowModal overloads fake modality: each owner window is blocked (by its IsBlocked
 * mask or by native disabling) and re-activates this window while it is open. CloseWindow records
 * the result, closes, then runs the stored callback. A window hook rewrites the maximized bounds
 * so a maximized window fits the work area.
 */
namespace Workstation.View {
    using GalaSoft.MvvmLight.Command;
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using Workstation.View.Extensions;
    using Workstation.View.Widgets.Adorners;

    public class CustomizeWindowBase : Window {
        /// <summary>
        /// Names of the template parts looked up in OnApplyTemplate and InitGridEvent; the template
        /// must use these exact names, and the eight grip names must contain "left", "right", "top"
        /// or "bottom" because Resizing_Form picks the edge by substring.
        /// </summary>
        private const string LEFTSIZEGRIP = "LeftSizeGrip";
        private const string RIGHTSIZEGRIP = "RightSizeGrip";
        private const string TOPSIZEGRIP = "TopSizeGrip";
        private const string BOTTOMSIZEGRIP = "BottomSizeGrip";
        private const string TOPLEFTSIZEGRIP = "TopLeftSizeGrip";
        private const string BOTTOMRIGHTSIZEGRIP = "BottomRightSizeGrip";
        private const string TOPRIGHTSIZEGRIP = "TopRightSizeGrip";
        private const string BOTTOMLEFTSIZEGRIP = "BottomLeftSizeGrip";
        private const string HEADERBAR = "HeaderBar";
        private const string CLOSEWINDOWBUTTON = "WindowCloseButton";
        private const string RESTOREWINDOWBUTTON = "WindowRestoreButton";
        private const string MINIMIZEWINDOWBUTTON = "WindowMinimizeButton";
        private const string WINDOWCONTENT = "MainWindowContentPresenter";
        private const string ADORNEDCONTROL = "AdornedControl";
        private const string HEADERMASKCANVAS = "HeaderMaskCanvas";
        #region Dependency Properties(Title, )

        #region HorizontalAlignment : TitleAlignment
        /// <summary>
        /// Title. default value is Left
        /// </summary>
        public static readonly DependencyProperty TitleAlignmentProperty = DependencyProperty.Register(
            nameof(TitleAlignment),
            typeof(HorizontalAlignment),
            typeof(CustomizeWindowBase),
            new PropertyMetadata(HorizontalAlignment.Left));

        /// <summary>
        /// Gets or sets title
        /// </summary>
        public HorizontalAlignment TitleAlignment {
            get { return (HorizontalAlignment)GetValue(TitleAlignmentProperty); }
            set { SetValue(TitleAlignmentProperty, value); }
        }

        #endregion
        #region ToolTip : titleToolTip
        /// <summary>
        /// Title.提示
        /// </summary>
        public static readonly DependencyProperty TitleToolTipProperty = DependencyProperty.Register(
            nameof(TitleToolTip),
            typeof(ToolTip),
            typeof(CustomizeWindowBase),
            new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets title tooltip
        /// </summary>
        public ToolTip TitleToolTip {
            get { return (ToolTip)GetValue(TitleToolTipProperty); }
            set { SetValue(TitleToolTipProperty, value); }
        }

        #endregion
        #region WindowStyle : CustomizeWindowStyle
        /// <summary>
        ///      Window Style
        /// </summary>
        public static readonly DependencyProperty CustomizeWindowStyleProperty = DependencyProperty.Register(
            nameof(CustomizeWindowStyle),
            typeof(WindowStyle),
            typeof(CustomizeWindowBase),
            new PropertyMetadata(WindowStyle.SingleBorderWindow));

        /// <summary>
        /// Gets or sets CustomizeWindowStyle
        /// </summary>
        public WindowStyle CustomizeWindowStyle {
            get { return (WindowStyle)GetValue(CustomizeWindowStyleProperty); }
            set { SetValue(CustomizeWindowStyleProperty, value); }
        }
        #endregion

        #region ResizeMode CustomizeResizeMode
        /// <summary>
        /// Read by IsResizable to decide whether the grips and double-click zoom are enabled, and
        /// by CanZoom, which disables zoom only for CanMinimize; NoResize still lets
        /// ZoomWindowCommand run.
        /// </summary>
        public static readonly DependencyProperty CustomizeResizeModeProperty = DependencyProperty.Register(
            nameof(CustomizeResizeMode),
            typeof(ResizeMode),
            typeof(CustomizeWindowBase),
            new PropertyMetadata(ResizeMode.CanResize));
        public ResizeMode CustomizeResizeMode {
            get { return (ResizeMode)GetValue(CustomizeResizeModeProperty); }
            set { SetValue(CustomizeResizeModeProperty, value); }
        }

        #endregion

        #region 菜单UserControl : menuContentControl
        /// <summary>
        ///      菜单
        /// </summary>
        public static readonly DependencyProperty MenuContentControlProperty = DependencyProperty.Register(
            nameof(MenuContentControl),
            typeof(ContentControl),
            typeof(CustomizeWindowBase),
            new PropertyMetadata(null));

        /// <summary>
        /// 获取或设置菜单
        /// </summary>
        public ContentControl MenuContentControl {
            get { return (ContentControl)GetValue(MenuContentControlProperty); }
            set { SetValue(MenuContentControlProperty, value); }
        }
        #endregion

        #region HeaderBarFontSize : 字号

        /// <summary>
        /// 菜单字体大小。默认值为12，可绑定到ViewMddel中。
        /// </summary>
        public static readonly DependencyProperty HeaderBarFontSizeProperty = DependencyProperty.Register(
            nameof(HeaderBarFontSize),
            typeof(double),
            typeof(CustomizeWindowBase),
            new PropertyMetadata((double)12));

        /// <summary>
        /// 获取或设置菜单字体大小
        /// </summary>
        public double HeaderBarFontSize {
            get {
                return (double)GetValue(HeaderBarFontSizeProperty);
            }
            set {
                SetValue(HeaderBarFontSizeProperty, value);
            }
        }

        #endregion

        #region TitleBarHeight 窗口标题栏高度
        /// <summary>
        /// 窗口标题栏高度，默认值为36个单位
        /// </summary>
        public static readonly DependencyProperty TitleBarHeightProperty = DependencyProperty.Register(
            nameof(TitleBarHeight),
            typeof(double),
            typeof(CustomizeWindowBase),
            new PropertyMetadata((double)36));

        /// <summary>
        /// Added to ContentHeight to get the window Height and to MinHeight and MaxHeight in
        /// GetValidHeight, so changing it shifts every height the class computes.
        /// </summary>
        public double TitleBarHeight {
            get {
                return (double)GetValue(TitleBarHeightProperty);
            }
            set {
                SetValue(TitleBarHeightProperty, value);
            }
        }

        #endregion

        #region TitleBarBackground 窗口标题栏背景颜色
        /// <summary>
        /// 窗口标题栏背景颜色，默认值为白色
        /// </summary>
        public static readonly DependencyProperty TitleBarBackgroundProperty = DependencyProperty.Register(
            nameof(TitleBarBackground),
            typeof(Brush),
            typeof(CustomizeWindowBase),
            new PropertyMetadata(Brushes.White));

        public Brush TitleBarBackground {
            get {
                return (Brush)GetValue(TitleBarBackgroundProperty);
            }
            set {
                SetValue(TitleBarBackgroundProperty, value);
            }
        }

        #endregion

        #region TitleBarForeground 窗口标题栏前景颜色
        /// <summary>
        /// 窗口标题栏前景颜色，默认值为黑色
        /// </summary>
        public static readonly DependencyProperty TitleBarForegroundProperty = DependencyProperty.Register(
            nameof(TitleBarForeground),
            typeof(Brush),
            typeof(CustomizeWindowBase),
            new PropertyMetadata(Brushes.Black));

        public Brush TitleBarForeground {
            get {
                return (Brush)GetValue(TitleBarForegroundProperty);
            }
            set {
                SetValue(TitleBarForegroundProperty, value);
            }
        }

        #endregion

        #region WindowBorderBrush 窗口线框颜色

        public static readonly DependencyProperty WindowBorderBrushProperty = DependencyProperty.Register(
            nameof(WindowBorderBrush),
            typeof(Brush),
            typeof(CustomizeWindowBase),
            new PropertyMetadata(Brushes.Black));

        public Brush WindowBorderBrush {
            get {
                return (Brush)GetValue(WindowBorderBrushProperty);
            }
            set {
                SetValue(WindowBorderBrushProperty, value);
            }
        }
        #endregion

        #region CaptionIconSize 窗口Caption图标大小

        /// <summary>
        /// 窗口Caption图标大小,默认值22
        /// </summary>
        public static readonly DependencyProperty CaptionIconSizeProperty = DependencyProperty.Register(
            nameof(CaptionIconSize),
            typeof(double),
            typeof(CustomizeWindowBase),
            new PropertyMetadata((double)22));

        public double CaptionIconSize {
            get {
                return (double)GetValue(CaptionIconSizeProperty);
            }
            set {
                SetValue(CaptionIconSizeProperty, value);
            }
        }

        #endregion

        #region CaptionImage 窗口Caption图标

        /// <summary>
        /// 窗口Caption图标
        /// </summary>
        public static readonly DependencyProperty CaptionImageProperty = DependencyProperty.Register(
            nameof(CaptionImage),
            typeof(Image),
            typeof(CustomizeWindowBase),
            new PropertyMetadata(null));

        public Image CaptionImage {
            get {
                return (Image)GetValue(CaptionImageProperty);
            }
            set {
                SetValue(CaptionImageProperty, value);
            }
        }

        #endregion

        #region IconTemplate 窗口Caption图标模板

        /// <summary>
        /// 窗口Caption图标
        /// </summary>
        public static readonly DependencyProperty IconTemplateProperty = DependencyProperty.Register(
            nameof(IconTemplate),
            typeof(DataTemplate),
            typeof(CustomizeWindowBase),
            new PropertyMetadata(null));

        public DataTemplate IconTemplate {
            get {
                return (DataTemplate)GetValue(IconTemplateProperty);
            }
            set {
                SetValue(IconTemplateProperty, value);
            }
        }

        #endregion
        #region ContentHeight 窗口内容高度

        /// <summary>
        /// 窗口内容高度（不含标题栏）
        /// </summary>
        public static readonly DependencyProperty ContentHeightProperty = DependencyProperty.Register(
            nameof(ContentHeight),
            typeof(double),
            typeof(CustomizeWindowBase),
            new PropertyMetadata(0d, new PropertyChangedCallback(ContentHeightChanged)));
        /// <summary>
        /// The getter does not read the stored ContentHeight value; it derives it from the live
        /// Height minus TitleBarHeight, while the setter stores the value and lets
        /// ContentHeightChanged push it into Height.
        /// </summary>
        public double ContentHeight {
            get {
                return (double)GetValue(Window.HeightProperty) - (double)GetValue(TitleBarHeightProperty);
            }
            set {
                SetValue(ContentHeightProperty, value);
            }
        }

        /// <summary>
        /// Turns a content height into a full window height by adding the title bar; with the
        /// default TitleBarHeight of 36, setting ContentHeight to 400 sets Height to 436. WPF only
        /// raises this callback when the stored value changes, so setting the same content height
        /// twice does not resize the window again.
        /// </summary>
        private static void ContentHeightChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            var window = sender as CustomizeWindowBase;
            if (window != null) {
                var titleBarHeihgt = (double)window.GetValue(TitleBarHeightProperty);
                window.Height = (double)e.NewValue + titleBarHeihgt;
            }
        }
        #endregion
        #region MaskColor Property

        public static readonly DependencyProperty MaskColorProperty = DependencyProperty.Register(
            nameof(MaskColor),
            typeof(Brush),
            typeof(CustomizeWindowBase),
            new PropertyMetadata(Brushes.LightGray));

        public Brush MaskColor {
            get {
                return (Brush)GetValue(MaskColorProperty);
            }
            set {
                SetValue(MaskColorProperty, value);
            }
        }

        #endregion

        #region Mask Opacity
        public static readonly DependencyProperty MaskOpacityProperty = DependencyProperty.Register(
            nameof(MaskOpacity),
            typeof(double),
            typeof(CustomizeWindowBase),
            new PropertyMetadata(0.2));

        public double MaskOpacity {
            get {
                return (double)GetValue(MaskOpacityProperty);
            }
            set {
                SetValue(MaskOpacityProperty, value);
            }
        }
        #endregion
        #region IsBusy
        /// <summary>
        /// Together with IsBlocked this drives the adorner mask; both change callbacks call
        /// ShowAdorner, which shows the mask while either flag is true.
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            nameof(IsBusy),
            typeof(bool),
            typeof(CustomizeWindowBase),
            new FrameworkPropertyMetadata(false, IsBusy_PropertyChanged));

        public bool IsBusy {
            get {
                return (bool)GetValue(IsBusyProperty);
            }
            set {
                SetValue(IsBusyProperty, value);
            }
        }

        /// <summary>
        /// Set by SetWindowEnable when another window of this type shows a modal over this one, so
        /// this window is masked instead of natively disabled.
        /// </summary>
        public static readonly DependencyProperty IsBlockedProperty = DependencyProperty.Register(
            nameof(IsBlocked),
            typeof(bool),
            typeof(CustomizeWindowBase),
            new PropertyMetadata(false, IsBlockPropertyChanged));

        public bool IsBlocked {
            get {
                return (bool)GetValue(IsBlockedProperty);
            }
            set {
                SetValue(IsBlockedProperty, value);
            }
        }

        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// Makes WPF look up the theme style keyed by this type, which is where the named template
        /// parts come from.
        /// </summary>
        static CustomizeWindowBase() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomizeWindowBase), new FrameworkPropertyMetadata(typeof(CustomizeWindowBase)));
        }

        /// <summary>
        /// The hook is added on SourceInitialized because the HWND does not exist earlier;
        /// StateChanged keeps the grips in step with maximize and restore.
        /// </summary>
        public CustomizeWindowBase() {
            SourceInitialized += Window_SourceInitialized;
            StateChanged += Window_StateChanged;
        }
        #endregion

        /// <summary>
        /// Shows this window modally over a given parent: the parent is blocked and brought back
        /// when this closes. With a null parent it falls back to ShowModal, which blocks every
        /// other open window instead; the callback is still kept because it is stored first.
        /// </summary>
        public void ShowModal(Window parentWindow, Action<bool> callback = null) {
            _callback = callback;

            if (parentWindow == null) {
                ShowModal();
                return;
            }

            Owner = parentWindow;
            AttachActivate(parentWindow);

            Closed += (s, e) => parentWindow.Activate();
            ShowWindow();
        }

        /// <summary>
        /// Shows the window without an owner so it is independent; the callback is stored for
        /// CloseWindow to run with the dialog result.
        /// </summary>
        public void ShowWindow(Action<bool> callback) {
            this._callback = callback;
            if (Owner != null) {
                Owner = null;
            }

            ShowWindow();
        }

        /// <summary>
        /// Blocks the parent and subscribes it so activating the parent brings this window to the
        /// front; the Closed handler undoes both the subscriptions and the blocking, so the parent
        /// is usable again once this window closes.
        /// </summary>
        private void AttachActivate(Window parentWindow) {
            parentWindow.Activated += ActivatedEventHandle;
            parentWindow.Closed += RemoveActivatedEventHandle;

            SetWindowEnable(parentWindow, false);
            Closed += (s, e) => {
                if (parentWindow != null) {
                    parentWindow.Activated -= ActivatedEventHandle;
                    parentWindow.Closed -= RemoveActivatedEventHandle;
                    SetWindowEnable(parentWindow, true);
                }
            };
        }

        /// <summary>
        /// Windows of this type are blocked through IsBlocked, which shows their mask and keeps
        /// them responsive to paint; any other window is natively disabled, unless the IsModal
        /// extension reports it as modal, in which case it is left as is.
        /// </summary>
        private static void SetWindowEnable(Window window, bool isEnabled) {
            if (window is CustomizeWindowBase customizeWindow) {
                customizeWindow.IsBlocked = !isEnabled;
            }
            else if (!window.IsModal()) {
                NativeMethods.SetNativeEnabled(window, isEnabled);
            }
        }
        /// <summary>
        /// The confirmed callback is wrapped so it runs only when the dialog result is true; with a
        /// null argument any previously stored callback is kept.
        /// </summary>
        public void ShowModal(Action confirmedCallback = null) {
            if (confirmedCallback != null) {
                _callback = new Action<bool>(dialogResult => {
                    if (dialogResult) {
                        confirmedCallback();
                    }
                });
            }

            // Every other open application window is blocked and subscribed, not just the owner;
            // the last active one found becomes the parent.
            if (System.Windows.Application.Current?.Windows != null) {
                Window parentWindow = null;
                foreach (Window window in System.Windows.Application.Current.Windows) {
                    if (window != this) {
                        AttachActivate(window);
                        if (window.IsActive) {
                            parentWindow = window;
                        }
                    }
                }

                // If no window was active, the main window is used as owner unless this window is
                // itself the main window, which would make it its own owner.
                if (parentWindow == null && System.Windows.Application.Current.MainWindow != this) {
                    parentWindow = System.Windows.Application.Current.MainWindow;
                }
                if (Owner == null && parentWindow != null) {
                    Owner = parentWindow;
                }

                // Owner is read when the window closes, so an owner set by the caller before this
                // call is the one re-activated.
                Closed += (s, e) => Owner?.Activate();
            }

            ShowWindow();
            Activate();
        }

        /// <summary>
        /// Set by CloseWindow to the dialog result, so it is true only after a confirming close and
        /// false after a cancel.
        /// </summary>
        public bool IsClosed { get; protected set; }

        /// <summary>
        /// When the thread is already inside a modal loop (another ShowDialog is running), a nested
        /// ShowDialog is used so this window is not left behind the running dialog; otherwise a
        /// modeless Show is used and modality comes from the blocking done by the callers.
        /// </summary>
        protected void ShowWindow() {
            if (System.Windows.Interop.ComponentDispatcher.IsThreadModal) {
                ShowDialog();
            }
            else {
                Show();
            }
        }

        /// <summary>
        /// Toggles between Normal and Maximized; a Minimized window also goes to Normal.
        /// </summary>
        protected void ZoomWindow() {
            if (this.WindowState == WindowState.Normal) {
                this.WindowState = WindowState.Maximized;
            }
            else {
                this.WindowState = WindowState.Normal;
            }
        }

        /// <summary>
        /// Result handling runs in order: record IsClosed, set DialogResult if shown as a dialog,
        /// close on the UI thread, then invoke the stored callback with the result.
        /// </summary>
        protected void CloseWindow(bool dialogResult) {
            IsClosed = dialogResult;
            TrySetDialogResult(dialogResult);
            // Invoke runs synchronously, so the window is closed and its Closed handlers
            // (unblocking and re-activating owners) have run before the callback is invoked.
            Application.Current.Dispatcher.Invoke((Action)(() => {
                Close();
            }));
            // _callback is typed as Delegate, so it is called through DynamicInvoke with the bool
            // as its single argument; both stored forms are Action<bool>.
            if (_callback != null) {
                _callback.DynamicInvoke(dialogResult);
            }
        }

        /// <summary>
        /// WPF throws if DialogResult is set on a window not shown through ShowDialog, so it is set
        /// only when a modal loop is running, the window is visible and IsModal reports it as
        /// modal.
        /// </summary>
        protected void TrySetDialogResult(bool dialogResult) {
            if (System.Windows.Interop.ComponentDispatcher.IsThreadModal && Visibility == Visibility.Visible && this.IsModal()) {
                this.DialogResult = dialogResult;
            }
        }

        /// <summary>
        /// Bring this window back to the front when the parent window is activated.
        /// </summary>
        private void ActivatedEventHandle(object sender, EventArgs e) {
            // A window minimized through MinimizeWindowCommand stays minimized on the first parent
            // activation and the flag is cleared, so the next activation restores it; a window
            // minimized any other way is restored at once. Activate is called in both cases.
            if (!IsActive) {
                if (WindowState == WindowState.Minimized) {
                    if (_isMinimizedByUser) {
                        _isMinimizedByUser = false;
                    }
                    else {
                        WindowState = WindowState.Normal;
                    }
                }
                Activate();
            }
        }

        /// <summary>
        /// Remove Activate event when the parent window is closed.
        /// </summary>
        private void RemoveActivatedEventHandle(object sender, EventArgs e) {
            // Only the Activated subscription is removed here; the Closed subscription and the
            // blocking are undone by the handler added in AttachActivate when this window closes.
            Window installedWindow = sender as Window;
            if (installedWindow != null) {
                installedWindow.Activated -= ActivatedEventHandle;
            }
        }

        private static void IsBusy_PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            (sender as CustomizeWindowBase)?.ShowAdorner();
        }

        /// <summary>
        /// Shared by the IsBusy and IsBlocked callbacks. Before the template is applied
        /// _adornerControl is null and nothing happens, so a flag set earlier takes effect only on
        /// its next change.
        /// </summary>
        private void ShowAdorner() {
            if (IsBusy || IsBlocked) {
                _adornerControl?.ShowAdorner();
            }
            else {
                _adornerControl?.HideAdorner();
            }
        }
        private static void IsBlockPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            (sender as CustomizeWindowBase)?.ShowAdorner();
        }

        #region MinimizeWindowCommand
        private RelayCommand _minimizeWindowCommand;
        /// <summary>
        /// Set only by MinimizeWindowCommand so ActivatedEventHandle can tell a user minimize from
        /// one caused otherwise.
        /// </summary>
        private bool _isMinimizedByUser;

        /// <summary>
        /// Commands are created on first read and cached, so the buttons, the double-click binding
        /// and outside callers all share one instance.
        /// </summary>
        public RelayCommand MinimizeWindowCommand {
            get {
                return _minimizeWindowCommand
                         ?? (_minimizeWindowCommand = new RelayCommand(
                                             () => {
                                                 _isMinimizedByUser = true;
                                                 WindowState = WindowState.Minimized;
                                             }));
            }
        }
        #endregion

        #region ZoomWindowCommand
        private RelayCommand _zoomWindowCommand;
        public RelayCommand ZoomWindowCommand {
            get {
                return _zoomWindowCommand
                         ?? (_zoomWindowCommand = new RelayCommand(
                                             () => {
                                                 ZoomWindow();
                                             },
                                             CanZoom));
            }
        }

        /// <summary>
        /// Zoom is refused only for CanMinimize; RelayCommand queries this for the caption button
        /// and the double-click binding.
        /// </summary>
        private bool CanZoom() {
            return CustomizeResizeMode != ResizeMode.CanMinimize;
        }
        #endregion

        #region CloseWindowCommand
        private RelayCommand _closeWindowCommand;
        public RelayCommand CloseWindowCommand {
            get {
                return _closeWindowCommand
                        ?? (_closeWindowCommand = new RelayCommand(
                                            () => CloseWindow(true),
                                            CanCloseWindow));
            }
        }

        /// <summary>
        /// Override to veto closing; both CloseWindowCommand and CancelWindowCommand use it, so
        /// returning false disables the close button as well.
        /// </summary>
        protected virtual bool CanCloseWindow() {
            return true;
        }
        #endregion

        #region CancelWindowCommand
        /// <summary>
        /// Bound to the title bar close button, so closing from the chrome reports false and
        /// IsClosed stays false.
        /// </summary>
        private RelayCommand _cancelWindowCommand;
        public RelayCommand CancelWindowCommand {
            get {
                return _cancelWindowCommand
                        ?? (_cancelWindowCommand = new RelayCommand(
                                               () => CloseWindow(false),
                                               CanCloseWindow));
            }
        }
        #endregion

        #region Rewrite function
        /// <summary>
        /// The eight grips must exist in the template: InitResizeRectangle subscribes to them
        /// without a null check, and the Resizable setter writes all eight, so it can only run
        /// after they are assigned.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            _adornerControl = GetTemplateChild(ADORNEDCONTROL) as AdornedControl;

            _leftSizeGrip = InitResizeRectangle(LEFTSIZEGRIP);
            _rightSizeGrip = InitResizeRectangle(RIGHTSIZEGRIP);
            _topSizeGrip = InitResizeRectangle(TOPSIZEGRIP);
            _bottomSizeGrip = InitResizeRectangle(BOTTOMSIZEGRIP);
            _topLeftSizeGrip = InitResizeRectangle(TOPLEFTSIZEGRIP);
            _bottomRightSizeGrip = InitResizeRectangle(BOTTOMRIGHTSIZEGRIP);
            _topRightSizeGrip = InitResizeRectangle(TOPRIGHTSIZEGRIP);
            _bottomLeftSizeGrip = InitResizeRectangle(BOTTOMLEFTSIZEGRIP);
            this.Resizable = IsResizable();
            // The header and caption buttons live inside the content presenter's template, which
            // is only reliably expanded once this grid has loaded, so their wiring waits for
            // Loaded.
            var parent = GetTemplateChild("ResizeableWindowGrid") as Grid;
            parent.Loaded += InitGridEvent;
        }

        /// <summary>
        /// Resizing needs both a resize mode other than CanMinimize or NoResize and a window style
        /// other than None or ToolWindow; for example CanResize with ToolWindow gives false.
        /// </summary>
        private bool IsResizable() {
            switch (CustomizeResizeMode) {
                case ResizeMode.CanMinimize:
                case ResizeMode.NoResize:
                    return false;
                default:
                    break;
            }

            switch (CustomizeWindowStyle) {
                case WindowStyle.None:
                case WindowStyle.ToolWindow:
                    return false;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Runs once per template: it unsubscribes itself at the end. A missing content presenter
        /// throws, while a missing header, mask or button is skipped. The close button gets
        /// CancelWindowCommand, so it reports false; the restore button is collapsed when the
        /// window is not resizable.
        /// </summary>
        private void InitGridEvent(object sender, RoutedEventArgs e) {
            var windowContent = GetTemplateChild(WINDOWCONTENT) as ContentControl;
            if (windowContent == null) {
                throw new AggregateException("The window content framework element is lost as unexpected");
            }

            _headerBar = this.FindElementByName<Grid>(windowContent, HEADERBAR);
            AttachDragAndZoom(_headerBar);

            var mask = GetTemplateChild(HEADERMASKCANVAS) as Canvas;
            AttachDragAndZoom(mask);

            _closeWindowButton = FindElementByName<Button>(windowContent, CLOSEWINDOWBUTTON);
            if (_closeWindowButton != null) {
                _closeWindowButton.Command = CancelWindowCommand;
            }

            _restoreWindowButton = FindElementByName<Button>(windowContent, RESTOREWINDOWBUTTON);
            if (_restoreWindowButton != null) {
                _restoreWindowButton.Visibility = Resizable ? Visibility.Visible : Visibility.Collapsed;
                _restoreWindowButton.Command = ZoomWindowCommand;
            }

            _minimizeWindowButton = FindElementByName<Button>(windowContent, MINIMIZEWINDOWBUTTON);
            if (_minimizeWindowButton != null) {
                _minimizeWindowButton.Command = MinimizeWindowCommand;
            }

            (sender as Grid).Loaded -= InitGridEvent;
        }

        /// <summary>
        /// Double-click zoom is bound only if Resizable is true at the moment of attaching; later
        /// changes of Resizable do not add or remove the binding.
        /// </summary>
        private void AttachDragAndZoom(UIElement element) {
            if (element != null) {
                element.MouseLeftButtonDown += MouseDown_StartDragWindow;
                element.MouseMove += MouseMove_DragWindow;
                element.MouseLeftButtonUp += MouseUp_CancelDragWindow;
                if (Resizable) {
                    element.InputBindings.Add(new MouseBinding(ZoomWindowCommand, new MouseGesture(MouseAction.LeftDoubleClick)));
                }
            }
        }

        /// <summary>
        /// Each grip gets press, release and move handlers; press captures the mouse, so moves keep
        /// arriving while the pointer leaves the thin grip.
        /// </summary>
        private Rectangle InitResizeRectangle(string rectangleName) {
            var sizeGrip = (Rectangle)GetTemplateChild(rectangleName);
            sizeGrip.MouseLeftButtonDown += this.Resize_Init;
            sizeGrip.MouseLeftButtonUp += this.Resize_End;
            sizeGrip.MouseMove += this.Resizing_Form;
            return sizeGrip;
        }

        /// <summary>
        /// find the UIElement parentElement by the name. Uses the Template.FindName because the
        /// element is NOT in the visual tree. It is used for loading the xaml without show.
        /// </summary>
        private T FindElementByName<T>(ContentControl parentElement, string targetName)
            where T : FrameworkElement {
            // Template.FindName searches the named control's template, which works even when the
            // element is not yet reachable through the visual tree.
            return parentElement.Template.FindName(targetName, parentElement) as T;
        }

        /// <summary>
        /// Set when a drag starts on a maximized window; the first mouse move then restores and
        /// repositions it before dragging.
        /// </summary>
        private bool _restoreIfMove;

        /// <summary>
        /// Start drag move window while clicked.
        /// </summary>
        private void MouseDown_StartDragWindow(object sender, MouseButtonEventArgs e) {
            // DragMove is not called on a maximized window here; the restore happens on the first
            // move, so a plain click or double-click does not un-maximize it.
            if (this.WindowState == System.Windows.WindowState.Maximized) {
                _restoreIfMove = true;
            }
            else {
                DragMove();
            }
        }

        private void MouseMove_DragWindow(object sender, MouseEventArgs e) {
            if (_restoreIfMove) {
                _restoreIfMove = false;
                // The cursor's relative position over the maximized window is kept over the
                // restored size; with ActualWidth 1920, the cursor at X 960 and a restored width
                // of 800, the window is placed so the cursor sits 400 units from its left edge.
                double percentHorizontal = e.GetPosition(this).X / this.ActualWidth;
                double targetHorizontal = this.RestoreBounds.Width * percentHorizontal;

                double percentVertical = e.GetPosition(this).Y / this.ActualHeight;
                double targetVertical = this.RestoreBounds.Height * percentVertical;

                // The restore bounds and ratios are read before the state change, because
                // ActualWidth and ActualHeight become the restored size afterwards.
                this.WindowState = System.Windows.WindowState.Normal;

                POINT lMousePosition;
                NativeMethods.GetCursorPos(out lMousePosition);

                this.Left = lMousePosition.X - targetHorizontal;
                this.Top = lMousePosition.Y - targetVertical;

                // DragMove blocks until the button is released, so the grips are only refreshed
                // once the drag ends.
                this.DragMove();

                // Recomputed because the grips were hidden while maximized; Window_StateChanged
                // also updates them.
                this.Resizable = IsResizable();
            }
        }

        private void MouseUp_CancelDragWindow(object sender, MouseButtonEventArgs e) {
            _restoreIfMove = false;
        }
        #endregion Rewrite function

        #region Resize window with framworkElement

        #region Dependency Properties
        /// <summary>
        /// Setter shows or collapses all eight grips together; it dereferences each grip, so it may
        /// only run after OnApplyTemplate assigned them.
        /// </summary>
        protected bool Resizable {
            get {
                return this._resizable;
            }

            set {
                _resizable = value;
                var visibility = _resizable ? Visibility.Visible : Visibility.Collapsed;
                _leftSizeGrip.Visibility = visibility;
                _rightSizeGrip.Visibility = visibility;
                _topSizeGrip.Visibility = visibility;
                _bottomSizeGrip.Visibility = visibility;
                _topLeftSizeGrip.Visibility = visibility;
                _bottomRightSizeGrip.Visibility = visibility;
                _topRightSizeGrip.Visibility = visibility;
                _bottomLeftSizeGrip.Visibility = visibility;
            }
        }

        #endregion

        private Rectangle _leftSizeGrip;
        private Rectangle _rightSizeGrip;
        private Rectangle _topSizeGrip;
        private Rectangle _bottomSizeGrip;
        private Rectangle _topLeftSizeGrip;
        private Rectangle _bottomRightSizeGrip;
        private Rectangle _topRightSizeGrip;
        private Rectangle _bottomLeftSizeGrip;
        private Grid _headerBar;

        private Button _closeWindowButton;
        private Button _restoreWindowButton;
        private Button _minimizeWindowButton;
        private AdornedControl _adornerControl;

        /// <summary>
        /// Starts true to match the grips' state before IsResizable is first applied in
        /// OnApplyTemplate.
        /// </summary>
        private bool _resizable = true;
        /// <summary>
        /// True between a press and a release on a grip; Resizing_Form ignores mouse moves while it
        /// is false.
        /// </summary>
        protected bool _resizeInProcess;
        /// <summary>
        /// Stored by the Show methods and invoked by CloseWindow with the dialog result; it stays
        /// set after closing.
        /// </summary>
        protected System.Delegate _callback;

        #region Initial Components
        /// <summary>
        /// Captures the mouse on the grip so the drag continues when the pointer runs past the
        /// grip's edge.
        /// </summary>
        private void Resize_Init(object sender, MouseButtonEventArgs e) {
            var senderRect = sender as Rectangle;
            if (senderRect != null) {
                _resizeInProcess = true;
                senderRect.CaptureMouse();
            }
        }

        private void Resize_End(object sender, MouseButtonEventArgs e) {
            var senderRect = sender as Rectangle;
            if (senderRect != null) {
                _resizeInProcess = false;
                senderRect.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Resizes from the grip the user drags, using the mouse position relative to the Window
        /// held in the grip's Tag. Edges are picked by substring of the grip name, so a corner such
        /// as TopLeftSizeGrip runs both its top and its left branches. The 5-unit offsets place the
        /// edge a few units beyond the pointer. The result is clamped by GetValidWidth and
        /// GetValidHeight before being applied.
        /// </summary>
        private void Resizing_Form(object sender, MouseEventArgs e) {
            if (_resizeInProcess) {
                Rectangle senderRect = sender as Rectangle;
                Window mainWindow = senderRect.Tag as Window;
                if (senderRect != null) {
                    double width = e.GetPosition(mainWindow).X;
                    double height = e.GetPosition(mainWindow).Y;
                    (sender as Rectangle).CaptureMouse();
                    var expectedWidth = mainWindow.Width;
                    var expectedHeight = mainWindow.Height;
                    // Right edge: the new width is the pointer X plus 5; a pointer at X 600 gives
                    // width 605. Non-positive results leave the width unchanged.
                    if (senderRect.Name.ToLower().Contains("right")) {
                        width = width + 5;
                        if (width > 0) {
                            expectedWidth = width;
                        }
                    }
                    // Left edge: the window moves by the pointer offset minus 5 and shrinks by the
                    // same amount; a pointer at X 2 gives -3, so Left moves 3 to the left and the
                    // width grows by 3.
                    if (senderRect.Name.ToLower().Contains("left")) {
                        width = width - 5;
                        mainWindow.Left += width;
                        width = mainWindow.Width - width;
                        if (width > 0) {
                            expectedWidth = width;
                        }
                    }
                    if (senderRect.Name.ToLower().Contains("bottom")) {
                        height = height + 5;
                        if (height > 0) {
                            expectedHeight = height;
                        }
                    }
                    // Top edge mirrors the left edge: Top moves by the offset and Height shrinks
                    // by the same amount, keeping the bottom edge in place.
                    if (senderRect.Name.ToLower().Contains("top")) {
                        height = height - 5;
                        mainWindow.Top += height;
                        height = mainWindow.Height - height;
                        if (height > 0) {
                            expectedHeight = height;
                        }
                    }
                    // Clamping happens after Left or Top were already shifted, so at a size limit
                    // the opposite edge moves instead of the window stopping.
                    mainWindow.Width = GetValidWidth(expectedWidth, this);
                    mainWindow.Height = GetValidHeight(expectedHeight, this);
                }
            }
        }

        /// <summary>
        /// A zero MinWidth or MaxWidth means no limit; WPF's default MaxWidth is positive infinity,
        /// so with defaults the expected width is returned unchanged.
        /// </summary>
        protected static double GetValidWidth(double expectedWidth, Window window) {
            if ((window.MinWidth > 0) && (expectedWidth < window.MinWidth)) {
                return window.MinWidth;
            }
            if ((window.MaxWidth > 0) && (expectedWidth > window.MaxWidth)) {
                return window.MaxWidth;
            }

            return expectedWidth;
        }

        /// <summary>
        /// MinHeight and MaxHeight are treated as content limits and the title bar is added to
        /// both; with MinHeight 200 and TitleBarHeight 36, any expected height below 236 returns
        /// 236.
        /// </summary>
        protected static double GetValidHeight(double expectedHeight, CustomizeWindowBase window) {
            var minContentHeight = window.MinHeight + window.TitleBarHeight;
            var maxContentHeight = window.MaxHeight + window.TitleBarHeight;
            if ((window.MinHeight > 0) && (expectedHeight < minContentHeight)) {
                return minContentHeight;
            }
            if ((window.MaxHeight > 0) && (expectedHeight > maxContentHeight)) {
                return maxContentHeight;
            }
            return expectedHeight;
        }

        #endregion

        #endregion Resize window with framworkElement

        #region Resize methods

        /// <summary>
        /// Caps the window at 90% of the work area height; with a work area 1040 high and no height
        /// limits, a Height above 936 is cut to 936, while a smaller or unset Height is left alone.
        /// </summary>
        protected void SetWindowHeight() {
            var defaultWindowRatio = 0.9;
            double currentHeight = GetValidHeight(SystemParameters.WorkArea.Height * defaultWindowRatio, this);
            if (this.Height > 0 && this.Height > currentHeight) {
                this.Height = currentHeight;
            }
        }

        /// <summary>
        /// Sizes the window to 80% of the work area in both directions through ResizeWindowByRatio.
        /// </summary>
        protected void SetDefaultWindowSize() {
            double defaultWindowRatio = 0.8;
            ResizeWindowByRatio(defaultWindowRatio);
        }

        /// <summary>
        /// Set default window size as ratio of actual Screen Size
        /// </summary>
        /// <param name="windowSizeRatio">Width=ScreenWidth*ratio, Height=ScreenHeght*Ratio</param>
        public void ResizeWindowByRatio(double windowSizeRatio) {
            // With a work area 1920 wide and ratio 0.8 the width becomes 1536, clamped to MinWidth
            // and MaxWidth.
            this.Width = GetValidWidth(SystemParameters.WorkArea.Width * windowSizeRatio, this);
            // Set through ContentHeight, so the title bar is added on top; with a work area 1040
            // high and ratio 0.8 the content height is 832 and Height becomes 868.
            this.ContentHeight = GetValidHeight(SystemParameters.WorkArea.Height * windowSizeRatio, this);
        }
        #endregion Resize methods

        #region deal WM_GETMINMAXINFO event
        /// <summary>
        /// Show the size grips only while the window is in normal state.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e) {
            // Only when the mode and style allow resizing at all; otherwise the grips stay as
            // OnApplyTemplate left them.
            if (IsResizable()) {
                this.Resizable = this.WindowState == System.Windows.WindowState.Normal;
            }
        }

        /// <summary>
        /// Make the window resize in correct way when using full screen under multi monitors.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e) {
            // The handle is valid here because SourceInitialized is raised after the HWND is
            // created.
            System.IntPtr handle = (new WindowInteropHelper(this)).Handle;
            HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
        }

        /// <summary>
        /// The hook never sets handled and always returns zero, so the default window procedure
        /// still processes every message after WmGetMinMaxInfo has rewritten the structure.
        /// </summary>
        private static System.IntPtr WindowProc(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled) {
            switch (msg) {
                case 0x0024:/* WM_GETMINMAXINFO */
                    WmGetMinMaxInfo(lParam);
                    break;
            }

            return (System.IntPtr)0;
        }

        /// <summary>
        /// Adjusts the maximize position and size the system asks for, choosing the monitor under
        /// the mouse cursor. If the primary monitor's info cannot be read, the structure is left
        /// untouched.
        /// </summary>
        private static void WmGetMinMaxInfo(System.IntPtr lParam) {
            POINT lMousePosition;
            NativeMethods.GetCursorPos(out lMousePosition);

            // The monitor containing point (0,0) is the primary one, so MONITOR_DEFAULTTOPRIMARY
            // only matters if no monitor contains that point.
            IntPtr lPrimaryScreen = NativeMethods.MonitorFromPoint(new POINT(0, 0), MonitorOptions.MONITOR_DEFAULTTOPRIMARY);
            MONITORINFO lPrimaryScreenInfo = new MONITORINFO();
            if (!NativeMethods.GetMonitorInfo(lPrimaryScreen, lPrimaryScreenInfo)) {
                return;
            }

            IntPtr lCurrentScreen = NativeMethods.MonitorFromPoint(lMousePosition, MonitorOptions.MONITOR_DEFAULTTONEAREST);

            // The MINMAXINFO is copied out of the unmanaged buffer, edited, and written back at
            // the end; edits to the copy alone would have no effect.
            MINMAXINFO lMmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            /* primary screen */
            if (lPrimaryScreen.Equals(lCurrentScreen)) {
                // On the primary monitor the maximized window fills the work area, leaving the
                // taskbar visible; a work area of 0,0 to 1920,1040 gives a maximized size of 1920
                // by 1040 at position 0,0.
                lMmi.ptMaxPosition.X = lPrimaryScreenInfo.rcWork.Left;
                lMmi.ptMaxPosition.Y = lPrimaryScreenInfo.rcWork.Top;
                lMmi.ptMaxSize.X = lPrimaryScreenInfo.rcWork.Right - lPrimaryScreenInfo.rcWork.Left;
                lMmi.ptMaxSize.Y = lPrimaryScreenInfo.rcWork.Bottom - lPrimaryScreenInfo.rcWork.Top;
            }
            else/* secondary screens */
            {
                lMmi.ptMaxPosition.X = lPrimaryScreenInfo.rcMonitor.Left;
                lMmi.ptMaxPosition.Y = lPrimaryScreenInfo.rcMonitor.Top;
                lMmi.ptMaxSize.X = lPrimaryScreenInfo.rcMonitor.Right - lPrimaryScreenInfo.rcMonitor.Left;
                lMmi.ptMaxSize.Y = lPrimaryScreenInfo.rcMonitor.Bottom - lPrimaryScreenInfo.rcMonitor.Top;
            }
            // Writes the edited structure back into the buffer pointed to by lParam, which is what
            // the system reads after the hook returns.
            Marshal.StructureToPtr(lMmi, lParam, true);
        }
        #endregion
    }
}
