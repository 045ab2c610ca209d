using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shell;

namespace CyleRix.Components.XSWindow
{
    /// <summary>
    /// The program's plain dialog window: no system frame, a title bar of its own with a close
    /// button, and one child element as its content. The title bar drags the window.
    /// </summary>
    public class XSCustomerWindow : DpiAwareWindow
    {
        private readonly Border _topBorder;
        private readonly TextBlock _uxTitle;
        private readonly Border _bottomBorder;

        public XSCustomerWindow()
        {
            // WindowChrome with a caption height of 0 keeps a 5-pixel resize border without a
            // system title bar or glass frame.
            WindowStyle = WindowStyle.None;
            ShowInTaskbar = false;
            WindowChrome.SetWindowChrome(this, new WindowChrome { CaptionHeight = 0, ResizeBorderThickness = new Thickness(5), GlassFrameThickness = new Thickness(0) });

            _uxTitle = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 8, 0) };
            // The title is bound to Title, so changing Title later updates the text.
            _uxTitle.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(nameof(Title)) { Source = this });
            CloseButton = new Button { Content = "✕", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4) };
            CloseButton.Click += (s, e) => Close();

            var titleGrid = new Grid();
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            titleGrid.Children.Add(_uxTitle);
            Grid.SetColumn(CloseButton, 1);
            titleGrid.Children.Add(CloseButton);

            _topBorder = new Border { Child = titleGrid, MinHeight = 28 };
            // DragMove throws unless the left button is down, hence the check.
            _topBorder.MouseLeftButtonDown += (s, e) => { if (e.ButtonState == MouseButtonState.Pressed) DragMove(); };
            _bottomBorder = new Border();

            var root = new DockPanel();
            // The title docks at the top, and the last child fills the rest because LastChildFill
            // is true by default.
            DockPanel.SetDock(_topBorder, Dock.Top);
            root.Children.Add(_topBorder);
            // This must stay the last child so that it takes the remaining space.
            root.Children.Add(_bottomBorder);
            // The gray line marks the window's edge, since there is no system frame.
            Content = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = root };
        }

        public Button CloseButton { get; }

        public Brush TitleForeground
        {
            get { return _uxTitle.Foreground; }
            set { _uxTitle.Foreground = value; }
        }

        public Brush TitleBackground
        {
            get { return _topBorder.Background; }
            set { _topBorder.Background = value; }
        }

        /// <summary>
        /// Content of the window, below the title bar.
        /// </summary>
        public UIElement Child
        {
            get { return _bottomBorder.Child; }
            set { _bottomBorder.Child = value; }
        }
    }
}
