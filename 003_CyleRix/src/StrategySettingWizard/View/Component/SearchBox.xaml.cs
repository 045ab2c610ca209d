/*
 * Search box control with a right text padding and a watermark text as dependency properties, plus
 * two helpers for its XAML. SearchKeyConverter turns key events into SearchBoxKey values for an
 * MvvmLight event-to-command binding and marks mapped keys handled. CaretToEndBehavior moves a
 * TextBox caret to the end whenever its ToExecute property changes to true.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;


using CyleRix.ViewModel;

namespace CyleRix.StrategySettingWizard.View.Component
{
    public partial class SearchBox : UserControl
    {
        public SearchBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Named MyPropertyProperty but registered as TextRightPadding; the default must be the
        /// double -1.0, since an int literal would fail the type check at registration.
        /// </summary>
        public static readonly DependencyProperty MyPropertyProperty =
            DependencyProperty.Register("TextRightPadding", typeof(double), typeof(SearchBox), new PropertyMetadata(-1.0));

        public double TextRightPadding
        {
            get { return (double)GetValue(MyPropertyProperty); }
            set { SetValue(MyPropertyProperty, value); }
        }

        static string WaterMarkDefaultValue = null;
        public static readonly DependencyProperty WaterMarkProperty =
            DependencyProperty.Register("WaterMark", typeof(string), typeof(SearchBox), new PropertyMetadata(WaterMarkDefaultValue));

        public string WaterMark
        {
            get { return (string)GetValue(WaterMarkProperty); }
            set { SetValue(WaterMarkProperty, value); }
        }
    }
}

namespace CyleRix.StrategySettingWizard.View.Component
{
    using GalaSoft.MvvmLight.Command;

    [ValueConversion(typeof(KeyEventArgs), typeof(SearchBoxKey))]
    public class SearchKeyConverter : IEventArgsConverter
    {
        static Dictionary<Key, SearchBoxKey> _dict;
        static Dictionary<Key, SearchBoxKey> Dict
        {
            get
            {
                // Built lazily on first access and then reused by every converter instance.
                return _dict ??
                    (_dict = new Dictionary<Key, SearchBoxKey>()
                    {
                        {Key.Up, SearchBoxKey.Up },
                        {Key.Down, SearchBoxKey.Down },
                        {Key.Return, SearchBoxKey.Enter },
                        {Key.Escape, SearchBoxKey.LostFocus },
                    });
            }
        }

        object IEventArgsConverter.Convert(object value, object parameter)
        {
            try
            {
                // A value that is not KeyEventArgs throws on this cast and lands in the catch;
                // there, as for unmapped keys, the result is Key.None, a Key rather than a
                // SearchBoxKey.
                var e = (KeyEventArgs)value;
                var key = e.Key;
                if (Dict.TryGetValue(key, out SearchBoxKey searchBoxKey))
                {
                    // Marking the event handled keeps the TextBox from also acting on these keys
                    // itself.
                    e.Handled = true;
                    return searchBoxKey;
                }
                else
                    return Key.None;
            }
            catch (Exception)
            {
                return Key.None;
            }
        }
    }
}

namespace CyleRix.StrategySettingWizard.View.Component
{
    using System.Windows.Interactivity;

    public class CaretToEndBehavior : Behavior<TextBox>
    {
        public bool ToExecute
        {
            get => (bool)GetValue(ToExecuteProperty);
            set => SetValue(ToExecuteProperty, value);
        }
        public static readonly DependencyProperty ToExecuteProperty =
            DependencyProperty.Register(nameof(ToExecute), typeof(bool), typeof(CaretToEndBehavior), new UIPropertyMetadata(false, PropertyChanged));

        /// <summary>
        /// Called only when ToExecute actually changes, to true or to false; MoveCaretToEnd ignores
        /// the change to false.
        /// </summary>
        private static void PropertyChanged(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            (dpo as CaretToEndBehavior).MoveCaretToEnd();
        }

        private void MoveCaretToEnd()
        {
            // int.MaxValue is past any text length, and the TextBox clamps it, so the caret lands
            // after the last character.
            if (ToExecute)
                AssociatedObject.CaretIndex = int.MaxValue;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
        }
    }
}
