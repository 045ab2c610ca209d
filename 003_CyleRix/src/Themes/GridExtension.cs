/*
 * Defines attached properties for grid view column headers: fixed width, sort direction and
 * whether sorting is enabled, gripper visibility, hover tracking, and a minimum width. Three of
 * them inherit down the element tree, so setting one on a container reaches every header inside
 * it. Only the minimum width has behavior. Its change callback waits for the header to load with a
 * column, then watches the header's actual width and pushes the column back to the minimum
 * whenever it shrinks to or below it.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Windows;
using System.Windows.Controls;
using System.Reactive.Linq;
using BrideMex.Common.Enums;
using BrideMex.Utilities.MVVM;

namespace CyleRix.Themes
{
    public class GridExtension
    {
        /// <summary>
        /// Inherits = true lets a value set on an ancestor flow down to descendant elements that do
        /// not set their own.
        /// </summary>
        public static readonly DependencyProperty IsColumnWidthFixedProperty = // 是否固定列宽
            DependencyProperty.RegisterAttached("IsColumnWidthFixed", typeof(bool), typeof(GridExtension),
            new FrameworkPropertyMetadata(IsColumnWidthFixed) { Inherits = true });

        /// <summary>
        /// The registration above reads this field before its initializer runs, because static
        /// initializers run in textual order. It therefore captures default(bool), which is also
        /// false, so editing only this initializer would not change the property's default.
        /// </summary>
        private static bool IsColumnWidthFixed = false;

        public static bool GetIsColumnWidthFixed(DependencyObject obj)
        {
            return (bool)(obj.GetValue(IsColumnWidthFixedProperty));
        }

        public static void SetIsColumnWidthFixed(DependencyObject obj, bool value)
        {
            obj.SetValue(IsColumnWidthFixedProperty, value);
        }

        public static readonly DependencyProperty ColumnSortDirectionProperty =
            DependencyProperty.RegisterAttached("ColumnSortDirection", typeof(SortDirection), typeof(GridExtension),
            new PropertyMetadata(ColumnSortDirection));
        private static SortDirection ColumnSortDirection = SortDirection.NONE;


        public static SortDirection GetColumnSortDirection(DependencyObject obj)
        {
            return (SortDirection)obj.GetValue(ColumnSortDirectionProperty);
        }

        public static void SetColumnSortDirection(DependencyObject obj, SortDirection value)
        {
            obj.SetValue(ColumnSortDirectionProperty, value);
        }

        public static readonly DependencyProperty ColumnSortDirectionEnabledProperty = DependencyProperty.RegisterAttached("ColumnSortDirectionEnabled", typeof(bool), typeof(GridExtension), new FrameworkPropertyMetadata(ColumnSortDirectionEnabled) { Inherits = true });
        private static bool ColumnSortDirectionEnabled = false;

        public static bool GetColumnSortDirectionEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(ColumnSortDirectionEnabledProperty);
        }

        public static void SetColumnSortDirectionEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(ColumnSortDirectionEnabledProperty, value);
        }

        public static readonly DependencyProperty GripperVisibilityProperty = // 列头拖拽可见性
            DependencyProperty.RegisterAttached("GripperVisibility", typeof(Visibility), typeof(GridExtension),
            new FrameworkPropertyMetadata(GripperVisibility) { Inherits = true });

        private static Visibility GripperVisibility = Visibility.Visible;

        public static Visibility GetGripperVisibility(DependencyObject obj)
        {
            return (Visibility)(obj.GetValue(GripperVisibilityProperty));
        }

        public static void SetGripperVisibility(DependencyObject obj, Visibility value)
        {
            obj.SetValue(GripperVisibilityProperty, value);
        }

        private static bool IsHeaderMouserOverEnabled = true;

        /// <summary>
        /// Unlike the others, the field it reads is declared above it, so its true value is already
        /// in place when the metadata captures it.
        /// </summary>
        public static readonly DependencyProperty IsHeaderMouserOverEnabledProperty = // 鼠标悬停监测是否开启
            DependencyProperty.RegisterAttached("IsHeaderMouserOverEnabled", typeof(bool), typeof(GridExtension),
            new PropertyMetadata(IsHeaderMouserOverEnabled));

        public static bool GetIsHeaderMouserOverEnabled(DependencyObject obj)
        {
            return (bool)(obj.GetValue(IsHeaderMouserOverEnabledProperty));
        }

        public static void SetIsHeaderMouserOverEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsHeaderMouserOverEnabledProperty, value);
        }

        public static readonly DependencyProperty HeaderMinWidthProperty = DependencyProperty.RegisterAttached(
            "HeaderMinWidth", typeof(double?), typeof(GridExtension),
            new FrameworkPropertyMetadata(HeaderMinWidth, RxUtilityExtensions.ToCallBack<GridViewColumnHeader, double?>(MinWidthCallBack)));
        private static double? HeaderMinWidth = null;
        /// <summary>
        /// Runs on every change of HeaderMinWidth on a GridViewColumnHeader. The new value is
        /// captured once, so each later change starts a fresh watch with its own minimum.
        /// </summary>
        private static void MinWidthCallBack(GridViewColumnHeader header, double? minWidthProp)
        {
            // Clearing the value to null starts no new watch.
            if (minWidthProp == null) return;
            // Keeps only true values from the header's load sequence that arrive while the header
            // has a column, and acts on the first one. Take(1) stops later load cycles from adding
            // more watchers.
            header.LoadedUnloadedSequence()
                .Where(i => i)
                .Where(_ => header.Column != null)
                .Take(1)
                .Subscribe(_ =>
                {
                    GridViewColumn column = header.Column;
                    double minWidth = (double)minWidthProp;
                    IObservable<double> widthProp = header.ToObservable<double>(FrameworkElement.ActualWidthProperty);
                    // Skip(1) drops the first value of the min-width stream, so the width watch
                    // below ends on the next one. This ties each watch to the minimum it started
                    // with.
                    IObservable<bool> minWidthProp2 = header.ToObservable(HeaderMinWidthProperty).Skip(1);
                    widthProp.TakeUntil(
                    minWidthProp2.Do(__ => { }))
                    .Subscribe(width =>
                    {
                        // Uses <=, so a width exactly at the minimum is also reset. With a minimum
                        // of 60, a drag to 45 or to 60 sets Width to 60, while a width of 80 is
                        // left alone.
                        if (width <= minWidth)
                        {
                            column.Width = minWidth;
                        }
                    });
                });
        }
        public static double? GetHeaderMinWidth(DependencyObject obj)
        {
            return (double?)(obj.GetValue(HeaderMinWidthProperty));
        }

        public static void SetHeaderMinWidth(DependencyObject obj, double? value)
        {
            obj.SetValue(HeaderMinWidthProperty, value);
        }
    }
}
