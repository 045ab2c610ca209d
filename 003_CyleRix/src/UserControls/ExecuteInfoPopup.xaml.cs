/*
 * Shows a popup with one strategy's execution counts and a stacked bar image built from them.
 * ImportSource copies the counts into dependency properties for the XAML bindings and builds a
 * list of colored blocks. Setting ChartSource fires OnChartSourcChanged, which calls DrawChart and
 * Drawing to turn the blocks into OutputImage. ImportSource can also raise DargDownClose when the
 * state is Finished, and the ClosePopup handler raises it too.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CyleRix.StrategyTreeView.Interface;
using BrideMex.Common;
using BrideMex.Common.Events;
using BrideMex.Common.Enums;
using BrideMex.Common.ExecuteRecord;
using BrideMex.Common.XSTradeProfit;

namespace CyleRix.UserControls
{
    /// <summary>
    /// ExecuteInfoPopup.xaml 的互動邏輯
    /// </summary>
    public partial class ExecuteInfoPopup : UserControl, IPopupBoxContent
    {
        public static readonly DependencyProperty OutputImageProperty = DependencyProperty.Register("OutputImage", typeof(DrawingImage), typeof(ExecuteInfoPopup), null);
        public DrawingImage OutputImage
        {
            get { return (DrawingImage)GetValue(OutputImageProperty); }
            set { SetValue(OutputImageProperty, value); }
        }

        public static readonly DependencyProperty TotalCountProperty = DependencyProperty.Register("TotalCount", typeof(double), typeof(ExecuteInfoPopup), null);
        public double TotalCount
        {
            get { return (double)GetValue(TotalCountProperty); }
            set { SetValue(TotalCountProperty, value); }
        }

        public static readonly DependencyProperty ErrorCountProperty = DependencyProperty.Register("ErrorCount", typeof(double), typeof(ExecuteInfoPopup), null);
        public double ErrorCount
        {
            get { return (double)GetValue(ErrorCountProperty); }
            set { SetValue(ErrorCountProperty, value); }
        }

        public static readonly DependencyProperty ExecutingCountProperty = DependencyProperty.Register("ExecutingCount", typeof(double), typeof(ExecuteInfoPopup), null);
        public double ExecutingCount
        {
            get { return (double)GetValue(ExecutingCountProperty); }
            set { SetValue(ExecutingCountProperty, value); }
        }

        public static readonly DependencyProperty StopCountProperty = DependencyProperty.Register("StopCount", typeof(double), typeof(ExecuteInfoPopup), null);
        public double StopCount
        {
            get { return (double)GetValue(StopCountProperty); }
            set { SetValue(StopCountProperty, value); }
        }

        public static readonly DependencyProperty PreparingCountProperty = DependencyProperty.Register("PreparingCount", typeof(double), typeof(ExecuteInfoPopup), null);
        public double PreparingCount
        {
            get { return (double)GetValue(PreparingCountProperty); }
            set { SetValue(PreparingCountProperty, value); }
        }

        public static readonly DependencyProperty ChartSourceProperty = DependencyProperty.Register("ChartSource", typeof(List<StackedBarData>), typeof(ExecuteInfoPopup),
            new FrameworkPropertyMetadata(OnChartSourcChanged));

        public List<StackedBarData> ChartSource
        {
            get { return (List<StackedBarData>)GetValue(ChartSourceProperty); }
            set { SetValue(ChartSourceProperty, value); }
        }

        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(ExecuteInfoPopup), null);
        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public static readonly DependencyProperty ExecuteStateProperty = DependencyProperty.Register("ExecuteState", typeof(StrategyState), typeof(ExecuteInfoPopup), null);
        public StrategyState ExecuteState
        {
            get { return (StrategyState)GetValue(ExecuteStateProperty); }
            set { SetValue(ExecuteStateProperty, value); }
        }

        /// <summary>
        /// Change callback for ChartSource: it redraws OutputImage whenever a non-null
        /// List&lt;StackedBarData&gt; is assigned, and ignores null or any other type.
        /// </summary>
        static void OnChartSourcChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                return;
            List<StackedBarData> val = e.NewValue as List<StackedBarData>;
            if (val == null)
                return;
            (d as ExecuteInfoPopup).OutputImage = DrawChart(val);
        }

        /// <summary>
        /// Raised by ClosePopup and by ImportSource in the Finished case. The empty default handler
        /// means a subscriber list always exists, even with no outside subscribers.
        /// </summary>
        public event DargDownCloseEventHandler DargDownClose = delegate { };

        public ExecuteInfoPopup()
        {
            InitializeComponent();
            // Setting DataContext to the control itself lets the XAML bind straight to the
            // dependency properties declared above.
            DataContext = this;
        }

        /// <summary>
        /// A null source leaves every displayed value unchanged. A new block list is built on every
        /// call, so assigning it to ChartSource counts as a changed value and always redraws the
        /// chart.
        /// </summary>
        public void ImportSource(StrategySymbolState source, StrategyState state)
        {
            if (source == null)
                return;
            List<StackedBarData> _BarChart = new List<StackedBarData>();

            BrushConverter converter = new BrushConverter();
            int valueOfPreparing = 0;
            // In the Complete state all counters show zero. The chart then draws only one
            // unit-wide block in the error color, because the leading zero block is skipped by
            // DrawChart.
            if (state == StrategyState.Complete)
            {
                valueOfPreparing = 0;
                TotalCount = 0;
                ErrorCount = 0;
                StopCount = 0;
                ExecutingCount = 0;
                PreparingCount = 0;
                _BarChart.Add(new StackedBarData()
                {
                    BlockColor = Brushes.Transparent,
                    BlockValue = 0
                });
                if (state == StrategyState.Complete)
                {
                    _BarChart.Add(new StackedBarData()
                    {
                        BlockColor = (SolidColorBrush)converter.ConvertFromString("#ee4071"),
                        BlockValue = 1
                    });
                }
            }
            else
            {
                // The leading transparent block takes up whatever part of the total the four
                // listed counts do not cover. For example, total 10, stop 2, error 1, executing 4
                // and preparing 1 gives 10-2-1-4-1 = 2.
                valueOfPreparing = source.TotalCount - source.StopCount - source.ErrorCount - source.ExecutingCount - source.PreparingCount;
                TotalCount = source.TotalCount;
                ErrorCount = source.ErrorCount;
                StopCount = source.StopCount;
                ExecutingCount = source.ExecutingCount;
                PreparingCount = source.PreparingCount;
                // Block order sets the left-to-right layout: transparent offset, executing, error,
                // stop, then a transparent block for preparing.
                _BarChart.Add(new StackedBarData()
                {
                    BlockColor = Brushes.Transparent,
                    BlockValue = valueOfPreparing
                });
                _BarChart.Add(new StackedBarData()
                {
                    BlockColor = (SolidColorBrush)converter.ConvertFromString("#60b078"),
                    BlockValue = source.ExecutingCount
                });
                _BarChart.Add(new StackedBarData()
                {
                    BlockColor = (SolidColorBrush)converter.ConvertFromString("#ee4071"),
                    BlockValue = source.ErrorCount
                });
                _BarChart.Add(new StackedBarData()
                {
                    BlockColor = (SolidColorBrush)converter.ConvertFromString("#B3B3B3"),
                    BlockValue = source.StopCount
                });
                _BarChart.Add(new StackedBarData()
                {
                    BlockColor = Brushes.Transparent,
                    BlockValue = source.PreparingCount
                });
            }


            ChartSource = _BarChart;

            // In the Finished state the popup asks to be closed in two cases. One is when the
            // total and error counts are both zero. The other is when the total is nonzero and
            // every counted item is executing, for example total 5 with executing 5.
            if (state == StrategyState.Finished)
            {
                if (source.TotalCount == 0 && source.ErrorCount == 0
                    ||
                    source.TotalCount != 0 && source.TotalCount == source.ExecutingCount)
                {
                    DargDownClose?.Invoke(this, new EventArgs());
                }
            }

        }

        /// <summary>
        /// Blocks are laid side by side on one row of height 1, and each block's width equals its
        /// BlockValue. Zero-valued blocks are skipped, so they neither draw nor move the x
        /// position.
        /// </summary>
        static DrawingImage DrawChart(List<StackedBarData> source)
        {
            DrawingGroup dg = new DrawingGroup();

            double posX = 0;
            double posY = 0;

            foreach (StackedBarData sourceData in source)
            {
                if (sourceData.BlockValue == 0)
                    continue;

                dg.Children.Add(Drawing(sourceData, posX, posY));
                // The x position moves forward by the block's own value, so each block starts
                // where the previous one ended. Values 2, 4 and 1 give blocks starting at x = 0, 2
                // and 6.
                posX = posX + sourceData.BlockValue;
            }

            return new DrawingImage(dg);
        }

        /// <summary>
        /// A 1x1 rectangle filled with the block color is wrapped in a DrawingImage. The
        /// ImageDrawing then stretches it into the target rectangle at (xPoint, yPoint) with width
        /// BlockValue and height 1.
        /// </summary>
        static ImageDrawing Drawing(StackedBarData val, double xPoint, double yPoint)
        {
            xPoint = xPoint < 0 ? 0 : xPoint;
            yPoint = yPoint < 0 ? 0 : yPoint;
            // Negative values are clamped to zero because a WPF Rect throws an ArgumentException
            // when its width is negative.
            val.BlockValue = val.BlockValue < 0 ? 0 : val.BlockValue;
            RectangleGeometry rect = new RectangleGeometry(new Rect(0, 0, 1, 1));
            DrawingImage img = new DrawingImage(
                new GeometryDrawing(val.BlockColor, new Pen(Brushes.Transparent, 0), rect));
            return new ImageDrawing(img, new Rect(xPoint, yPoint, val.BlockValue, 1));
        }

        /// <summary>
        /// Click handler from the XAML. It asks whoever listens to DargDownClose to close the
        /// popup.
        /// </summary>
        void ClosePopup(object sender, RoutedEventArgs e)
        {
            DargDownClose?.Invoke(this, new EventArgs());
        }
    }
}
