// Stand-in for the Extended WPF Toolkit's WatermarkTextBox: a text box that shows a grey hint
// while it is empty.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    public class WatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register(nameof(Watermark), typeof(object), typeof(WatermarkTextBox), new PropertyMetadata(null, (d, e) => ((WatermarkTextBox)d).UpdateHint()));

        private Brush _foreground;
        private bool _showingHint;

        public WatermarkTextBox()
        {
            GotFocus += (s, e) => UpdateHint();
            LostFocus += (s, e) => UpdateHint();
        }

        public object Watermark
        {
            get { return GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        /// <summary>
        /// The text without the hint.
        /// </summary>
        public new string Text
        {
            get { return _showingHint ? string.Empty : base.Text; }
            set { base.Text = value; UpdateHint(); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (_showingHint)
            {
                return;
            }
            base.OnTextChanged(e);
        }

        private void UpdateHint()
        {
            bool show = !IsKeyboardFocused && string.IsNullOrEmpty(_showingHint ? string.Empty : base.Text) && Watermark != null;
            if (show == _showingHint)
            {
                return;
            }
            if (show)
            {
                _foreground = Foreground;
                _showingHint = true;
                Foreground = Brushes.Gray;
                // Unlike the toolkit, which draws the watermark in its template, this stub writes
                // it into TextProperty itself.
                base.Text = Watermark.ToString();
            }
            else
            {
                base.Text = string.Empty;
                _showingHint = false;
                Foreground = _foreground ?? Foreground;
            }
        }
    }
}
