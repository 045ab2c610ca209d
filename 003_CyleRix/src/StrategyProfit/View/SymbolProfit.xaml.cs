/*
 * Code-behind for a per-symbol profit list. It builds a view model from the service and follows
 * the service's font-size stream on the UI thread. It adds a column-edit button and three layout
 * buttons to a docked panel. Grid columns declared in the XAML are paired by position with default
 * column descriptions, then filtered and reordered from stored settings: once at start, and again
 * whenever the user edits columns through the button or through the view model's event. Layout
 * clicks record the chosen layout, refresh the button images and raise LayoutChanged. When a
 * non-main tab window closes, the button handlers are removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using CyleRix.Components.CustomerTabControl;
using CyleRix.Components.Interface;
using CyleRix.StrategyProfit.Events;
using CyleRix.StrategyProfit.ExternalService;
using CyleRix.StrategyProfit.Interface;
using CyleRix.StrategyProfit.Service;
using CyleRix.StrategyProfit.ViewModel;

namespace CyleRix.StrategyProfit.View
{
    /// <summary>
    /// Interaction logic for SymbolProfit.xaml
    /// </summary>
    public partial class SymbolProfit : UserControl
    {
        /// <summary>
        /// Created in InitColumns over database-backed storage; both column edit paths use it.
        /// </summary>
        private IColumnEditService _columnService;
        private XSPathButton _columnEditButton;
        private XSPathButton _layoutUpExpandButton;
        private XSPathButton _layoutDownExpandButton;
        private XSPathButton _layoutEvenButton;
        /// <summary>
        /// True when the control is at least 1024 wide; only then does the column button show its
        /// text label.
        /// </summary>
        private bool _isXSButtonShowText;
        /// <summary>
        /// Selected layout. It decides which layout button shows its enabled image, and
        /// InitXSButton sets it to HorizontalEven.
        /// </summary>
        private SymbolProfitLayout _symbolProfitLayout;

        public SymbolProfitViewModel ViewModel { get; }
        public SymbolProfit() : this(new XQStrategyProfitService())
        {
        }

        /// <summary>
        /// Key is a default column description and value is the column instance from the XAML.
        /// Column changes reuse these instances and never create new columns, so bindings and
        /// templates set in XAML are kept.
        /// </summary>
        private Dictionary<string, GridViewColumn> _columnDict = new Dictionary<string, GridViewColumn>();
        public SymbolProfit(IStrategyProfitService serv)
        {
            // Order matters: InitializeComponent must run before InitXSButton and InitColumns,
            // because they look up LayoutEditPanel and read uxSymbolProfitGridView.Columns.
            DataContext = ViewModel = new SymbolProfitViewModel(serv);
            InitializeComponent();
            // ObserveOnDispatcher moves each font-size value onto the dispatcher thread before it
            // is assigned to FontSize, which is a UI property.
            serv.FontSizeSequence.ObserveOnDispatcher().Subscribe(f => { this.FontSize = f; });
            _isXSButtonShowText = false;
            this.SizeChanged += SymbolProfit_SizeChanged;
            this.Loaded += SymbolProfit_Loaded;
            InitXSButton();
            InitColumns();
        }

        /// <summary>
        /// The closing hook is attached on Loaded rather than in the constructor, because
        /// Window.GetWindow finds a window only once the control is in one. A null result means no
        /// hook.
        /// </summary>
        private void SymbolProfit_Loaded(object sender, RoutedEventArgs e)
        {
            Window win = Window.GetWindow(this);

            if (win == null)
                return;

            win.Closing += Window_Closing;
        }

        /// <summary>
        /// Handles the closing of the hosting window. It returns early for the main window and for
        /// any window that is not an ITabWindow. For other tab windows it detaches the column-fit
        /// behavior and removes the four button click handlers.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ITabWindow tabWin = sender as ITabWindow;

            if (tabWin == null || tabWin.IsMainWindow)
                return;
            uxListViewColumnFitBehavior.Detach();
            if (_columnEditButton != null)
            {
                _columnEditButton.Click -= ColumnEditButton_Click;
            }
            if (_layoutUpExpandButton != null)
            {
                _layoutUpExpandButton.Click -= LayoutUpExpandButton_Click;
            }
            if (_layoutDownExpandButton != null)
            {
                _layoutDownExpandButton.Click -= LayoutDownExpandButton_Click;
            }
            if (_layoutEvenButton != null)
            {
                _layoutEvenButton.Click -= LayoutEvenButton_Click;
            }
        }

        private void SymbolProfit_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // For example, ActualWidth 900 hides the column button text and 1280 shows it. Every
            // resize also re-applies the layout button images.
            if(this.ActualWidth < 1024)
            {
                _isXSButtonShowText = false;
            }
            else
            {
                _isXSButtonShowText = true;
            }
            SetXSButtonTextVisible(); 
        }

        /// <summary>
        /// All three layout buttons are first set to their disabled image, then only the one
        /// matching _symbolProfitLayout is switched to enabled. For the three handled layouts
        /// exactly one button shows as enabled.
        /// </summary>
        private void SetXSButtonTextVisible()
        {
            if (_isXSButtonShowText)
            {
                _columnEditButton.SetButton(ImageType.ColumnEdit, "欄位");
            }
            else
            {
                _columnEditButton.SetButton(ImageType.ColumnEdit, string.Empty);
            }

            _layoutUpExpandButton.SetButton(ImageType.LayoutUpExpandDisable, string.Empty);
            _layoutDownExpandButton.SetButton(ImageType.LayoutDownExpandDisable, string.Empty);
            _layoutEvenButton.SetButton(ImageType.LayoutEvenDisable, string.Empty);

            switch (_symbolProfitLayout)
            {
                case SymbolProfitLayout.HorizontalUpDown:
                    _layoutUpExpandButton.SetButton(ImageType.LayoutUpExpandEnable, string.Empty);
                    break;
                case SymbolProfitLayout.HorizontalDownUp:
                    _layoutDownExpandButton.SetButton(ImageType.LayoutDownExpandEnable, string.Empty);
                    break;
                case SymbolProfitLayout.HorizontalEven:
                    _layoutEvenButton.SetButton(ImageType.LayoutEvenEnable, string.Empty);
                    break;
            }
        }


        /// <summary>
        /// Subscriptions are forwarded straight to the view model's event, so this control keeps no
        /// handler list of its own.
        /// </summary>
        public event SearchChangeEventHandler SearchTextChanged
        {
            add { ViewModel.SearchTextChanged += value; }
            remove { ViewModel.SearchTextChanged -= value; }
        }
        /// <summary>
        /// Raised after each layout button click, carrying the newly chosen layout.
        /// </summary>
        public event LayoutChangeEventHandler LayoutChanged;



        /// <summary>
        /// Creates four 32-high grey buttons, wires their clicks and keeps them out of focus and
        /// tab order. It appends them to LayoutEditPanel in this order: column edit, up-expand,
        /// even, down-expand. The DockPanel cast throws if LayoutEditPanel is not found as a
        /// DockPanel.
        /// </summary>
        private void InitXSButton()
        {
            _columnEditButton = new XSPathButton(ImageType.ColumnEdit, "欄位")
            {
                Height = 32,
                Foreground = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#808080")),
            };

            _layoutUpExpandButton = new XSPathButton(ImageType.LayoutUpExpandDisable, string.Empty)
            {
                Height = 32,
                Foreground = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#808080")),
            };

            _layoutDownExpandButton = new XSPathButton(ImageType.LayoutDownExpandDisable, string.Empty)
            {
                Height = 32,
                Foreground = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#808080")),
            };
            _layoutEvenButton = new XSPathButton(ImageType.LayoutEvenDisable, string.Empty)
            {
                Height = 32,
                Foreground = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#808080")),
            };


            _columnEditButton.IsEditButton = true;
            _columnEditButton.Name = "columnEditButton";
            _columnEditButton.ToolTip = "調整欄位順序";
            _columnEditButton.Click += ColumnEditButton_Click;
            _columnEditButton.Focusable = false;
            _columnEditButton.IsTabStop = false;
            // The tooltip still appears when the button is disabled.
            ToolTipService.SetShowOnDisabled(_columnEditButton, true);

            _layoutUpExpandButton.Name = "layoutUpExpandButton";
            _layoutUpExpandButton.Click += LayoutUpExpandButton_Click;
            _layoutUpExpandButton.Focusable = false;
            _layoutUpExpandButton.IsTabStop = false;
            _layoutUpExpandButton.Margin = new Thickness(16, 0, 0, 0);

            _layoutDownExpandButton.Name = "layoutDownExpandButton";
            _layoutDownExpandButton.Click += LayoutDownExpandButton_Click;
            _layoutDownExpandButton.Focusable = false;
            _layoutDownExpandButton.IsTabStop = false;

            _layoutEvenButton.Name = "layoutEvenButton";
            _layoutEvenButton.Click += LayoutEvenButton_Click;
            _layoutEvenButton.Focusable = false;
            _layoutEvenButton.IsTabStop = false;

            DockPanel layoutPanel = (DockPanel)this.FindName("LayoutEditPanel");
            DockPanel.SetDock(layoutPanel, Dock.Right);
            layoutPanel.Children.Add(_columnEditButton);
            layoutPanel.Children.Add(_layoutUpExpandButton);
            layoutPanel.Children.Add(_layoutEvenButton);
            layoutPanel.Children.Add(_layoutDownExpandButton);

            // Sets the starting layout before any SizeChanged calls SetXSButtonTextVisible, so the
            // even button shows as enabled first.
            _symbolProfitLayout = SymbolProfitLayout.HorizontalEven;
        }



        /// <summary>
        /// If the column editor returns new settings, the grid is rebuilt in the returned order
        /// with only the checked entries whose description is in _columnDict. Unknown descriptions
        /// are skipped. When TryEditColumns returns false, the columns stay as they were.
        /// </summary>
        private void ColumnEditButton_Click(object sender, RoutedEventArgs e)
        {
            IList<IColumnSetting> newColumns;
            if (_columnService.TryEditColumns(out newColumns))
            {
                uxSymbolProfitGridView.Columns.Clear();

                foreach (IColumnSetting col in newColumns)
                {
                    if (_columnDict.ContainsKey(col.Description) && col.IsChecked)
                    {
                        uxSymbolProfitGridView.Columns.Add(_columnDict[col.Description]);
                    }
                }
            }
        }

        private void LayoutUpExpandButton_Click(object sender, RoutedEventArgs e)
        {
            // The layout is stored before the buttons are refreshed, so SetXSButtonTextVisible
            // enables the button just clicked. Listeners are notified afterwards.
            _symbolProfitLayout = SymbolProfitLayout.HorizontalUpDown;

            SetXSButtonTextVisible();
            LayoutChanged?.Invoke(this,
                new LayoutChangeEventArgs()
                {
                    layout = SymbolProfitLayout.HorizontalUpDown,
                });
        }

        private void LayoutDownExpandButton_Click(object sender, RoutedEventArgs e)
        {
            // As with the up-expand button, the state is set first, then the images, then the
            // event.
            _symbolProfitLayout = SymbolProfitLayout.HorizontalDownUp;

            SetXSButtonTextVisible();
            LayoutChanged?.Invoke(this,
                new LayoutChangeEventArgs()
                {
                    layout = SymbolProfitLayout.HorizontalDownUp,
                });
        }

        private void LayoutEvenButton_Click(object sender, RoutedEventArgs e)
        {
            // As with the other layout buttons, the state is set first, then the images, then the
            // event.
            _symbolProfitLayout = SymbolProfitLayout.HorizontalEven;

            SetXSButtonTextVisible();
            LayoutChanged?.Invoke(this,
                new LayoutChangeEventArgs()
                {
                    layout = SymbolProfitLayout.HorizontalEven,
                });
        }

        /// <summary>
        /// Pairs XAML columns with default settings by position: oldColumns[i] is stored under
        /// defaultColumns[i].Description. Indexing throws if there are fewer defaults than XAML
        /// columns. Add throws if a description repeats.
        /// </summary>
        private void InitColumns()
        {
            IColumnEditStorage storageService = new DBColumnEditStorage();
            _columnService = new ColumnEditService(storageService);
            var newColumns = _columnService.GetInitColumnSettings();
            // ToList takes a copy of the XAML columns before Clear empties the collection.
            var oldColumns = uxSymbolProfitGridView.Columns.ToList();
            var defaultColumns = _columnService.GetDefault();

            for (int i = 0; i < oldColumns.Count; i++)
            {
                _columnDict.Add(defaultColumns[i].Description, oldColumns[i]);
            }

            uxSymbolProfitGridView.Columns.Clear();

            // Applies the stored settings. For example, the settings [B checked, A checked, C
            // unchecked] give the columns B then A.
            foreach (IColumnSetting col in newColumns)
            {
                if (_columnDict.ContainsKey(col.Description) && col.IsChecked)
                {
                    uxSymbolProfitGridView.Columns.Add(_columnDict[col.Description]);
                }
            }

            // An edit request from the view model takes the same path as the column button.
            ViewModel.EditColumnEvent += this.HandleEditColumnEvent;
        }

        /// <summary>
        /// Same rebuild as ColumnEditButton_Click: checked, known descriptions in the returned
        /// order. Nothing changes when TryEditColumns returns false.
        /// </summary>
        private void HandleEditColumnEvent()
        {
            if (_columnService.TryEditColumns(out IList<IColumnSetting> newColumns))
            {
                uxSymbolProfitGridView.Columns.Clear();

                foreach (IColumnSetting col in newColumns)
                {
                    if (_columnDict.ContainsKey(col.Description) && col.IsChecked)
                        uxSymbolProfitGridView.Columns.Add(_columnDict[col.Description]);
                }
            }
        }

        /// <summary>
        /// Runs only when e.Source is a Visual. It scales the menu by the main window's DPI scale
        /// divided by this control's device scale, then opens it. For example, window scale 1.5
        /// with M11 1.5 gives dpiX 144 and a factor of 1.0. With no presentation source the device
        /// scale stays at 96 DPI, a factor of 1.
        /// </summary>
        private void ContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            var visual = e.Source as Visual;
            var menu = sender as ContextMenu;
            
            if(visual != null)
            {
                double windowDPI = BrideMexMainWindow.Instance.GetDPIScale();

                double dpiX = 96;
                double dpiY = 96;
                var source = PresentationSource.FromVisual(this);
                if (source != null)
                {
                    dpiX = 96 * source.CompositionTarget.TransformToDevice.M11;
                    dpiY = 96 * source.CompositionTarget.TransformToDevice.M22;
                }
                menu.LayoutTransform = new ScaleTransform((windowDPI / (dpiX / 96)), (windowDPI / (dpiY / 96)));
                menu.IsOpen = true;
            }

            

        }
    }
}
