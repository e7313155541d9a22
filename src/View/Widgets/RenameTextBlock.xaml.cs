/*
 * Switches a label into an in-place rename box and back, driven by the IsRenaming dependency
 * property. Turning it on records the element holding keyboard focus. It then shows, selects and
 * focuses RenameTextBox, either at once if the control is loaded or else on Loaded, and hooks the
 * window's Activated event so each reactivation refocuses the box. Turning it off unhooks that
 * handler and returns focus to the recorded element. DoneRename and CancelRename, run by the
 * default commands set in the constructor, both leave rename mode by setting IsRenaming to false,
 * so they share that focus-restoring path.
 */
using GalaSoft.MvvmLight.Command;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Workstation.View.Widgets
{
    public partial class RenameTextBlock : UserControl
    {
        /// <summary>
        /// Its change callback, IsRenameChanged, does all the entering and leaving of rename mode,
        /// so setting this property, directly or through a binding, is how a rename starts or ends;
        /// it defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsRenamingProperty =
            DependencyProperty.Register(
                "IsRenaming",
                typeof(bool),
                typeof(RenameTextBlock),
                new PropertyMetadata(
                    false,
                    IsRenameChanged)
                );

        public bool IsRenaming
        {
            get
            {
                return (bool)GetValue(IsRenamingProperty);
            }
            set
            {
                SetValue(IsRenamingProperty, value);
            }
        }

        // Event delegate for updating focus and selection of textbox.
        private static void IsRenameChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RenameTextBlock userControl = sender as RenameTextBlock;

            // The type check guards the unboxing cast; true enters rename mode and false leaves
            // it.
            if (e.NewValue is bool)
            {
                if ((bool)e.NewValue == true)
                {
                    // Capture the previously focused element
                    userControl._previouslyFocusedElement = System.Windows.Input.Keyboard.FocusedElement;

                    // Before the control is loaded, focusing is deferred to the one-shot Loaded
                    // handler, which calls the same FocusToRenameTextBox.
                    if (userControl.IsLoaded)
                    {
                        FocusToRenameTextBox(userControl);
                    }
                    else
                    {
                        userControl.Loaded += new RoutedEventHandler(UserControl_Loaded);
                    }

                    // Setup new focus behavior while this user control is in rename mode.
                    var window = Window.GetWindow(userControl);
                    // GetWindow returns null when the control is not yet inside a window, and then
                    // no Activated handler is attached for this rename session.
                    if (window != null)
                    {
                        // Subscribing this control's instance method ties the handler to this
                        // control, so the matching removal in the false branch detaches exactly
                        // this subscription.
                        window.Activated += userControl.Focus_WhileContainer_Activated;
                    }
                }
                else
                {
                    // Remove special focus handling while user control is not in rename mode.
                    var window = Window.GetWindow(userControl);
                    if (window != null)
                    {
                        // Removing a handler that was never attached, as when there was no window
                        // on entry, has no effect.
                        window.Activated -= userControl.Focus_WhileContainer_Activated;
                    }

                    // Put focus back to where it was
                    var focusToReturnTo = Interlocked.Exchange(ref userControl._previouslyFocusedElement, null);
                    // Exchange reads and clears the stored element in one step, so it is restored
                    // at most once; a second false transition finds null and leaves focus where it
                    // is.
                    if (focusToReturnTo != null)
                    {
                        Keyboard.Focus(focusToReturnTo);
                    }
                }
            }
        }
        /// <summary>
        /// Element that had keyboard focus when rename mode began; null if nothing had focus, and
        /// null again once it has been restored.
        /// </summary>
        private IInputElement _previouslyFocusedElement;

        /// <summary>
        /// Runs on every activation of the owning window while renaming and puts focus back on the
        /// box; each run also resets EditingText to OriginalText, replacing whatever EditingText
        /// held.
        /// </summary>
        void Focus_WhileContainer_Activated(object sender, System.EventArgs e)
        {
            FocusToRenameTextBox(this);
        }

        /// <summary>
        /// One-shot handler: it focuses the box, then unsubscribes itself so later Loaded events,
        /// such as after the control is re-added to the tree, do not refocus it.
        /// </summary>
        static void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var userControl = sender as RenameTextBlock;
            FocusToRenameTextBox(userControl);
            userControl.Loaded -= UserControl_Loaded;
        }

        /// <summary>
        /// Shared by the property callback, the Loaded handler and the Activated handler; the
        /// IsRenaming check matters because the deferred handlers can fire after rename mode has
        /// already ended.
        /// </summary>
        static void FocusToRenameTextBox(RenameTextBlock userControl)
        {
            // Igonore if user control is not in rename mode.
            if (userControl.IsRenaming)
            {
                // Set text box to the original name, so that user can edit them.
                userControl.EditingText = userControl.OriginalText;

                var textbox = userControl.RenameTextBox;

                textbox.Visibility = Visibility.Visible;
                // Selecting all before focusing means the whole text is highlighted when the box
                // gets focus, so the first keystroke replaces it.
                textbox.SelectAll();
                textbox.Focus();
                Keyboard.Focus(textbox);
            }
        }

        #region DepenencyProperties

        /// <summary>
        /// OriginalText is the name each rename session starts from and the value DoneRename
        /// compares against. EditingText holds the text being edited, and RenamedText receives an
        /// accepted new name.
        /// </summary>
        public static readonly DependencyProperty OriginalTextProperty =
            DependencyProperty.Register(
                "OriginalText",
                typeof(string),
                typeof(RenameTextBlock),
                new PropertyMetadata(null)
                );

        public static readonly DependencyProperty EditingTextProperty =
            DependencyProperty.Register(
                "EditingText",
                typeof(string),
                typeof(RenameTextBlock),
                new PropertyMetadata(null)
                );

        /// <summary>
        /// Within this class it is written only by DoneRename, with an accepted name, and by
        /// CancelRename, which sets it to null.
        /// </summary>
        public static readonly DependencyProperty RenamedTextProperty =
            DependencyProperty.Register(
                "RenamedText",
                typeof(string),
                typeof(RenameTextBlock),
                new PropertyMetadata(null)
                );

        /// <summary>
        /// The null defaults of the two command properties are replaced in the constructor by
        /// DefaultCancelCommand and DefaultDoneCommand.
        /// </summary>
        public static readonly DependencyProperty CancelRenameCommandProperty =
            DependencyProperty.Register(
                "CancelRenameCommand",
                typeof(ICommand),
                typeof(RenameTextBlock),
                new PropertyMetadata(null)
                );

        public static readonly DependencyProperty DoneRenameCommandProperty =
            DependencyProperty.Register(
                "DoneRenameCommand",
                typeof(ICommand),
                typeof(RenameTextBlock),
                new PropertyMetadata(null)
                );

        /// <summary>
        /// The text layout defaults from here down apply to every instance unless set or bound; no
        /// code in this class reads these values.
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty = 
            DependencyProperty.Register(
                "TextWrapping",
                typeof(TextWrapping),
                typeof(RenameTextBlock),
                new PropertyMetadata(TextWrapping.Wrap)
                );

        public static readonly DependencyProperty TextTrimmingProperty =
            DependencyProperty.Register(
                "TextTrimming",
                typeof(TextTrimming),
                typeof(RenameTextBlock),
                new PropertyMetadata(TextTrimming.WordEllipsis)
                );

        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register(
                "TextAlignment",
                typeof(TextAlignment),
                typeof(RenameTextBlock),
                new PropertyMetadata(TextAlignment.Left)
                );

        public static readonly DependencyProperty LineHeightProperty = DependencyProperty.Register(
                "LineHeight",
                typeof(double),
                typeof(RenameTextBlock),
                new PropertyMetadata(13.0)
                );

        public static readonly DependencyProperty MaxLineHeightProperty =
            DependencyProperty.Register(
                "MaxLineHeight",
                typeof(double),
                typeof(RenameTextBlock),
                new PropertyMetadata(48.0)
                );

        /// <summary>
        /// Defaults to 250; nothing in this class reads or enforces it.
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.Register(
                "MaxLength",
                typeof(int),
                typeof(RenameTextBlock),
                new PropertyMetadata(250)
                );

        #endregion

        public string OriginalText
        {
            get
            {
                return (string)GetValue(OriginalTextProperty);
            }
            set
            {
                SetValue(OriginalTextProperty, value);
            }
        }

        public string EditingText
        {
            get
            {
                return (string)GetValue(EditingTextProperty);
            }
            set
            {
                SetValue(EditingTextProperty, value);
            }
        }

        public string RenamedText
        {
            get
            {
                return (string)GetValue(RenamedTextProperty);
            }
            set
            {
                SetValue(RenamedTextProperty, value);
            }
        }

        public ICommand CancelRenameCommand
        {
            get
            {
                return (ICommand)GetValue(CancelRenameCommandProperty);
            }
            set
            {
                SetValue(CancelRenameCommandProperty, value);
            }
        }

        public ICommand DoneRenameCommand
        {
            get
            {
                return (ICommand)GetValue(DoneRenameCommandProperty);
            }
            set
            {
                SetValue(DoneRenameCommandProperty, value);
            }
        }

        public TextWrapping TextWrapping
        {
            get
            {
                return (TextWrapping)GetValue(TextWrappingProperty);
            }
            set
            {
                SetValue(TextWrappingProperty, value);
            }
        }

        public TextTrimming TextTrimming
        {
            get
            {
                return (TextTrimming)GetValue(TextTrimmingProperty);
            }
            set
            {
                SetValue(TextTrimmingProperty, value);
            }
        }

        public TextAlignment TextAlignment
        {
            get
            {
                return (TextAlignment)GetValue(TextAlignmentProperty);
            }
            set
            {
                SetValue(TextAlignmentProperty, value);
            }
        }

        public double LineHeight
        {
            get
            {
                return (double)GetValue(LineHeightProperty);
            }
            set
            {
                SetValue(LineHeightProperty, value);
            }
        }

        public double MaxLineHeight
        {
            get
            {
                return (double)GetValue(MaxLineHeightProperty);
            }
            set
            {
                SetValue(MaxLineHeightProperty, value);
            }
        }

        public int MaxLength
        {
            get
            {
                return (int)GetValue(MaxLengthProperty);
            }
            set
            {
                SetValue(MaxLengthProperty, value);
            }
        }

        public RenameTextBlock()
        {
            this.InitializeComponent();

            // These are set as local values, so a value or binding assigned later, for example
            // from markup where the control is used, replaces the default, and DoneRename or
            // CancelRename then no longer run through these properties.
            CancelRenameCommand = this.DefaultCancelCommand;
            DoneRenameCommand = this.DefaultDoneCommand;
        }

        private RelayCommand _defaultCancelCommand;

        public RelayCommand DefaultCancelCommand
        {
            get
            {
                // The command is created on first access and cached in the field, so every read
                // returns the same instance.
                return _defaultCancelCommand ?? (_defaultCancelCommand = new RelayCommand(() =>
                {
                    this.CancelRename();
                }, false));
            }
        }

        private RelayCommand _defaultDoneCommand;
        public RelayCommand DefaultDoneCommand
        {
            get
            {
                return _defaultDoneCommand ?? (_defaultDoneCommand = new RelayCommand(() =>
                {
                    this.DoneRename();
                }, false));
            }
        }

        private void DoneRename()
        {
            // The name is accepted only when it is non-empty and differs by case-sensitive ordinal
            // comparison: with OriginalText "Doc", EditingText "doc" becomes RenamedText, while
            // "Doc", "" or null leave RenamedText unchanged.
            if (!string.IsNullOrEmpty(EditingText) && !EditingText.Equals(OriginalText))
            {
                RenamedText = EditingText;
                EditingText = string.Empty;
            }

            // Leaving rename mode runs the false branch of IsRenameChanged, which unhooks window
            // activation handling and restores the earlier focus.
            if (IsRenaming)
            {
                IsRenaming = false;
            }
        }

        /// <summary>
        /// Both texts end up null. IsRenaming is set to false before RenamedText is cleared, so
        /// focus is restored while RenamedText still holds its previous value.
        /// </summary>
        private void CancelRename()
        {
            EditingText = null;
            IsRenaming = false;
            RenamedText = null;
        }
    }
}
