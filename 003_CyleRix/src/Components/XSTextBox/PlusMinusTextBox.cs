/*
 * Integer spinner text box that shows Value with an explicit sign and keeps it between Minimum and
 * Maximum. Value changes, button clicks, Enter, focus loss, loading and limit changes all go
 * through Update, which clamps Value, rewrites the text and sets which buttons are enabled.
 * Clamping assigns Value, which fires the Value callback and calls Update again, so _isReentrant
 * stops that recursion. _toUpdate holds Update off while a click changes Value, and
 * _changeSourceFromValue tells AdjustValue to clamp the assigned Value instead of parsing the
 * text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyleRix.Components.XSTextBox
{
    public class PlusMinusTextBox : XSBasicTextBox
    {
        #region DependencyProperty

        /// <summary>
        /// Both limits default to 0, so until they are set every value is clamped to 0.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(int), typeof(PlusMinusTextBox), new PropertyMetadata(0));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(int), typeof(PlusMinusTextBox), new PropertyMetadata(0));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value),
            typeof(int),
            typeof(PlusMinusTextBox),// 绑定元素
            new PropertyMetadata(0, (o, e) =>
            {
                var item = o as PlusMinusTextBox;
                if (o == null)
                {
                    return;
                }
                item.Value = (int)e.NewValue;
                // While set, AdjustValue clamps the Value that was just assigned from outside
                // instead of parsing the text.
                item._changeSourceFromValue = true;
                // Runs the usual clamp-and-display pass on the newly assigned value.
                item.Update();
                item._changeSourceFromValue = false;
            })
            );

        public int Maximum
        {
            get { return (int)GetValue(MaximumProperty); }
            set
            {
                SetValue(MaximumProperty, value);
                // Assigning a limit through this property re-clamps Value and refreshes the text
                // and buttons.
                Update();
            }
        }
        public int Minimum
        {
            get { return (int)GetValue(MinimumProperty); }
            set
            {
                SetValue(MinimumProperty, value);
                Update();
            }
        }
        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        #endregion
        /// <summary>
        /// False only while DoNotUpdate runs an action, so Value changes made inside it skip
        /// Update.
        /// </summary>
        private bool _toUpdate = true;
        private System.Windows.Controls.Button _plus, _minus;
        private bool _isReentrant;
        private bool _changeSourceFromValue;

        public PlusMinusTextBox()
        {
            _minus = AddRightButton(XSTextBoxIcon.Minus);
            _plus = AddRightButton(XSTextBoxIcon.Plus);
            // Both buttons are 28 px square.
            _minus.Width = _minus.Height = _plus.Width = _plus.Height = 28;
            _minus.Click += Minus_Click;
            _plus.Click += Plus_Click;
            this.LostFocus += PlusMinusTextBox_LostFocus;
            this.KeyUp += PlusMinusTextBox_KeyUp;
            // Clicking into the box selects all of its text.
            this.GotMouseCapture += PlusMinusTextBox_GotMouseCapture;
            this.Loaded += (o, e) => { Update(); };
        }

        private void PlusMinusTextBox_GotMouseCapture(object sender, MouseEventArgs e)
        {
            SelectAll();
        }
        private void DoNotUpdate(Action action)
        {
            if(action == null)
            {
                return;
            }
            _toUpdate = false;
            action.Invoke();
            _toUpdate = true;
        }
        #region 事件

        private void Minus_Click(object sender, RoutedEventArgs e)
        {
            // Update is held off while Value changes, then ShowText writes the new number and
            // Update parses and clamps it. Example: Value 5, Maximum 5, plus clicked → Value 6,
            // text "+6", Update clamps it to 5, shows "+5" and disables plus.
            DoNotUpdate(() => { Value -= 1; });
            ShowText();
            Update();
        }

        private void Plus_Click(object sender, RoutedEventArgs e)
        {
            DoNotUpdate(() =>{ Value += 1; });
            ShowText();
            Update();
        }
        private void PlusMinusTextBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter commits typed text the same way leaving the box does.
                Update();
            }

        }
        private void PlusMinusTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            Update();
        }
        #endregion

        #region 方法
        /// <summary>
        /// 更新事件
        /// </summary>
        private void Update()
        {
            if (_isReentrant || !_toUpdate)
            {
                return;
            }
            _isReentrant = true;
            AdjustValue();
            ShowText();
            EnableButton();
            _isReentrant = false;
        }


        /// <summary>
        /// 显示文字
        /// </summary>
        private void ShowText()
        {
            // Positive values get a "+" prefix; int.TryParse accepts a leading sign, so the text
            // still parses back.
            if (Value > 0)
            {
                Text = $"+{Value}";
            }
            else if (Value < 0)
            {
                Text = $"{Value}";
            }
            else
            {
                Text = $"0";
            }
        }
        /// <summary>
        /// 调整数值
        /// </summary>
        /// <returns></returns>
        private bool AdjustValue()
        {
            int result = Value;
            // When called from the Value callback, result keeps the current Value and the text is
            // not parsed. Text that does not parse returns false and leaves Value alone, and
            // ShowText then replaces that text with Value.
            if (_changeSourceFromValue || int.TryParse(Text, out result))
            {
                if (result > Maximum)
                {
                    Value = Maximum;
                }
                else if (result < Minimum)
                {
                    Value = Minimum;
                }
                else if (!_changeSourceFromValue)
                {
                    Value = result;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// 禁用按钮
        /// </summary>
        private void EnableButton()
        {
            // At or above Maximum plus is disabled, and at or below Minimum minus is disabled; if
            // the limits are equal the first branch wins and minus stays enabled. Text that does
            // not parse leaves the buttons as they are.
            if (int.TryParse(Text, out int result))
            {
                if (result >= Maximum)
                {
                    _plus.IsEnabled = false;
                    _minus.IsEnabled = true;
                    this.SelectAll();
                }
                else if (result <= Minimum)
                {
                    _minus.IsEnabled = false;
                    _plus.IsEnabled = true;
                    this.SelectAll ();
                }
                else
                {
                    _plus.IsEnabled = true;
                    _minus.IsEnabled = true;
                }
            }
        }
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // Any edit re-enables both buttons until the next Update works them out again.
            _plus.IsEnabled = true;
            _minus.IsEnabled = true;
        }

        #endregion
    }
}
