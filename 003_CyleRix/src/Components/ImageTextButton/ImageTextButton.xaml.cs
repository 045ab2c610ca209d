namespace CyleRix.Components.ImageTextButton
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;

	/// <summary>
	/// ImageTextButton.xaml 的互動邏輯。
	/// </summary>
	public partial class ImageTextButton : Button
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ImageTextButton"/> class.
		/// </summary>
		public ImageTextButton()
		{
			InitializeComponent();
		}

		// Image that displays when state is not active.
		public static readonly DependencyProperty MainImageProperty = DependencyProperty.Register("MainImage", typeof(ImageSource), typeof(ImageTextButton), null);

		/// <summary>
		/// Gets or sets the main image.
		/// </summary>
		public ImageSource MainImage
		{
			get { return (ImageSource)this.GetValue(MainImageProperty); }
			set { this.SetValue(MainImageProperty, value); }
		}

		// Image that displays when state is active.
		public static readonly DependencyProperty ActiveImageProperty = DependencyProperty.Register("ActiveImage", typeof(ImageSource), typeof(ImageTextButton), null);

		/// <summary>
		/// Gets or sets the active image.
		/// </summary>
		public ImageSource ActiveImage
		{
			get { return (ImageSource)this.GetValue(ActiveImageProperty); }
			set { this.SetValue(ActiveImageProperty, value); }
		}

		// Color of text when state is active.
		public static readonly DependencyProperty ActiveForegroundProperty = DependencyProperty.Register("ActiveForeground", typeof(SolidColorBrush), typeof(ImageTextButton), new PropertyMetadata(new SolidColorBrush(Color.FromRgb(122, 159, 232))));

		/// <summary>
		/// Gets or sets the active foreground.
		/// </summary>
		public SolidColorBrush ActiveForeground
		{
			get { return (SolidColorBrush)this.GetValue(ActiveForegroundProperty); }
			set { this.SetValue(ActiveForegroundProperty, value); }
		}

		// State indicator.
		public static readonly DependencyProperty IsMinimizedProperty = DependencyProperty.Register("IsMinimized", typeof(bool), typeof(ImageTextButton), new PropertyMetadata(false));

		/// <summary>
		/// Gets or sets a value indicating whether it is minimized.
		/// </summary>
		public bool IsMinimized
		{
			get { return (bool)this.GetValue(IsMinimizedProperty); }
			set { this.SetValue(IsMinimizedProperty, value); }
		}

		// Icon size
		public static readonly DependencyProperty IconSizeProperty = DependencyProperty.Register("IconSize", typeof(double), typeof(ImageTextButton), null);

		/// <summary>
		/// Gets or sets the size of the icon.
		/// </summary>
		public double IconSize
		{
			get { return (double)this.GetValue(IconSizeProperty); }
			set { this.SetValue(IconSizeProperty, value); }
		}
	}
}
