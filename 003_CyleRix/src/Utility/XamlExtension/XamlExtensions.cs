/*
 * Sizes WPF elements and ListView/GridView columns from the rendered width of sample text at the
 * current font size, and adds small behaviors for column headers, column hiding and
 * interface-based template lookup. Attached string properties build Rx pipelines that re-measure
 * the text whenever font size, a constant offset or the loaded state changes, then write Width,
 * MinWidth, MaxWidth or MaxHeight. ListViewColumnFitBehavior merges load, font, item and
 * column-collection triggers into one dispatcher-side call that auto-sizes each opted-in column
 * and clamps it with ListViewColumnFitSetting bounds attached to its header. FontBasedWidthInfo
 * turns a text sample into a width for those bounds.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Reactive.Linq;
using System.Windows.Threading;
using System.Reactive.Subjects;
using System.Reactive.Disposables;
using BrideMex.Utilities.Performance;
using BrideMex.Utilities.MVVM;

namespace CyleRix.Utility.XamlExtension
{
    /// <summary>
    /// Each *String attached property holds sample text; when it is set, the element's matching
    /// size becomes the measured width of that text plus the WidthConstant (or HeightConstant for
    /// MaxHeightString) attached to the same element.
    /// </summary>
    public static class FontSizeExtension
    {

        #region attached properties
        /// <summary>
        /// Default for WidthConstant, so an element with no constant gets the measured text width
        /// alone.
        /// </summary>
        static double WidthConstant = 0;
        public static readonly DependencyProperty WidthConstantProperty =
            DependencyProperty.RegisterAttached("WidthConstant", typeof(double), typeof(FontSizeExtension),
                new FrameworkPropertyMetadata(WidthConstant));

        public static double GetWidthConstant(DependencyObject obj)
        {
            return (double)obj.GetValue(WidthConstantProperty);
        }

        public static void SetWidthConstant(DependencyObject obj, double value)
        {
            obj.SetValue(WidthConstantProperty, value);
        }

        static string WidthString = "";
        public static readonly DependencyProperty WidthStringProperty =
            DependencyProperty.RegisterAttached("WidthString", typeof(string), typeof(FontSizeExtension),
                new PropertyMetadata(WidthString, FontCallback(
                    (elt, w) => elt.Width = w)));

        public static string GetWidthString(DependencyObject obj)
        {
            return (string)obj.GetValue(WidthStringProperty);
        }

        public static void SetWidthString(DependencyObject obj, string value)
        {
            obj.SetValue(WidthStringProperty, value);
        }

        static string MaxWidthString = string.Empty;
        public static readonly DependencyProperty MaxWidthStringProperty =
            DependencyProperty.RegisterAttached("MaxWidthString", typeof(string), typeof(FontSizeExtension),
                new PropertyMetadata(WidthString, FontCallback(
                    (elt, w) => elt.MaxWidth = w)));

        public static string GetMaxWidthString(DependencyObject obj)
        {
            return (string)obj.GetValue(MaxWidthStringProperty);
        }

        public static void SetMaxWidthString(DependencyObject obj, string value)
        {
            obj.SetValue(MaxWidthStringProperty, value);
        }

        static string MinWidthString = string.Empty;
        public static readonly DependencyProperty MinWidthStringProperty =
            DependencyProperty.RegisterAttached("MinWidthString", typeof(string), typeof(FontSizeExtension),
                new PropertyMetadata(WidthString, FontCallback(
                    (elt, w) => elt.MinWidth = w)));

        public static string GetMinWidthString(DependencyObject obj)
        {
            return (string)obj.GetValue(MinWidthStringProperty);
        }

        public static void SetMinWidthString(DependencyObject obj, string value)
        {
            obj.SetValue(MinWidthStringProperty, value);
        }




        /// <summary>
        /// Default offset added to the text width when MaxHeightString is computed.
        /// </summary>
        static double HeightConstant = 0;
        public static readonly DependencyProperty HeightConstantProperty =
            DependencyProperty.RegisterAttached("HeightConstant", typeof(double), typeof(FontSizeExtension),
                new PropertyMetadata(HeightConstant));

        public static double GetHeightConstant(DependencyObject obj)
        {
            return (double)obj.GetValue(HeightConstantProperty);
        }

        public static void SetHeightConstant(DependencyObject obj, double value)
        {
            obj.SetValue(HeightConstantProperty, value);
        }

        static string MaxHeightString = string.Empty;
        public static readonly DependencyProperty MaxHeightStringProperty =
            DependencyProperty.RegisterAttached("MaxHeightString", typeof(string), typeof(FontSizeExtension),
                new PropertyMetadata(WidthString, FontCallback(
                    (elt, w) => elt.MaxHeight = w, HeightConstantProperty)));

        public static string GetMaxHeightString(DependencyObject obj)
        {
            return (string)obj.GetValue(MaxHeightStringProperty);
        }

        public static void SetMaxHeightString(DependencyObject obj, string value)
        {
            obj.SetValue(MaxHeightStringProperty, value);
        }






        // This method only for common string is ok, but maybe it is not exact for no-common font sytle string, 
        // because the GlyphRun.AdvanceWidths is not the width of each character exactly.
        // you can refer to 
        // https://docs.microsoft.com/en-us/dotnet/framework/wpf/advanced/glyph-runs-and-text , GlyphRun part
        // This simple approach for calculate string width will not consider language differency.
        public static double CalculateFontStringWidth(double fontSize, string sizeString, FrameworkElement element)
        {
            // Font family and weight are read from the element's inherited TextElement values;
            // only the first typeface of the family is used, and the weight is applied to the
            // whole text, with the current culture and left-to-right flow.
            var fontFamily = element.GetValue(TextElement.FontFamilyProperty) as FontFamily;
            var fontWeight = (FontWeight)element.GetValue(TextElement.FontWeightProperty);

            var formattedText = new FormattedText(sizeString, System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight, fontFamily.GetTypefaces().First(), fontSize, Brushes.Black);

            formattedText.SetFontWeight(fontWeight);
            return formattedText.Width;
        }

        /// <summary>
        /// Builds the change handler shared by the *String properties: valueSetter writes the
        /// computed size, and constant names the attached double added to it, WidthConstantProperty
        /// when none is given.
        /// </summary>
        static PropertyChangedCallback FontCallback(Action<FrameworkElement, double> valueSetter,
            DependencyProperty constant = null)
        {
            return (d, e) =>
            {
                var element = d as FrameworkElement;
                if (element == null) { return; }

                // The captured parameter is replaced once, so later invocations of this handler
                // reuse the resolved property.
                constant = constant ?? WidthConstantProperty;
                // only ok for string type
                if (false == e.NewValue is string) { return; }
                var sizeString = e.NewValue as string;

                // An empty or whitespace string builds no pipeline, so the element keeps whatever
                // size it already had.
                if (!string.IsNullOrWhiteSpace(sizeString))
                {
                    Func<double, double> CalculateWidth
                    = (double size) => CalculateFontStringWidth(size, sizeString, element);

                    // Control exposes its own FontSize property, while other elements are read
                    // through the inherited TextElement.FontSize.
                    Func<IObservable<double>> GetFontSequence = ()
                        => ((element is Control))
                        ? element.ToObservable<double>(Control.FontSizeProperty)
                        : element.ToObservable<double>(TextElement.FontSizeProperty)
                        ;


                    // this separate sequence can let subscription start before the 2nd one.
                    var connectablePropertyChanged = element.ToObservable<string>(e.Property)
                       .Skip(2)
                       .Do(_ => { })
                       .Publish();
                    // Connecting at once makes the sequence hot before the measuring pipeline
                    // subscribes; after two notifications are skipped, the next change of the same
                    // property ends this pipeline, leaving only the one built for the newer value.
                    connectablePropertyChanged.Connect()
                        ;

                    // combine with constant sequence will cause change even constant not changed
                    var constantSequence = element.ToObservable<double>(constant)
                        .Do(_ => { })
                        ;

                    // Loaded and Unloaded are mapped to true and false so the pipeline knows
                    // whether the element is in the visual tree.
                    var isLoadedSequence = Observable.FromEventPattern(element, "Loaded")
                        .Select(_ => true);
                    var isUnLoadedSequence = Observable.FromEventPattern(element, "Unloaded")
                        .Select(_ => false);

                    // Starting with the current IsLoaded covers elements that are already loaded
                    // when the value is set.
                    var inTheTreeSequence = isLoadedSequence.Merge(isUnLoadedSequence)
                        .StartWith(element.IsLoaded);

                    // Switch drops the font subscription while the element is unloaded and
                    // subscribes again on the next Loaded.
                    var loadedFontSequence = inTheTreeSequence
                        .Select(cond => cond ? GetFontSequence() : Observable.Never<double>())
                        .Switch()
                        ;

                    // CombineLatest emits nothing until both a font size and a constant have
                    // arrived, then re-measures on any change of either. ObserveOnDispatcher makes
                    // the size be written on the UI thread.
                    loadedFontSequence
                        .CombineLatest(constantSequence, (f, c) => new { FontSize = f, Constant = c })
                        .TakeUntil(connectablePropertyChanged)
                        .ObserveOnDispatcher() // can't be double FrameworkProperty to be the source. change DependencyProperty with two same source will have second time no way to be set.
                        .Subscribe(ee =>
                        {
                            bool _inTheTree = element.IsLoaded // for avoiding anonymous profiling rause a runtime error
;
                            // Example: if "0000" measures 40 at font size 12 and the constant is
                            // 8, the element's size becomes 48.
                            var widthCalculated = CalculateWidth(ee.FontSize)
                                + ee.Constant;

                            valueSetter(element, widthCalculated);
                        })
                        ;

                }
            };
        }

        #endregion attached properties
    }

    /// <summary>
    /// Forwards the element's DataContext and this behavior's HeaderStyle to the
    /// GridViewColumnHeader that contains the element.
    /// </summary>
    class GridViewColumnHeaderBubbleBehavior : Behavior<FrameworkElement>, IGridViewColumnHeaderBubbleBehavior
    {
        /// <summary>
        /// Holds every subscription made by this behavior; it is disposed in OnDetaching.
        /// </summary>
        CompositeDisposable _disposer = new CompositeDisposable();


        #region attachable properties
        static Style HeaderStyleDefault = null;
        public static readonly DependencyProperty HeaderStyleProperty =
            DependencyProperty.Register("HeaderStyle", typeof(Style), typeof(GridViewColumnHeaderBubbleBehavior),
                new PropertyMetadata(HeaderStyleDefault));

        public Style HeaderStyle { get { return (Style)GetValue(HeaderStyleProperty); } set { SetValue(HeaderStyleProperty, value); } }

        #endregion



        void Initialize()
        {
            // Only the first ancestor that FindParent returns is used; if there is none, nothing
            // is forwarded.
            var parents = AssociatedObject.FindParent<GridViewColumnHeader>().Take(1).ToArray();

            if (parents.Any())
            {
                var parent = parents.First();

                AssociatedObject.PropertySequence(
                    FrameworkElement.DataContextProperty)
                    .Subscribe(context => parent.DataContext = context)
                    .DisposeBy(_disposer);

                this.PropertySequence(
                        HeaderStyleProperty,
                        i => HeaderStyle,
                        true)
                    .Subscribe(style => parent.Style = style)
                    .DisposeBy(_disposer);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // The ancestor search waits for the first Loaded, because before that the element is
            // not yet inside the header's visual tree.
            AssociatedObject.LoadedSequence()
                .Take(1)
                .Subscribe(_ => Initialize())
                .DisposeBy(_disposer);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            _disposer.Dispose();
        }
    }

    /// <summary>
    /// Hides a GridViewColumn by shrinking its width to 0 and restores the remembered width when it
    /// becomes visible again.
    /// </summary>
    public class GridViewColumnVisibilityManager
    {
        #region IsVisible
        /// <summary>
        /// https://social.msdn.microsoft.com/Forums/en-US/603000ac-4db9-46d2-8946-3aadfb8116aa/listview-hide-and-show-columns-in-wpf?forum=wpf
        /// </summary>
        public static bool GetIsVisible(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsVisibleProperty);
        }

        public static void SetIsVisible(DependencyObject obj, bool value)
        {
            obj.SetValue(IsVisibleProperty, value);

        }

        /// <summary>
        /// Shared by every column in the application, keyed by column instance, storing the width a
        /// column had just before it was hidden.
        /// </summary>
        private static Dictionary<GridViewColumn, double> originalColumnWidths = new Dictionary<GridViewColumn, double>();

        // Using a DependencyProperty as the backing store for IsVisible.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(GridViewColumnVisibilityManager), new UIPropertyMetadata(true, OnIsVisibleChanged));

        private static void OnIsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gridViewColumn = d as GridViewColumn;
            if (gridViewColumn == null) return;

            // Example: a 120-wide column set invisible stores 120 and becomes 0; set visible
            // later, it is restored to 120 only if its width is still 0, so a width the user chose
            // in between is kept.
            if (!GetIsVisible(gridViewColumn))
            {
                originalColumnWidths[gridViewColumn] = gridViewColumn.Width;
                gridViewColumn.Width = 0;
            }
            else
            {
                if (gridViewColumn.Width == 0)
                    gridViewColumn.Width = originalColumnWidths[gridViewColumn];
            }
        }

        #endregion
    }

    /// <summary>
    /// Finds a DataTemplate for an item by the interfaces its type implements when no template is
    /// chosen otherwise.
    /// </summary>
    public class InterfaceDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // In the designer, and for a null item, an empty template is returned so nothing is
            // rendered and no lookup is done.
            if (ViewModelBase.IsInDesignModeStatic) { return new DataTemplate(); }
            if (item == null) { return new DataTemplate(); }
            if (container == null) { throw new ArgumentNullException(); }

            DataTemplate dataTemplate = null;
            // The base selector is asked first, and any template it returns wins over the
            // interface lookup.
            dataTemplate = base.SelectTemplate(item, container);

            if (dataTemplate != null) { return dataTemplate; }

            var fe = container as FrameworkElement;
            if (fe == null) { return null; }
            // Interfaces are tried in the order GetInterfaces returns them, and the first with a
            // DataTemplateKey resource reachable from the container is used; if none matches, null
            // is returned.
            foreach (var i in item.GetType().GetInterfaces())
            {
                dataTemplate = fe.TryFindResource(new DataTemplateKey(i)) as DataTemplate;
                if (dataTemplate != null) { break; }
            }

            return dataTemplate;
        }
    }


    /// <summary>
    /// Re-fits the GridView columns of the attached ListView whenever the font size changes, the
    /// view loads again, the items become non-empty, or columns are added.
    /// </summary>
    public class ListViewColumnFitBehavior : Behavior<ListView>
    {
        CompositeDisposable _disposer = new CompositeDisposable();

        ListView _listView
        {
            get
            {
                return base.AssociatedObject;
            }
        }
        GridView _gridView => _listView.View as GridView;

        /// <summary>
        /// Result is the measured width of WidthString (after the optional converter) times
        /// ScaleFactor plus Constant. Example: text measuring 50, scale 1.5, constant 10 gives 85;
        /// an empty WidthString gives only the Constant.
        /// </summary>
        double InfoToWidth(FontBasedWidthInfo info, FrameworkElement element, double fontSize)
        {
            double gotString = 0;
            if (!string.IsNullOrEmpty(info.WidthString))
            {
                var sizeString = info.WidthString;
                if (info.Converter != null)
                {
                    // The converter is called with a null parameter and culture, and its result
                    // must be a string to be measured.
                    sizeString = info.Converter.Convert(sizeString, typeof(string), null, null) as string;
                }

                gotString = FontSizeExtension.CalculateFontStringWidth(fontSize, sizeString, element);
            }
            else { gotString = 0; }

            return gotString * info.ScaleFactor + info.Constant;
        }


        /// <summary>
        /// Clamps inputWidth between the optional bounds; a null setting or bound leaves that side
        /// open. Example: max 100 and min 40 turn 120 into 100 and 30 into 40. The max is checked
        /// first, so if max is below min an oversized input still gets the max.
        /// </summary>
        double FitWidth(ListViewColumnFitSetting fitSetting, FrameworkElement element, double fontSize, double inputWidth)
        {
            if (fitSetting == null) { return inputWidth; }


            if (fitSetting.MaxWidth != null)
            {
                var maxWidth = InfoToWidth(fitSetting.MaxWidth, element, fontSize);

                if (maxWidth < inputWidth)
                {
                    return maxWidth;
                }
            }


            if (fitSetting.MinWidth != null)
            {
                var minWidth = InfoToWidth(fitSetting.MinWidth, element, fontSize);

                if (inputWidth < minWidth)
                {
                    return minWidth;
                }
            }

            return inputWidth;

        }



        /// <summary>
        /// Does nothing until the ListView is loaded and uses a GridView; columns whose Header is
        /// not a GridViewColumnHeader are never fitted.
        /// </summary>
        void ColumnFit(double fontSize)
        {
            if (_listView.IsLoaded == false) { return; }
            
            var listView = _listView.View as GridView;
            if (listView == null) { return; }
            foreach (var column in listView.Columns)
            {
                bool isUsing = true;
                var columnHeader = column.Header as GridViewColumnHeader;

                if (columnHeader != null)
                {
                    // IsUsing is read from the header and defaults to true, so a column takes part
                    // unless its header opts out.
                    var isUsingResult = columnHeader.GetValue(ListViewColumnFitExtension.IsUsingProperty);
                    if (isUsingResult != null)
                    {
                        isUsing = (bool)isUsingResult;
                    }
                }

                if (isUsing
                    && columnHeader != null)
                {
                    // Setting the current actual width and then NaN changes Width even if it was
                    // already NaN, which makes the column auto-size to its content again.
                    column.Width = column.ActualWidth;
                    column.Width = Double.NaN;

                    var fitSetting = columnHeader.GetValue(ListViewColumnFitExtension.ColumnFitSettingProperty) as ListViewColumnFitSetting;
                    // One ActualWidth notification is skipped and the next one, the auto-sized
                    // width, is clamped by the header's ColumnFitSetting and written back as a
                    // fixed width.
                    columnHeader.ToObservable<double>(FrameworkElement.ActualWidthProperty)
                        .Skip(1)
                        .Take(1)
                        .Subscribe(actualWidth =>{
                            var fitedWidth = FitWidth(fitSetting, columnHeader, fontSize, actualWidth);
                            column.Width = fitedWidth;
                        })
                        ;
                }
            }
        }

        internal static void up() { }

        /// <summary>
        /// Builds the trigger streams, merges them into one sequence of font sizes, and calls
        /// ColumnFit with each on the dispatcher.
        /// </summary>
        void HandleColumnFit()
        {
            CompositeConnector _connector = new CompositeConnector();

            ListView element = _listView;
            var fontSequence = element.ToObservable<double>(TextElement.FontSizeProperty);
            // The loaded/unloaded sequence is published and registered with _connector, so all
            // branches below share one subscription to it once _connector is connected.
            var isLoadingSequence = element.LoadedUnloadedSequence().Publish().Connect(_connector);
            // The first Loaded only.
            var loading = isLoadingSequence.Where(i => i).Take(1);
            // Every later Loaded (true) and every Unloaded (false), used to switch font tracking
            // on and off after the first load.
            var unloading = isLoadingSequence.Where(i => i).Skip(1).Merge(isLoadingSequence.Where(i => !i));
            // Follows the current ItemsSource through its PropertyChanged event and signals only
            // when the item count goes from zero to non-zero, not on every change.
            var collectionChange = element.ToObservable<INotifyPropertyChanged>(ItemsControl.ItemsSourceProperty)
                .Where(i => i != null)
                .Select(i => Observable.FromEvent<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                        a => (o, e) => a(e),
                        h => i.PropertyChanged += h,
                        h => i.PropertyChanged -= h))
                .Switch()
                .Select(_ => element.Items.Count != 0)
                .DistinctUntilChanged()
                .Where(i => i)
                .Do(_ => { })
                ;


            // After the first load, each change of the GridView's Columns collection becomes a
            // trigger.
            var addHeaderCollectionChange = loading
            .Select(_ => Observable.FromEventPattern(_gridView.Columns, "CollectionChanged")
            .Select(__ => true))
            .Switch()
            ;

            // The first-load branch keeps its font subscription through later unloads, while the
            // unloading branch subscribes again on each reload. Column changes are throttled for 5
            // ms and brought back to the dispatcher before FontSize is read, since Throttle emits
            // off the UI thread. The merged stream is delayed by 1 ms so ColumnFit runs after the
            // triggering change has been applied.
            Observable.Merge(new IObservable<double>[]
                {
                    unloading
                        .Select(loaded => loaded ? fontSequence : Observable.Never<double>())
                        .Switch()
                        .Do(_ => up()),
                    loading
                        .Select(_ => fontSequence)
                        .Merge()
                        .Do(_ => up()),
                    collectionChange
                        .Select(_ => element.FontSize)
                        .Do(_ => up()),
                    addHeaderCollectionChange
                        .Throttle(TimeSpan.FromMilliseconds(5))
                        .ObserveOnDispatcher()
                        .Select(_ => element.FontSize)
                        .Do(_ => up())
                })
                .Publish().Connect(_connector)
                .Delay(TimeSpan.FromMilliseconds(1))
                .ObserveOnDispatcher()
                .Subscribe(size =>
                {
                    ColumnFit(size);
                })
                .DisposeBy(_disposer);

            // Connecting last lets every subscription above be in place before the shared sources
            // start emitting.
            _connector.Connect().DisposeBy(_disposer);
        }





        protected override void OnAttached()
        {
            base.OnAttached();
            HandleColumnFit();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            _disposer.Dispose();
        }

        /// <summary>
        /// Lets other code stop the column fitting by disposing the subscriptions through
        /// OnDetaching.
        /// </summary>
        public void Detach() { this.OnDetaching(); }
    }

    /// <summary>
    /// Attached properties read by ListViewColumnFitBehavior on column headers, plus one that
    /// stretches a chosen column to fill the ListView's width.
    /// </summary>
    public class ListViewColumnFitExtension
    {

        #region attachable property

        static ListViewColumnFitSetting ColumnFitSetting = null;
        /// <summary>
        /// Set on a GridViewColumnHeader; gives the min and max bounds applied after the column
        /// auto-sizes.
        /// </summary>
        public static readonly DependencyProperty ColumnFitSettingProperty =
            DependencyProperty.RegisterAttached("ColumnFitSetting", typeof(ListViewColumnFitSetting), typeof(ListViewColumnFitExtension),
                new PropertyMetadata(ColumnFitSetting));

        public static ListViewColumnFitSetting GetColumnFitSetting(DependencyObject obj)
        {
            return (ListViewColumnFitSetting)obj.GetValue(ColumnFitSettingProperty);
        }

        public static void SetColumnFitSetting(DependencyObject obj, ListViewColumnFitSetting value)
        {
            obj.SetValue(ColumnFitSettingProperty, value);
        }




        static bool IsUsing = true;
        /// <summary>
        /// Set on a GridViewColumnHeader; defaults to true, so every header takes part in fitting
        /// unless this is set to false.
        /// </summary>
        public static readonly DependencyProperty IsUsingProperty =
            DependencyProperty.RegisterAttached("IsUsing", typeof(bool), typeof(ListViewColumnFitExtension),
                new PropertyMetadata(IsUsing));

        public static bool GetIsUsing(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsUsingProperty);
        }

        public static void SetIsUsing(DependencyObject obj, bool value)
        {
            obj.SetValue(IsUsingProperty, value);
        }


        static int? FitLeftWidthColumnIndex = null;
        /// <summary>
        /// Index of the GridView column that takes the width left over by the other columns; null
        /// disables it.
        /// </summary>
        public static readonly DependencyProperty FitLeftWidthColumnIndexProperty =
            DependencyProperty.RegisterAttached("FitLeftWidthColumnIndex",
            typeof(int?),
            typeof(ListViewColumnFitExtension),
                new FrameworkPropertyMetadata(
                new Action<ListView, int?>(FitLeftWidthColumnIndexCallBack).ToCallBack<ListView, int?>()
                )) ;
                

        public static int? GetFitLeftWidthColumnIndex(DependencyObject obj)
        {
            return (int?)obj.GetValue(FitLeftWidthColumnIndexProperty);
        }

        public static void SetFitLeftWidthColumnIndex(DependencyObject obj, int? value)
        {
            obj.SetValue(FitLeftWidthColumnIndexProperty, value);
        }


        /// <summary>
        /// On the first Loaded, tracks the ListView's ActualWidth and resizes the chosen column so
        /// all columns together fill it.
        /// </summary>
        static void FitLeftWidthColumnIndexCallBack(ListView view, int? columnIndexProp)
        {
            if (columnIndexProp == null) { return; }

            view.LoadedUnloadedSequence()
            .Where(i => i)
            .Take(1)
            .Subscribe(_ =>
            {
                var gridView = view.View as GridView;

                var columns = gridView.Columns;
                view.ToObservable<double>(FrameworkElement.ActualWidthProperty)
                        .Subscribe(totalWidth =>
                        {
                            // to calculate left columns width
                            var columnIndex = columnIndexProp.Value;
                            // Sum of the actual widths of every column except the chosen one.
                            var leftWidth = columns.Where((v, i) => i != columnIndex)
                            .Select(i => i.ActualWidth).Aggregate(0.0d, (i,j) => i + j);


                            var column = columns[columnIndex];

                            var currentWidth = column.ActualWidth;

                            // Example: total 500, other columns 120 and 180, chosen column 150;
                            // 450 differs from 500, so the column becomes 500 − 300 = 200. If the
                            // other columns already fill the width, the remainder is not positive
                            // and the width is left unchanged.
                            if (totalWidth != leftWidth + currentWidth)
                            {
                                var width = totalWidth - leftWidth;
                                if (width > 0)
                                {
                                    column.Width = width;
                                }
                            }

                        });

            });
        }
        #endregion

    }


    /// <summary>
    /// Bounds used by FitWidth; a null MaxWidth or MinWidth leaves that side unbounded.
    /// </summary>
    public class ListViewColumnFitSetting
    {
        public FontBasedWidthInfo MaxWidth { get; set; }
        public FontBasedWidthInfo MinWidth { get; set; }
    }

    /// <summary>
    /// Describes a width as measured text scaled and offset; the defaults (empty text, scale 1)
    /// make the width equal to Constant.
    /// </summary>
    public class FontBasedWidthInfo
    {
        public string WidthString { get; set; } = string.Empty;
        public double ScaleFactor { get; set; } = 1;
        public double Constant { get; set; }
        public IValueConverter Converter { get; set; }
    }
}
