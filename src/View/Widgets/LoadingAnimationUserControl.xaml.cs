/*
 * Cycles an image through numbered frames taken from ImagesDictionary while IsLoading is true. A
 * render-priority DispatcherTimer advances a 1-based frame index on each tick. LoadCurrentIndex
 * turns that index into a resource key through ImageNameFormat, and falls back to the dictionary's
 * values in order when the key is absent. Play and Stop start or stop the timer and show or hide
 * the image.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace Workstation.View.Widgets
{
	public partial class LoadingAnimationUserControl
	{
		#region Fields

		/// <summary>
		/// Holds a 1-based frame number, where 0 means no frame has been chosen yet.
		/// </summary>
		private int _currentIndex;
		private readonly DispatcherTimer _updateImageTimer;

		#endregion Fields

		#region Properties

		public ResourceDictionary ImagesDictionary { get; set; }

		public LoadingAnimationUserControl()
		{
			InitializeComponent();
			// A 20 ms interval asks for up to 50 frame changes per second.
			_updateImageTimer = new DispatcherTimer(DispatcherPriority.Render)
			{
				Interval = TimeSpan.FromMilliseconds(20)
			};
			_updateImageTimer.Tick += updateImageTimer_Tick;
		}

		private void LoadCurrentIndex()
		{
			// Only indices 1 through Count load. At 0, as just after Play, the image keeps its
			// previous source until the first tick.
			if (ImagesDictionary != null && _currentIndex <= ImagesDictionary.Count && _currentIndex > 0)
			{
				string targetImage = string.Format(ImageNameFormat, _currentIndex);
				if (ImagesDictionary.Contains(targetImage))
				{
					LoadingAnimationImage.Source = ImagesDictionary[targetImage] as ImageSource;
				}
				else
				{
					// With index 2 and no matching key, the second value in enumeration order is
					// used.
					LoadingAnimationImage.Source = ImagesDictionary.Values.Cast<ImageSource>().ElementAt(_currentIndex - 1);
				}
			}
		}

		public void Play()
		{
			_currentIndex = 0;
			_updateImageTimer.Start();
			LoadCurrentIndex();
			LoadingAnimationImage.Visibility = Visibility.Visible;
		}

		public void Stop()
		{
			_updateImageTimer.Stop();
			LoadingAnimationImage.Visibility = Visibility.Hidden;
		}

		private void updateImageTimer_Tick(object sender, EventArgs e)
		{
			// Wraps the index, so with 3 images it runs 1, 2, 3, 1 and so on.
			if (ImagesDictionary != null && _currentIndex == ImagesDictionary.Count)
			{
				_currentIndex = 0;
			}
			_currentIndex++;
			if (ImagesDictionary != null)
			{
				LoadCurrentIndex();
			}

		}
		#endregion Properties

		#region Dependency Properties

		public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.Register(
			"IsLoading",
			typeof(Boolean), typeof(LoadingAnimationUserControl),
			new UIPropertyMetadata(false, IsLoadingPropertyCallback)

			);

		public bool IsLoading
		{
			get => (bool)GetValue(IsLoadingProperty);

			set
			{
				SetValue(IsLoadingProperty, value);
				if (value)
				{
					Play();
				}
				else
				{
					Stop();
				}
			}
		}

		/// <summary>
		/// Bindings and styles call SetValue directly and bypass the CLR setter, so this callback
		/// routes through it to start or stop the timer. Setting the same value again raises no
		/// further change, so the two do not loop.
		/// </summary>
		private static void IsLoadingPropertyCallback(DependencyObject controlInstance, DependencyPropertyChangedEventArgs args)
		{
			((LoadingAnimationUserControl)controlInstance).IsLoading = (Boolean)args.NewValue;
		}

		/// <summary>
		/// The {0} receives the frame number, so frame 3 looks up the key with 3 in place of {0}.
		/// </summary>
		public static readonly DependencyProperty ImageNameFormatProperty = DependencyProperty.Register
			(
			"ImageNameFormat",
		   typeof(string),
		   typeof(LoadingAnimationUserControl), new PropertyMetadata("LoadingAnimationImage{0}")
			);

		public string ImageNameFormat
		{
			get { return (string)GetValue(ImageNameFormatProperty); }

			set { SetValue(ImageNameFormatProperty, value); }
		}

		#endregion
	}
}
