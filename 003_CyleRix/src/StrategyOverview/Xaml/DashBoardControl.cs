/*
 * Defines two WPF dashboard controls. The first is an ItemsControl that carries a header text and
 * a header brush. The second is a plain Control that carries a number, a unit, a no-value flag and
 * a text brush. Every property is a dependency property, so XAML styles, templates and bindings
 * can set and read it. The two internal interfaces expose the same properties to code that should
 * not depend on the concrete control types.
 */
using System;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyleRix.StrategyOverview.Xaml
{
    internal interface IDashBoardGroup
    {
        string Header { get; set; }

        Brush HeaderBrush { get; set; }
    }

    /// <summary>
    /// Deriving from ItemsControl lets the group host child items, for example DashBoardItem
    /// instances, under its header.
    /// </summary>
    class DashBoardGroup : ItemsControl, IDashBoardGroup
    {
        /// <summary>
        /// This is a wrapper over HeaderProperty. WPF bindings and XAML call GetValue and SetValue
        /// directly, so logic added to this setter would not run for them.
        /// </summary>
        public String Header
        {
            get { return (String)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public Brush HeaderBrush
        {
            get { return (Brush)GetValue(HeaderBrushProperty); }
            set { SetValue(HeaderBrushProperty, value); }
        }

        /// <summary>
        /// Static fields initialize in textual order, so this field must stay above HeaderProperty.
        /// If it were moved below, Register would receive null instead of the empty string as the
        /// default.
        /// </summary>
        static String HeaderDefaultValue = "";
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(DashBoardGroup), new PropertyMetadata(HeaderDefaultValue));

        static Brush HeaderBrushDefaultValue = null;
        public static readonly DependencyProperty HeaderBrushProperty =
            DependencyProperty.Register("HeaderBrush", typeof(Brush), typeof(DashBoardGroup), new PropertyMetadata(HeaderBrushDefaultValue));
    }

    internal interface IDashBoardItem
    {

        string Number { get; set; }

        string Unit { get; set; }

        bool IsNoValue { get; set; }

        Brush TextForeground { get; set; }

    }

    class DashBoardItem : Control, IDashBoardItem
    {
        public String Number
        {
            get { return (String)GetValue(NumberProperty); }
            set { SetValue(NumberProperty, value); }
        }

        public String Unit
        {
            get { return (String)GetValue(UnitProperty); }
            set { SetValue(UnitProperty, value); }
        }

        public bool IsNoValue
        {
            // The unboxing cast cannot meet null, because the property is registered as bool with
            // a default of false.
            get { return (bool)GetValue(IsNoValueProperty); }
            set { SetValue(IsNoValueProperty, value); }
        }

        public Brush TextForeground
        {
            get { return (Brush)GetValue(TextForegroundProperty); }
            set { SetValue(TextForegroundProperty, value); }
        }

        static String NumberDefaultValue = default;
        public static readonly DependencyProperty NumberProperty =
            DependencyProperty.Register(nameof(Number), typeof(string), typeof(DashBoardItem), new PropertyMetadata(NumberDefaultValue));

        static String UnitDefaultValue = default;
        public static readonly DependencyProperty UnitProperty =
            DependencyProperty.Register(nameof(Unit), typeof(string), typeof(DashBoardItem), new PropertyMetadata(UnitDefaultValue));

        static bool IsNoValueDefaultValue = default;
        public static readonly DependencyProperty IsNoValueProperty =
            DependencyProperty.Register(nameof(IsNoValue), typeof(bool), typeof(DashBoardItem), new PropertyMetadata(IsNoValueDefaultValue));

        /// <summary>
        /// A null default leaves the foreground unset until a style, template or binding supplies a
        /// brush.
        /// </summary>
        static Brush TextForegroundDefaultValue = null;
        public static readonly DependencyProperty TextForegroundProperty =
            DependencyProperty.Register(nameof(TextForeground), typeof(Brush), typeof(DashBoardItem), new PropertyMetadata(TextForegroundDefaultValue));


    }
}
