/*
 * Attached to a ListView, this behavior builds GridView columns from the ColumnInfos list and a
 * ResourceDictionary of DataTemplates looked up by DataType. Changes to either dependency property
 * are pushed into subjects. Each time the ListView's View changes, InitializeEvent rewires the
 * subscriptions against the current GridView and combines the latest infos and template map into
 * freshly built columns. When the user drags a column header, the resulting Move is turned back
 * into a reordered ColumnInfos, and a flag keeps that write from rebuilding the columns.
 */
namespace CyleRix.Utility.XamlExtension.DynamicColumn
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interactivity;
    using BrideMex.Utilities.MVVM;
    using BrideMex.Utilities.Performance;
    using CyleRix.Utility.XamlExtension.DynamicColumn.DynamicColumnBehaviorComponent;

    internal class ListViewColumnBindingBehavior : Behavior<ListView>, IListViewColumnBindingBehavior, IDisposable
    {
        /// <summary>
        /// Holds the View-change subscription made in OnAttached for the lifetime of the behavior.
        /// </summary>
        private CompositeDisposable _disposer = new CompositeDisposable();
        /// <summary>
        /// Holds the subscriptions for the current GridView; assigning a new one disposes the
        /// previous one, so only one set of column and reorder handlers is live.
        /// </summary>
        private SerialDisposable _viewDisposer = new SerialDisposable();
        /// <summary>
        /// Fed by the DataTemplateSource property callback; InitializeEvent prefixes the current
        /// value so the template map exists before any change.
        /// </summary>
        private Subject<ResourceDictionary> _dataTemplateSourceSubject = new Subject<ResourceDictionary>();
        /// <summary>
        /// Fed by the ColumnInfos property callback; every value set on the property, including
        /// reorder write-backs, passes through here.
        /// </summary>
        private Subject<IList<IColumnInfo>> _columnInfosSubject = new Subject<IList<IColumnInfo>>();

        public ListViewColumnBindingBehavior()
        {
        }

        private ListView _listView => this.AssociatedObject;
        private GridView _gridView;

        /// <summary>
        /// Shared default, so an unset DataTemplateSource yields an empty template map and every
        /// column falls back to the default template.
        /// </summary>
        private static ResourceDictionary DataTemplateSourceDefaultValue = new ResourceDictionary();

        public static readonly DependencyProperty DataTemplateSourceProperty =
            DependencyProperty.Register(
                    "DataTemplateSource",
                    typeof(ResourceDictionary),
                    typeof(ListViewColumnBindingBehavior),
                    new PropertyMetadata(
                        DataTemplateSourceDefaultValue,
                        DependencyObjectUtility.From<ListViewColumnBindingBehavior, ResourceDictionary>((o, v) => o._dataTemplateSourceSubject.OnNext(v))));

        private static Style DecoratedPresenterStyleDefault = null;

        /// <summary>
        /// Read only while columns are built; it has no change callback, so changing it alone does
        /// not rebuild existing columns.
        /// </summary>
        public static readonly DependencyProperty DecoratedPresenterStyleProperty =
            DependencyProperty.Register(
                "DecoratedPresenterStyle",
                typeof(Style),
                typeof(ListViewColumnBindingBehavior),
                new PropertyMetadata(DecoratedPresenterStyleDefault));

        /// <summary>
        /// Empty default, so with no ColumnInfos set the GridView is cleared and gets no columns.
        /// </summary>
        private static IList<IColumnInfo> ColumnInfosDefaultValue = new IColumnInfo[] { };

        public static readonly DependencyProperty ColumnInfosProperty =
            DependencyProperty.Register(
                "ColumnInfos",
                typeof(IList<IColumnInfo>),
                typeof(ListViewColumnBindingBehavior),
                new FrameworkPropertyMetadata(
                        ColumnInfosDefaultValue,
                        DependencyObjectUtility.From<ListViewColumnBindingBehavior, IList<IColumnInfo>>((o, v) => o._columnInfosSubject.OnNext(v))));

        public ResourceDictionary DataTemplateSource
        {
            get { return (ResourceDictionary)GetValue(DataTemplateSourceProperty); }
            set { SetValue(DataTemplateSourceProperty, value); }
        }

        public Style DecoratedPresenterStyle
        {
            get { return (Style)GetValue(DecoratedPresenterStyleProperty); }
            set { SetValue(DecoratedPresenterStyleProperty, value); }
        }

        public IList<IColumnInfo> ColumnInfos
        {
            get { return (IList<IColumnInfo>)GetValue(ColumnInfosProperty); }
            set { SetValue(ColumnInfosProperty, value); }
        }

        /// <summary>
        /// Returns a new array with the element at oldIndex moved to newIndex, which matches the
        /// column order after a collection Move. The moved item gets a key half a step past
        /// newIndex in the direction of travel, and the stable OrderBy places it there. Moving 0 to
        /// 2 in [A,B,C,D] keys A at 2.5, giving B,C,A,D; moving 3 to 1 keys D at 0.5, giving
        /// A,D,B,C.
        /// </summary>
        private IList<T> IndexReorder<T>(IList<T> source, int oldIndex, int newIndex)
        {
            var movingDirect = newIndex - oldIndex;
            var movingOffset = movingDirect < 0 ? -0.5 : 0.5;

            return
                source
                .Select((value, index) => (value, index, fixedIndex: (index != oldIndex ? index : (newIndex + movingOffset))))
                .OrderBy(i => i.fixedIndex)
                .Select(i => i.value)
                .ToArray();
        }

        public void Dispose()
        {
            this._disposer.Dispose();
            this._viewDisposer.Dispose();
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Reruns the column wiring whenever the ListView's View changes, so the subscriptions
            // target the GridView that is actually shown.
            DependencyObjectUtility.PropertySequence(this._listView, ListView.ViewProperty, i => i.View, false)
                .Subscribe(_ =>
                {
                    var gridView = this._listView.View as GridView;

                    if(gridView != null)
                    {
                        this._gridView = gridView;
                    }
                    else
                    {
                        // A view that is not a GridView is replaced by a new GridView, which the
                        // behavior then fills.
                        this._listView.View = this._gridView = new GridView();
                    }

                    this.InitializeEvent();
                })
                .DisposeBy(_disposer);
        }

        /// <summary>
        /// Compares two info lists position by position. The counts must be equal, and for every
        /// pair CellProperty, CellType, HeaderObject and HeaderType must all match under ==. Two
        /// empty lists compare equal, because Zip yields nothing and All over nothing is true.
        /// </summary>
        private bool InfosEqual(IList<IColumnInfo> l, IList<IColumnInfo> r)
        {
            if (l.Count() != r.Count())
            {
                return false;
            }

            return
                l.Zip(r, Tuple.Create)
                .Select(e =>
                {
                    (var lInfo, var rInfo) = e;

                    return
                    new[] {
                        lInfo.CellProperty == rInfo.CellProperty,
                        lInfo.CellType == rInfo.CellType,
                        lInfo.HeaderObject == rInfo.HeaderObject,
                        lInfo.HeaderType == rInfo.HeaderType
                    }.All(i => i);
                })
                .All(i => i);
        }

        /// <summary>
        /// Builds the pipeline for the current _gridView, so it must run after _gridView is set;
        /// the column collection is captured from it.
        /// </summary>
        private void InitializeEvent()
        {
            var viewDisposer = new CompositeDisposable();
            // Assigning to the SerialDisposable tears down the pipeline built for any previous
            // GridView.
            this._viewDisposer.Disposable = viewDisposer;

            // StartWith seeds the sequence with the current value, so CombineLatest can fire right
            // away instead of waiting for the first property change.
            var dataTemplateSource = this._dataTemplateSourceSubject.StartWith(this.DataTemplateSource);
            // Cleared only while a header-drag reorder writes ColumnInfos back. That write is then
            // filtered out below, so the columns the user just dragged are not cleared and
            // rebuilt.
            var columnInfosChangedExternal = true;

            // InfosEqual is handed to WhereWithPrevious as its current-to-previous comparer, so
            // lists are judged by their four column fields rather than by list identity.
            var columnInfosChanged =
                this._columnInfosSubject
                .StartWith(this.ColumnInfos)
                .Where(i => columnInfosChangedExternal)
                .WhereWithPrevious(new RxUtilityExtensions.CurrentToPreviousComparer<IList<IColumnInfo>>(this.InfosEqual))
                .Do(_ => { });

            // Turns each template dictionary into a map from DataType to template, skipping
            // templates without a DataType; two templates with the same DataType make ToDictionary
            // throw.
            var dataTemplateDict =
                dataTemplateSource
                    .Select(i =>
                        i.RetrieveValues<DataTemplate>()
                        .Where(t => t.DataType != null)
                        .ToDictionary(t => t.DataType, t => t));

            // One fallback template is shared by every column whose cell or header type has no
            // entry in the map.
            var defaultTemplate =
                GetDefaultTemplate();

            // Emits a fresh column array whenever either the infos or the template map changes,
            // once both have produced a value.
            var columnSource =
                Observable.CombineLatest(
                    columnInfosChanged,
                    dataTemplateDict,
                    (infos, templateDict) =>
                    {
                        var resultColumn =
                        infos
                            .Select(info =>
                            {
                                if (!templateDict.TryGetValue(info.CellType, out var cellType))
                                {
                                    cellType = defaultTemplate;
                                }

                                if (!templateDict.TryGetValue(info.HeaderType, out var headerType))
                                {
                                    headerType = defaultTemplate;
                                }

                                return (cellType, headerType, info.HeaderObject, info.CellProperty);
                            })
                            .Select(e =>
                            {
                                var (cellType, headerType, headerContent, cellProperty) = e;
                                // The cell template redirects each row item to its CellProperty
                                // before applying the type template; DecoratedPresenterStyle is
                                // read here, at build time.
                                var cellTemplate = GetRedirectTemplate(cellProperty, cellType, DecoratedPresenterStyle);

                                return new GridViewColumn
                                {
                                    Header = new GridViewColumnHeader { Content = headerContent, ContentTemplate = headerType },
                                    CellTemplate = cellTemplate
                                };
                            })
                            .ToArray();

                        return resultColumn;
                    });

            // Captured once, so the handlers below stay bound to this GridView's collection.
            var columns = this._gridView.Columns;

            // headersReOrdered
            Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                    h => columns.CollectionChanged += h, h => columns.CollectionChanged -= h)
                .Select(e => e.EventArgs)
                .Where(e => e.Action == NotifyCollectionChangedAction.Move)
                .Select(e => (e.OldStartingIndex, e.NewStartingIndex))
                .Select(e => this.IndexReorder(this.ColumnInfos, e.OldStartingIndex, e.NewStartingIndex))
                .Subscribe(newInfos =>
                {
                    // The flag is false only for the length of this set, so a value pushed
                    // synchronously from the property callback is dropped by the Where filter
                    // above.
                    columnInfosChangedExternal = false;
                    this.ColumnInfos = newInfos;
                    columnInfosChangedExternal = true;
                })
                .DisposeBy(viewDisposer);

            // columns generate
            columnSource
                .Subscribe(resultColumn =>
                {
                    // Columns are rebuilt wholesale; Clear and Add raise Reset and Add rather than
                    // Move, so the reorder handler ignores them.
                    columns.Clear();
                    resultColumn.Foreach(columns.Add);
                })
                .DisposeBy(viewDisposer);
        }

        /// <summary>
        /// Wraps innerTemplate in a ContentPresenter whose Content binds to propertyName on the row
        /// item, so the inner template renders that property's value. For example, CellProperty
        /// "Name" shows item.Name through the cell-type template.
        /// </summary>
        private static DataTemplate GetRedirectTemplate(string propertyName, DataTemplate innerTemplate, Style presenterStyle = null)
        {
            // A blank or whitespace name binds to the item itself.
            propertyName = string.IsNullOrWhiteSpace(propertyName) ? "." : propertyName;

            var dataTemplateFactory = new FrameworkElementFactory(typeof(ContentPresenter));

            dataTemplateFactory.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding(propertyName));
            dataTemplateFactory.SetValue(ContentPresenter.ContentTemplateProperty, innerTemplate);

            if(presenterStyle != null)
            {
                dataTemplateFactory.SetValue(ContentControl.StyleProperty, presenterStyle);
            }

            return new DataTemplate() { VisualTree = dataTemplateFactory };
        }

        /// <summary>
        /// Fallback template: a ContentPresenter bound to its own data context, so the value is
        /// shown with WPF's default content presentation.
        /// </summary>
        private static DataTemplate GetDefaultTemplate()
        {
            var dataTemplateFactory = new FrameworkElementFactory(typeof(ContentPresenter));

            dataTemplateFactory.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding("."));

            return new DataTemplate() { VisualTree = dataTemplateFactory };
        }
    }
}
