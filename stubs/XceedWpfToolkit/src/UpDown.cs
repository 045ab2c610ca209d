// Stand-in for the Extended WPF Toolkit's IntegerUpDown and DoubleUpDown: a text box holding a
// number kept within Minimum..Maximum; the Up/Down keys and the mouse wheel step it by Increment.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// In this stub the control is itself a TextBox with no spinner buttons, unlike the toolkit,
    /// whose up/down controls wrap a text box and a ButtonSpinner in their template.
    /// </summary>
    public abstract class CommonNumericUpDown<T> : TextBox where T : struct, IComparable<T>
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(T?), typeof(CommonNumericUpDown<T>),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((CommonNumericUpDown<T>)d).ShowValue()));
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(nameof(Minimum), typeof(T), typeof(CommonNumericUpDown<T>));
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(nameof(Maximum), typeof(T), typeof(CommonNumericUpDown<T>));
        public static readonly DependencyProperty IncrementProperty =
            DependencyProperty.Register(nameof(Increment), typeof(T), typeof(CommonNumericUpDown<T>));

        private bool _updating;

        protected CommonNumericUpDown(T minimum, T maximum, T increment)
        {
            Minimum = minimum;
            Maximum = maximum;
            Increment = increment;
            LostFocus += (s, e) => ShowValue();
        }

        public T? Value
        {
            get { return (T?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public T Minimum
        {
            get { return (T)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public T Maximum
        {
            get { return (T)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public T Increment
        {
            get { return (T)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        protected abstract bool TryParse(string text, out T value);
        protected abstract T Add(T value, T step, int sign);

        private T Clamp(T value)
        {
            if (value.CompareTo(Minimum) < 0) return Minimum;
            if (value.CompareTo(Maximum) > 0) return Maximum;
            return value;
        }

        private void ShowValue()
        {
            if (_updating)
            {
                return;
            }
            _updating = true;
            Text = Value.HasValue ? Convert.ToString(Value.Value, CultureInfo.CurrentCulture) : string.Empty;
            _updating = false;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (_updating)
            {
                return;
            }
            _updating = true;
            if (string.IsNullOrWhiteSpace(Text))
            {
                Value = null;
            }
            else if (TryParse(Text, out T parsed))
            {
                Value = Clamp(parsed);
            }
            _updating = false;
        }

        private void Step(int sign)
        {
            Value = Clamp(Add(Value ?? Minimum, Increment, sign));
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Up) { Step(1); e.Handled = true; }
            else if (e.Key == Key.Down) { Step(-1); e.Handled = true; }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (IsKeyboardFocusWithin)
            {
                Step(e.Delta > 0 ? 1 : -1);
                e.Handled = true;
            }
        }
    }

    public class IntegerUpDown : CommonNumericUpDown<int>
    {
        public IntegerUpDown() : base(int.MinValue, int.MaxValue, 1) { }

        protected override bool TryParse(string text, out int value)
        {
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value);
        }

        protected override int Add(int value, int step, int sign)
        {
            long result = (long)value + (long)step * sign;
            return (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, result));
        }
    }

    public class DoubleUpDown : CommonNumericUpDown<double>
    {
        public DoubleUpDown() : base(double.MinValue, double.MaxValue, 1) { }

        protected override bool TryParse(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
        }

        protected override double Add(double value, double step, int sign)
        {
            return value + step * sign;
        }
    }
}
