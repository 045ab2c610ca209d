/*
 * Hosts a strategy overview list in a WPF user control. The parameterless constructor builds its
 * own view model and hooks Loaded. Each load adds a column-edit button on the first pass and only
 * resets it later, then finds the ListView under uniformGrid and attaches mouse handlers: a click
 * that misses a row clears the selection, and a double-click runs the selected row's JumpCommand.
 * A CheckComboBox behavior restyles the combo box's inner parts once loaded and keeps pushing an
 * injected string into its Text. Two converters turn account selections into arrays or single
 * items and back.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Shapes;
using BrideMex.Utilities.MVVM;
using Xceed.Wpf.Toolkit;
using BrideMex.Utilities.Performance;
using CyleRix.StrategyOverview.Common;
using CyleRix.StrategyOverview.ViewModel;
using CyleRix.Components.CustomerTabControl;
using CyleRix.StrategyOverview.Service;
using System.Reactive.Subjects;

namespace CyleRix.StrategyOverview.View
{
    /// <summary>
    /// StrategyOverviewView.xaml 的互動邏輯
    /// </summary>
    public partial class StrategyOverviewView : UserControl
    {
        ListView _listview;
        XSPathButton _columnEditButton;

        bool _initXSButton;
        IStrategyOverviewViewModel _viewModel;
        /// <summary>
        /// The caller supplies the view model, and this path never subscribes to Loaded, so the
        /// column-edit button and the list mouse handlers are not set up here.
        /// </summary>
        public StrategyOverviewView(
            IStrategyOverviewViewModel viewModel)
        {
            InitializeComponent();

            _viewModel = viewModel;
            this.DataContext = _viewModel;
        }

        /// <summary>
        /// Builds the view model itself from a StrategyOverviewService given this view and a
        /// ColumnEditService over a new DBColumnEditStorage.
        /// </summary>
        public StrategyOverviewView()
        {
            InitializeComponent();

            var viewService = new StrategyOverviewService(this);
            var columnEditService = new ColumnEditService(new DBColumnEditStorage());
            _viewModel = new StrategyOverviewViewModel(viewService, columnEditService);

            this.Loaded += OnLoad;
            this.DataContext = _viewModel;

        }

        /// <summary>
        /// Loaded can fire again after the control is unloaded and reloaded, so the button is
        /// created only the first time; later loads just call SetButton to restore its image and
        /// label.
        /// </summary>
        void OnLoad(object sender, RoutedEventArgs e)
        {


            if (!_initXSButton)
            {
                InitXSButton();
                _initXSButton = true;
            }
            else
            {
                _columnEditButton.SetButton(ImageType.ColumnEdit, "欄位");
            }

            // The search matches the exact ListView type; if none is found, no mouse handlers are
            // attached.
            this._listview = this.GetDescendantByType(
                this.uniformGrid, typeof(ListView))
                as ListView;

            if (this._listview == null)
            {
                return;
            }

            // Removing each handler before adding it keeps a single subscription per handler when
            // OnLoad runs repeatedly on the same ListView.
            this._listview.PreviewMouseDown -= _listview_PreviewMouseDown;
            this._listview.PreviewMouseDown += _listview_PreviewMouseDown;
            this._listview.PreviewMouseDoubleClick -= _listview_PreviewMouseDoubleClick;
            this._listview.PreviewMouseDoubleClick += _listview_PreviewMouseDoubleClick;

        }

        /// <summary>
        /// Hit-tests at the click point relative to the whole control, before the ListView handles
        /// the click; a null hit or any visual whose exact type is not OverviewRow clears the
        /// selection.
        /// </summary>
        private void _listview_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var point = e.GetPosition(this);
            var hitVisual = VisualTreeHelper.HitTest(this, point);

            if (hitVisual == null || hitVisual.VisualHit.GetType() != typeof(OverviewRow))
            {
                this._listview.UnselectAll();
            }
        }

        /// <summary>
        /// Uses whatever item is selected when the double-click arrives, so nothing runs if the
        /// preceding mouse-down cleared the selection or the item is not an OverviewRow.
        /// </summary>
        private void _listview_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var model = this._listview.SelectedItem as OverviewRow;
            if (model != null)
            {
                model.JumpCommand.Execute(null);
            }
        }


        /// <summary>
        /// Appends the button to FilterStackPanel, so a second call would add a second button; the
        /// _initXSButton flag in OnLoad keeps this to one call. The button is kept out of keyboard
        /// focus and tab order, and its tooltip still shows while it is disabled.
        /// </summary>
        void InitXSButton()
        {
            _columnEditButton = new XSPathButton(ImageType.ColumnEdit, "欄位")
            {
                Height = 32,
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080")),
            };
            _columnEditButton.IsEditButton = true;
            _columnEditButton.Name = "columnEditButton";
            _columnEditButton.ToolTip = "調整欄位順序";
            _columnEditButton.Click += ColumnEditButton_Click;
            _columnEditButton.Focusable = false;
            _columnEditButton.IsTabStop = false;
            ToolTipService.SetShowOnDisabled(_columnEditButton, true);

            var sp = (StackPanel)this.FilterStackPanel;
            sp.Children.Add(_columnEditButton);
        }

        private void ColumnEditButton_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.EditColumnsCommand.Execute(null);
        }


        /// <summary>
        /// Depth-first, pre-order search that returns the first visual whose runtime type equals
        /// type exactly, so subclasses do not match. ApplyTemplate is called first so that template
        /// children exist before they are counted. A null element returns null, and a child that is
        /// not a Visual becomes null, which the recursive call returns as not found.
        /// </summary>
        public Visual GetDescendantByType(Visual element, Type type)
        {
            if (element == null)
            {
                return null;
            }

            if (element.GetType() == type)
            {
                return element;
            }

            Visual foundElement = null;
            if (element is FrameworkElement)
            {
                (element as FrameworkElement).ApplyTemplate();
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                Visual visual = VisualTreeHelper.GetChild(element, i) as Visual;
                foundElement = GetDescendantByType(visual, type);
                if (foundElement != null)
                {
                    break;
                }
            }

            return foundElement;
        }
    }

    class CheckBoxInjectedBehavior : Behavior<CheckComboBox>
    {
        /// <summary>
        /// Holds both the load subscription and the value pipeline so that detaching disposes them
        /// together.
        /// </summary>
        CompositeDisposable _disposer = new CompositeDisposable();
        /// <summary>
        /// Carries each later InjectedValue change into the pipeline built by Initialize; the value
        /// current at build time is read separately through Observable.Return.
        /// </summary>
        Subject<string> _injectValueSubject = new Subject<string>();

        #region Dependency property

        static string InjectedValueDefault = string.Empty;
        public static readonly DependencyProperty InjectedValueProperty =
            DependencyProperty.Register(
                "InjectedValue",
                typeof(string),
                typeof(CheckBoxInjectedBehavior),
                new FrameworkPropertyMetadata(InjectedValueDefault)
                {
                    PropertyChangedCallback = DependencyObjectUtility.From<CheckBoxInjectedBehavior, string>(
                        (behav, value) =>
                        {
                            behav._injectValueSubject.OnNext(value);
                        })
                });

        public string InjectedValue
        {
            get { return (string)GetValue(InjectedValueProperty); }
            set { SetValue(InjectedValueProperty, value); }
        }

        static Style TextStyleDefault = null;
        public static readonly DependencyProperty TextStyleProperty =
            DependencyProperty.Register(
                "TextStyle",
                typeof(Style),
                typeof(CheckBoxInjectedBehavior),
                new PropertyMetadata(TextStyleDefault));

        public Style TextStyle
        {
            get { return (Style)GetValue(TextStyleProperty); }
            set { SetValue(TextStyleProperty, value); }
        }
        #endregion

        /// <summary>
        /// The style and the 8-unit left margin are applied only when TextStyle is set.
        /// </summary>
        void InitTextBox(TextBox box)
        {
            if (this.TextStyle != null)
            {
                box.Style = this.TextStyle;
                box.Margin = new Thickness(8, 0, 0, 0);
            }
        }

        void InitBorder()
        {
            var border = this.AssociatedObject.FindChildren<Border>(false).FirstOrDefault();
            if (border != null)
            {
                border.CornerRadius = new CornerRadius(4);
                border.Background = (Brush)(new BrushConverter()).ConvertFrom("#FFE3E2E2");
                border.BorderThickness = new Thickness(0);
            }
        }

        void InitPath()
        {
            var path = this.AssociatedObject.FindChildren<Path>(false).FirstOrDefault();
            if (path != null)
            {
                // A closed downward triangle 12 units wide and 6 tall: (0,0) to (6,6) to (12,0).
                path.Data = Geometry.Parse("M 0 0 L 6 6 L 12 0 Z");
                path.Fill = (Brush)(new BrushConverter()).ConvertFrom("#999999");
                path.Margin = new Thickness(-8, 0, 0, 0);
            }
        }

        void Initialize()
        {
            var children = this.AssociatedObject.FindChildren<UIElement>(false).ToArray();
            var textBox = this.AssociatedObject.FindChildren<TextBox>(false).FirstOrDefault();

            // Without an inner TextBox nothing is styled and no pipeline is built, and because
            // OnAttached takes only the first load, this is never retried.
            if (textBox == null)
            {
                return;
            }

            var comboBox = this.AssociatedObject;

            InitTextBox(textBox);
            InitBorder();
            InitPath();

            // Each TextChanged from the inner box is marked handled, so it stops bubbling, and is
            // mapped to true.
            var textChangedSeq =
                Observable.FromEventPattern<RoutedEventArgs>(textBox, "TextChanged")
                .Select(e => e.EventArgs)
                .Do(e => { e.Handled = true; })
                .Select(_ => true);

            // Starts with true so the combination can emit as soon as a value exists, before any
            // typing.
            var disableLeftSeq =
                Observable.Merge(
                    Observable.Return(true),
                    textChangedSeq
                    );

            // The InjectedValue current when Initialize runs, followed by each later change from
            // the subject.
            var valueSeq =
               Observable.Merge(
                  Observable.Return(InjectedValue),
                  _injectValueSubject
                );

            // CombineLatest emits once both sides have a value and again whenever either fires.
            // Text is therefore set at start, on every injected change, and after every text
            // change, which puts it back to the latest injected value. Example: with "A" injected,
            // a TextChanged from the inner box sets comboBox.Text back to "A".
            Observable.CombineLatest(
                disableLeftSeq,
                valueSeq,
                (l, r) =>
                {
                    return Tuple.Create(l, r);
                })
                .Subscribe(e =>
                {
                    var disabled = e.Item1;
                    var value = e.Item2;
                    comboBox.Text = value;
                    
                })
                .DisposeBy(_disposer);
        }


        protected override void OnAttached()
        {
            base.OnAttached();

            // Take(1) runs Initialize only on the first true value from LoadedUnloadedSequence, so
            // later reloads do not restyle or resubscribe.
            this.AssociatedObject.LoadedUnloadedSequence()
                .Where(i => i)
                .Take(1)
                .Subscribe(_ =>
                {
                    Initialize();
                })
                .DisposeBy(_disposer);
        }

        /// <summary>
        /// Disposing removes both the load subscription and the value pipeline.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            _disposer.Dispose();
        }
    }

    /// <summary>
    /// Passes the value through unchanged; ConvertBack copies the IList into an OverviewAccount
    /// array and throws InvalidCastException if any element is not an OverviewAccount.
    /// </summary>
    class AccountListConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((IList)value).Cast<OverviewAccount>().ToArray();
        }
    }

    /// <summary>
    /// Convert returns the first element of a non-empty IList, and null for an empty list or a
    /// value that is not an IList. ConvertBack wraps the single account in a one-element array.
    /// </summary>
    class ListToSingleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is IList)
            {
                var lst = (IList)value;
                if (lst.Count != 0)
                {
                    return lst[0];
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var account = (OverviewAccount)value;
            return new[] { account };
        }
    }
}
