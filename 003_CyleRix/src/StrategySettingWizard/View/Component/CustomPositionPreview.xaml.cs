/*
 * Preview control whose column widths, list hit-testing and two tooltip texts are dependency
 * properties for its XAML to bind. The four width properties default to WidthDefaultValue, the
 * list is hit-testable by default, and both tooltips start as null. None of the registrations
 * passes a change callback, so the code-behind does no work when a value changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyleRix.StrategySettingWizard.View.Component
{
    public partial class CustomPositionPreview : UserControl
    {
        public CustomPositionPreview()
        {
            InitializeComponent();
        }

        public double NameWidth
        {
            get { return (double)GetValue(NameWidthProperty); }
            set { SetValue(NameWidthProperty, value); }
        }
        /// <summary>
        /// Backed by PositionProperty, which is registered under the name PositionWidth, so
        /// bindings must use that name.
        /// </summary>
        public double PositionWidth
        {
            get { return (double)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }
        /// <summary>
        /// Backed by PriceProperty, registered under the name PriceWidth.
        /// </summary>
        public double PriceWidth
        {
            get { return (double)GetValue(PriceProperty); }
            set { SetValue(PriceProperty, value); }
        }
        /// <summary>
        /// Backed by CreatePositionTimeProperty, registered under the name CreatePositionTimeWidth.
        /// </summary>
        public double CreatePositionTimeWidth
        {
            get { return (double)GetValue(CreatePositionTimeProperty); }
            set { SetValue(CreatePositionTimeProperty, value); }
        }
        public bool ListViewHitTestVisible
        {
            get { return (bool)GetValue(ListViewHitTestVisibleProperty); }
            set { SetValue(ListViewHitTestVisibleProperty, value); }
        }

        public string EditToolTip
        {
            get { return (string)GetValue(EditToolTipProperty); }
            set { SetValue(EditToolTipProperty, value); }
        }
        public string RefreshTooltip
        {
            get { return (string)GetValue(RefreshTooltipProperty); }
            set { SetValue(RefreshTooltipProperty, value); }
        }
        

        /// <summary>
        /// Declared above the registrations because static fields initialize in text order; placed
        /// below them, the width metadata would take 0 instead of -1.
        /// </summary>
        static double WidthDefaultValue = -1;

        public static readonly DependencyProperty NameWidthProperty =
            DependencyProperty.Register("NameWidth", typeof(double), typeof(CustomPositionPreview), new PropertyMetadata(WidthDefaultValue, null));

        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("PositionWidth", typeof(double), typeof(CustomPositionPreview), new PropertyMetadata(WidthDefaultValue, null));

        public static readonly DependencyProperty PriceProperty =
            DependencyProperty.Register("PriceWidth", typeof(double), typeof(CustomPositionPreview), new PropertyMetadata(WidthDefaultValue, null));

        public static readonly DependencyProperty CreatePositionTimeProperty =
            DependencyProperty.Register("CreatePositionTimeWidth", typeof(double), typeof(CustomPositionPreview), new PropertyMetadata(WidthDefaultValue, null));

        /// <summary>
        /// Defaults to true, so the list accepts input unless a binding turns it off.
        /// </summary>
        public static readonly DependencyProperty ListViewHitTestVisibleProperty =
            DependencyProperty.Register("ListViewHitTestVisible", typeof(bool), typeof(CustomPositionPreview), new PropertyMetadata(true));

        static string EditToolTipDefault = null;
        public static readonly DependencyProperty EditToolTipProperty =
            DependencyProperty.Register("EditToolTip", typeof(string), typeof(IconTextButton), new PropertyMetadata(EditToolTipDefault, null));


        static string RefreshTooltipDefault = null;
        /// <summary>
        /// Default comes from RefreshTooltipDefault, which is null, so the tooltip is empty until
        /// set.
        /// </summary>
        public static readonly DependencyProperty RefreshTooltipProperty =
            DependencyProperty.Register("RefreshTooltip", typeof(string), typeof(CustomPositionPreview), new PropertyMetadata(RefreshTooltipDefault, null));
    }
}
