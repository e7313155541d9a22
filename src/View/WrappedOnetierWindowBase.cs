/*
 * Hosts a Windows Forms form inside a WPF window through a WindowsFormsHost found in the window's
 * visual tree, and keeps the two in step. Setting EditorForm strips the form's border and
 * top-level status, makes it the host's child and links their lifetimes, so closing either one
 * closes the other. On Loaded, the padding between window and host container is measured. When
 * IsFormSizable is set, the form's size and location changes become window resizes, recentring and
 * moves. Guard flags and temporary unhooking of handlers keep the window's own changes from
 * feeding back into the form's events.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Workstation.Utils;
using Workstation.View.AttachedProperties;
using Workstation.View.Extensions;
using Workstation.View.Interfaces;

namespace Workstation.View
{
    /// <summary>
    /// The .NET WPF class encapsulates Editor form and use WindowsFormsHost to host it.
    /// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public class WrappedOnetierWindowBase : WorkStationWindowBase, IEditorWindow
    {
        /// <summary>
        /// Registered under the name OnetierEditorForm rather than the wrapper name EditorForm; its
        /// change callback installs each new non-null form.
        /// </summary>
        public static readonly DependencyProperty DatasetEditorFormProperty =
            DependencyProperty.Register("OnetierEditorForm",
                                        typeof(System.Windows.Forms.Form),
                                        typeof(WrappedOnetierWindowBase),
                                        new PropertyMetadata(null, EditorFormChanged));

        public static readonly DependencyProperty IsFormSizableProperty =
            DependencyProperty.Register(nameof(IsFormSizable),
                                        typeof(bool),
                                        typeof(WrappedOnetierWindowBase),
                                        new PropertyMetadata(false));

        public static readonly DependencyProperty IsScaleAwareProperty =
            DependencyProperty.Register(nameof(IsScaleAware),
                                        typeof(bool),
                                        typeof(WrappedOnetierWindowBase),
                                        new PropertyMetadata(false));

        /// <summary>
        /// Subtracted from ActualHeight when the vertical padding is measured on load.
        /// </summary>
        private const int BAR_HEIGHT = 36;

        /// <summary>
        /// Before load, ReloadEditorForm skips attaching the size and location handlers, because
        /// OnWindowLoaded attaches them itself.
        /// </summary>
        private bool _isWindowLoaded;
        private WindowsFormsHost _winFormHost;
        private DockPanel _formHostContainer;
        /// <summary>
        /// Reentrancy guard: it is set while a form size change is being handled, so size changes
        /// caused by that handling are ignored.
        /// </summary>
        private bool _isResizingToFitForm;
        /// <summary>
        /// Differences of 0.1 or less in size or centring offset count as no change, so rounding
        /// noise does not trigger a resize.
        /// </summary>
        private const double SIZE_CHANGE_PRECISION = 0.1;
        /// <summary>
        /// Window size minus host container size. Both paddings start at 2 and are measured again
        /// on load if the container is found; they are added back to a form size to get the window
        /// size.
        /// </summary>
        private double _widthPadding = 2;
        private double _heightPadding = 2;
        private bool _isChangingLocationByForm;

        public WrappedOnetierWindowBase()
        {
            // Handlers run in subscription order, so the form is closed and EditorForm cleared
            // before the host is emptied and disposed.
            Closed += CloseOnetierForm;

			Closed += (s, e) =>
			{
				if (_winFormHost != null)
				{
					_winFormHost.Child = null; //no idea why this is needed, but it crashes when the child is disposed before the host is, for some reason
					_winFormHost.Dispose();
				}
			};

			Loaded += (s, e) =>
			{
				OnWindowLoaded();
			};
		}       

        public System.Windows.Forms.Form EditorForm
        {
            get { return (System.Windows.Forms.Form)GetValue(DatasetEditorFormProperty); }
            set { SetValue(DatasetEditorFormProperty, value); }
        }

        public bool IsFormSizable
        {
            get { return (bool)GetValue(IsFormSizableProperty); }
            set { SetValue(IsFormSizableProperty, value); }
        }

        public bool IsScaleAware
        {
            get { return (bool)GetValue(IsScaleAwareProperty); }
            set { SetValue(IsScaleAwareProperty, value); }
        }

        private static void EditorFormChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null new value, as set by CloseOnetierForm, does nothing, so clearing EditorForm
            // never reinstalls or shows a form.
            var owBase = d as WrappedOnetierWindowBase;
			if (e.NewValue != null)
			{
				owBase.ReloadEditorForm(e.NewValue, null);
				DesktopEditorAttached.GetDesktopEditor(owBase)?.ShowForm();
			}
		}

        /// <summary>
        /// Turns the form into a borderless child control that fills the host. Closed is removed
        /// before it is added, so installing the same form twice leaves a single handler.
        /// </summary>
        protected virtual void ReloadEditorForm(object sender, RoutedEventArgs e)
        {
            if (EditorForm != null)
            {
                EditorForm.TopLevel = false;
                EditorForm.Dock = System.Windows.Forms.DockStyle.Fill;
                EditorForm.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                EditorForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                SetWinFormHostChild(EditorForm);

                EditorForm.Closed -= CloseEditorWindow;
                EditorForm.Closed += CloseEditorWindow;
                
                if (_isWindowLoaded)
                {
                    AttachFormResizeEvent();
                }
            }
        }

        /// <summary>
        /// For example, an ActualWidth of 800 with a container 780 wide gives a width padding of
        /// 20; an ActualHeight of 600 with a container 540 high gives 600 − 36 − 540 = 24.
        /// </summary>
        private void OnWindowLoaded()
        {
            if (_FormHostContainer != null)
            {
                _widthPadding = ActualWidth - _FormHostContainer.ActualWidth;
                _heightPadding = ActualHeight - BAR_HEIGHT - _FormHostContainer.ActualHeight;
            }
            AttachFormResizeEvent();
            _isWindowLoaded = true;
        }

        /// <summary>
        /// Called both on load and on every form reload, so each handler is removed before it is
        /// added, leaving at most one subscription.
        /// </summary>
        private void AttachFormResizeEvent()
        {
            if (EditorForm != null)
            {
                EditorForm.SizeChanged -= EditorFormSizeChanged;
                EditorForm.SizeChanged += EditorFormSizeChanged;

                EditorForm.LocationChanged -= EditorFormLocationChanged;
                EditorForm.LocationChanged += EditorFormLocationChanged;
            }
        }

        /// <summary>
        /// If no host is found in the visual tree, the form is not attached anywhere and nothing
        /// reports it.
        /// </summary>
        private void SetWinFormHostChild(System.Windows.Forms.Control child)
        {
            if (_WinFormHost != null)
            {
                _WinFormHost.Child = child;
            }
        }

        private WindowsFormsHost _WinFormHost => _winFormHost ?? (_winFormHost = this.GetDescendant<WindowsFormsHost>());
		
		/// <summary>
		/// The DockPanel above the host, cached once it is found; a missing host yields null.
		/// </summary>
		private DockPanel _FormHostContainer
		{
			get
			{
				DockPanel formHostCon = _formHostContainer;
				if (null == formHostCon)
				{
					DockPanel tor = _WinFormHost?.GetAncestor<DockPanel>();
					_formHostContainer = tor;
					formHostCon = tor;
				}
				return formHostCon;
			}
		}

		private double _formHostWidth
        {
            get { return Width - _widthPadding; }
        }

		/// <summary>
		/// Reacts only for sizable forms, outside this method's own work and outside any resize
		/// flagged by _resizeInProcess. Scale-aware forms take their size as given; others have it
		/// converted from pixels first.
		/// </summary>
		private void EditorFormSizeChanged(object sender, System.EventArgs e)
		{
			if (IsFormSizable && !_isResizingToFitForm && !_resizeInProcess)
			{
				_isResizingToFitForm = true;
				if (this._WinFormHost != null)
				{
					System.Windows.Forms.Form form = sender as System.Windows.Forms.Form;
					if (this.IsScaleAware)
					{
						ResizeToFitScaledForm(form);
					}
					else
					{
						ResizeToFitForm(form);
					}
				}
				_isResizingToFitForm = false;
			}
		}

		/// <summary>
		/// When it is not maximized, the window grows or shrinks to fit the form. During the
		/// resize, the handler is unhooked and the form is hidden with LastChildFill off, so
		/// changes to the container do not resize the form and re-raise this handler. When
		/// maximized, the form is set to the container size, converted to pixels.
		/// </summary>
		private void ResizeToFitForm(System.Windows.Forms.Form form)
		{
			if (WindowState != WindowState.Maximized)
			{
				Size newHostSize = DPIHelpers.TransformFromPixels(this, form.Size);
				bool widthChanged, heightChanged;
				CheckSizeChanged(newHostSize, out widthChanged, out heightChanged);
				if (widthChanged || heightChanged)
				{
					form.SizeChanged -= this.EditorFormSizeChanged;
					_FormHostContainer.LastChildFill = false;
					form.Visible = false;
					ResizeAndCenterWindow(newHostSize, widthChanged, heightChanged);                 
					_FormHostContainer.LastChildFill = true;
					form.Visible = true;
					form.SizeChanged += this.EditorFormSizeChanged;
				}
			}
			else
			{
				form.Size = DPIHelpers.TransformToPixels(this, GetHostContainerSize());
			}
		}

	    /// <summary>
	    /// For example, a Width of 800 against a new width of 799.95 differs by 0.05, which is
	    /// under the precision, so the width counts as unchanged.
	    /// </summary>
	    private void CheckSizeChanged(Size newSize, out bool widthChanged, out bool heightChanged)
        {
            widthChanged = System.Math.Abs(Width - newSize.Width) > SIZE_CHANGE_PRECISION;
            //actual width is changed when app scale changes. and it just changed the height of window, it doesn't involve.
            heightChanged = System.Math.Abs(ContentHeight - newSize.Height) > SIZE_CHANGE_PRECISION;
        }

        /// <summary>
        /// The form's size is used without DPI conversion. After the window is resized, the form is
        /// snapped to the container size converted to pixels, with its handler unhooked so the snap
        /// does not re-enter.
        /// </summary>
        private void ResizeToFitScaledForm(System.Windows.Forms.Form form)
        {
            if(WindowState != WindowState.Maximized)
            {
                Size newHostSize = new Size(form.Size.Width, form.Size.Height);
                bool widthChanged, heightChanged;
                CheckSizeChanged(newHostSize, out widthChanged, out heightChanged); 
                if(widthChanged || heightChanged)
                {
                    form.SizeChanged -= this.EditorFormSizeChanged;                
                    ResizeAndCenterWindow(newHostSize, widthChanged, heightChanged); 
                    form.Size = DPIHelpers.TransformToPixels(this, GetHostContainerSize());
                    form.SizeChanged += this.EditorFormSizeChanged;
                }
            }
            else
            {
                form.Size = GetHostContainerDrawingSize();
            }
        }

        /// <summary>
        /// Keeps the window centred on its old position. For example, a Width of 800 and a new host
        /// width of 700 move Left right by 50 and make Width 700 plus the width padding; Left and
        /// Top are clamped at 0.
        /// </summary>
        private void ResizeAndCenterWindow(Size newHostSize, bool widthChanged, bool heightChanged)
        {
			if (widthChanged)
            {
                double horizontalChanged = 0.5 * (Width - newHostSize.Width);
                if (System.Math.Abs(horizontalChanged) > SIZE_CHANGE_PRECISION) //center to parent window
                {
                    Left = System.Math.Max(0, Left + horizontalChanged);
                }
                Width = newHostSize.Width + _widthPadding;
            }
            if (heightChanged)
            {
                double verticalChanged = 0.5 * (ContentHeight - newHostSize.Height); //use content height to calculate
                if (System.Math.Abs(verticalChanged) > SIZE_CHANGE_PRECISION)
                {
                    Top = System.Math.Max(0, Top + verticalChanged);
                }
                ContentHeight = newHostSize.Height + _heightPadding;
            }
        }

        /// <summary>
        /// The casts truncate, so 700.9 becomes 700.
        /// </summary>
        private System.Drawing.Size GetDrawingSize(Size size)
        {
            return new System.Drawing.Size((int) size.Width, (int) size.Height);
        }

        private System.Drawing.Size GetHostContainerDrawingSize()
        {
            return GetDrawingSize(GetHostContainerSize());
        }

        /// <summary>
        /// Width is the window Width minus the width padding; height is ContentHeight as it stands.
        /// </summary>
        private Size GetHostContainerSize()
        {
			double sWith = _formHostWidth;
			double width = sWith;
			double contentHeight = ContentHeight;
			double height = contentHeight;
			Size tor = new Size(width, height);
            return tor;
        }

        /// <summary>
        /// Moving the form moves the window instead: Left and Top take the form's X and Y, and the
        /// form is reset to 0,0. The handler is unhooked during the reset so that the reset does
        /// not re-enter.
        /// </summary>
        private void EditorFormLocationChanged(object sender, System.EventArgs e)
        {
            if (IsFormSizable && !_isChangingLocationByForm)
            {
                _isChangingLocationByForm = true;
                if (this._WinFormHost != null)
                {
                    System.Windows.Forms.Form form = sender as System.Windows.Forms.Form;

                    int x = form.Location.X;
                    int y = form.Location.Y;
                    form.LocationChanged -= this.EditorFormLocationChanged;
                    Left = x;
                    Top = y;
                    form.Location = new System.Drawing.Point(0, 0);
                    form.LocationChanged += this.EditorFormLocationChanged;
                }
                _isChangingLocationByForm = false;
            }
        }

        /// <summary>
        /// CloseEditorWindow is unhooked first, so the form's closing does not call Close on a
        /// window that is already closing. Clearing EditorForm then hits the callback's null case.
        /// </summary>
        private void CloseOnetierForm(object sender, System.EventArgs e)
        {
            if (EditorForm != null)
            {
                EditorForm.Closed -= CloseEditorWindow;
                EditorForm.Close();
                EditorForm = null;
            }
        }

        /// <summary>
        /// Unhooks CloseOnetierForm, so closing the window does not close the already closed form a
        /// second time.
        /// </summary>
        private void CloseEditorWindow(object sender, System.EventArgs e)
        {
            Closed -= CloseOnetierForm;
            Close();
        }

        /// <summary>
        /// The explicit interface members route to the window's own DependencyObject storage.
        /// </summary>
        object IEditorWindow.GetValue(DependencyProperty dp)
        {
            return GetValue(dp);
        }

        void IEditorWindow.SetValue(DependencyProperty dp, object value)
        {
            SetValue(dp, value);
        }
    }
}
