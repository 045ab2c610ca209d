/*
 * Attached property IsScrollBarOverlapped that, once set true on an element, rearranges the first
 * Grid inside the first ScrollViewer found under that element. The content then spans both rows
 * and columns and sits beneath the scroll bars. A LoadedSequence helper turns an element's loaded
 * state and later Loaded events into a stream of that element. The pipeline chains these steps:
 * the element loads, the ScrollViewer is found, the ScrollViewer loads, and its Grid is
 * rearranged.
 */
namespace CyleRix.Utility.XamlExtension
{
    using System;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Shapes;
    using BrideMex.Utilities.MVVM;

    public static class ScrollExtension
    {
        public static readonly DependencyProperty IsScrollBarOverlappedProperty =
            DependencyProperty.RegisterAttached(
                "IsScrollBarOverlapped",
                typeof(bool),
                typeof(ScrollExtension),
                new FrameworkPropertyMetadata(
                    IsScrollBarOverlapped,
                    RxUtilityExtensions.ToCallBack<FrameworkElement, bool>(OnIsScrollBarOverlappedChanged)));

        private static bool IsScrollBarOverlapped = false;

        public static bool GetIsScrollBarOverlapped(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsScrollBarOverlappedProperty);
        }

        public static void SetIsScrollBarOverlapped(DependencyObject obj, bool value)
        {
            obj.SetValue(IsScrollBarOverlappedProperty, value);
        }

        private static void OnIsScrollBarOverlappedChanged(FrameworkElement element, bool isScrollBarOverlapped)
        {
            // Only the true value acts; setting false neither subscribes nor undoes an earlier
            // rearrangement.
            if (isScrollBarOverlapped)
            {
                var deposer = new CompositeDisposable();

                // On each load of the element the first ScrollViewer found is taken, and its own
                // loaded stream then yields it for the Grid search.
                element.LoadedSequence()
                    .Select(i =>
                        i.FindChildren<ScrollViewer>(true)
                        .Take(1)
                        .ToObservable())
                    .Concat()
                    .Select(i => i.LoadedSequence())
                    .Concat()
                    .Publish()
                    .RefCount()
                    .Select(i =>
                        i.FindChildren<Grid>(true)
                        .Take(1))
                    .Where(i => i.Any())
                    .Select(i => i.First())
                    .Subscribe(grid =>
                    {
                        // Preconditions: every grid child must be a FrameworkElement, and the grid
                        // needs a child that is neither Rectangle nor ScrollBar plus a ScrollBar
                        // of each orientation; otherwise Cast or First throws.
                        var children = grid.Children.Cast<FrameworkElement>().ToArray();
                        var scrollbars = children.Select(i => i as ScrollBar).Where(i => i != null).ToArray();
                        // The first such child, the content, is stretched over two columns and two
                        // rows so it extends under the bars.
                        var frameworkElement = children.First(i => (!(i is Rectangle)) && (!(i is ScrollBar)));
                        // verticalScrollBar holds the Horizontal-oriented bar and gets ColumnSpan
                        // 2, and hrizontalScrollBar holds the Vertical one and gets RowSpan 2, so
                        // each bar reaches into the corner cell.
                        var verticalScrollBar = scrollbars.First(i => i.Orientation == Orientation.Horizontal);
                        var hrizontalScrollBar = scrollbars.First(i => i.Orientation == Orientation.Vertical);
                        frameworkElement.SetValue(Grid.ColumnSpanProperty, 2);
                        frameworkElement.SetValue(Grid.RowSpanProperty, 2);
                        verticalScrollBar.SetValue(Grid.ColumnSpanProperty, 2);
                        hrizontalScrollBar.SetValue(Grid.RowSpanProperty, 2);
                    });
            }
        }
    }

    internal static class Extension
    {
        /// <summary>
        /// IsLoaded is read when this method is called, not on subscribe. An element that is
        /// already loaded at that point emits itself once immediately, then once more on every
        /// later Loaded event.
        /// </summary>
        public static IObservable<T> LoadedSequence<T>(this T elt) where T : FrameworkElement
        {
            return
                   Observable
                       .FromEventPattern(elt, "Loaded")
                       .Select(_ => true)
                       .StartWith(elt.IsLoaded)
                       .Where(i => i)
                       .Select(_ => elt);
        }
    }
}
