/*
 * Movable dialog window with its own title bar: title, account name, brushes, child content and
 * background are mapped onto named XAML elements. Pressing on the top border drags the window, the
 * close button closes it, and any change into the maximized state is undone back to the previous
 * size. A help icon, shown only if IsSetting is true when the window loads, asks the supplied
 * basic-setting service to open the automatic trading help at a fixed position key.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CyleRix.Components.XSWindow
{
    /// <summary>
    /// XSCustomPositionWindow.xaml 的互動邏輯
    /// </summary>
    public partial class XSCustomPositionWindow : DpiAwareWindow
    {
        private StrategySettingWizard.Interface.TradeScriptService.IBasicSettingService _basicSettingService;
        /// <summary>
        /// Read only in the Loaded handler, so it must be set before the window loads; later
        /// changes do not affect the help icon.
        /// </summary>
        private bool _isSetting = false;


        /// <summary>
        /// Fixed key passed to OpenAutoTradeHelp.
        /// </summary>
        private static string _strategyPosition
        {
            get { return "XSHelp.ATHelpPosition"; }
        }
        public bool IsSetting { set => _isSetting = value; get => _isSetting; }
        public XSCustomPositionWindow(StrategySettingWizard.Interface.TradeScriptService.IBasicSettingService basicSettingService)
        {
            InitializeComponent();

            TopBorder.MouseLeftButtonDown += new MouseButtonEventHandler(TopBorder_MouseLeftButtonDown);
            CloseButton.Click += new RoutedEventHandler(CloseButton_Click);
            this.SizeChanged += new SizeChangedEventHandler(XSWindow_SizeChanged);
            this.Loaded += new RoutedEventHandler(XSCustomPositionWindow_Loaded);
            _basicSettingService = basicSettingService;
        }

        private void XSCustomPositionWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Collapsed rather than hidden, so the icon takes no space when not in setting mode.
            uxHelpIcon.Visibility = _isSetting ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// Title of window
        /// </summary>
        public string Title
        {
            // This Title hides Window.Title: assigning it through this type changes only the
            // uxTitle text, while code holding a Window reference reaches the base title.
            get
            {
                return uxTitle.Text;
            }
            set
            {
                uxTitle.Text = value;
            }
        }
        public string AccountName
        {
            get
            {
                return uxAccountName.Text;
            }
            set
            {
                // The setter adds a prefix, so setting "A1" shows "交易帳號 A1", and the getter
                // returns that prefixed text rather than the value passed in.
                uxAccountName.Text = "交易帳號 " + value; 
            }
        }
        /// <summary>
        /// Foreground of title
        /// </summary>
        public Brush TitleForeground
        {
            get
            {
                return uxTitle.Foreground;
            }
            set
            {
                uxTitle.Foreground = value;
            }
        }

        /// <summary>
        /// Background of title
        /// </summary>
        public Brush TitleBackground
        {
            get
            {
                return TopBorder.Background;
            }
            set
            {
                TopBorder.Background = value;
            }
        }

        /// <summary>
        /// Content of the window
        /// </summary>
        public UIElement Child
        {
            get
            {
                return BottomBorder.Child;
            }
            set
            {
                BottomBorder.Child = value;
            }
        }
        /// <summary>
        /// The brush used to fill the window of XSWindow
        /// </summary>
        public Brush Background
        {
            // This Background hides the inherited one: through this type it paints ParentBorder,
            // not the window itself.
            get
            {
                return ParentBorder.Background;
            }
            set
            {
                ParentBorder.Background = value;
            }
        }


        private void XSWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Maximizing is undone by restoring the size before the change and returning to the
            // normal state.
            if (this.WindowState == WindowState.Maximized)
            {
                this.Width = e.PreviousSize.Width;
                this.Height = e.PreviousSize.Height;
                this.WindowState = WindowState.Normal;
            }
        }

        private void TopBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left mouse button held, which holds here because it is called
            // from MouseLeftButtonDown.
            DragMove();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void uxHelpIcon_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Without a service the help click does nothing.
            if (_basicSettingService != null)
            {
                _basicSettingService.OpenAutoTradeHelp(_strategyPosition);
            }
        }
    }
}
