/*
 * Two attached properties for WPF controls. IsFocused, when it becomes true, focuses the element
 * and selects its text if it is a TextBoxBase, waiting for Loaded if the element is not loaded
 * yet. SelectAllOnFocus adds or removes handlers that select all text in a text or password box on
 * focus. A mouse press on a control without keyboard focus is swallowed and turned into a focus
 * call. On IntegerUpDown and DoubleUpDown, a double click moves focus away and back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;

namespace CyleRix.Utility.XamlExtension
{
    /// <summary>
    /// Behaviors attached with WPF controls  
    /// Refer: https://stackoverflow.com/questions/8253522/select-all-on-click
    /// </summary>
    public static class FocusExtension
    {
        #region IsFocused

        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(FocusExtension), new UIPropertyMetadata(false, OnIsFocusedPropertyChanged));

        public static bool GetIsFocused(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedProperty, value);
        }

        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Throws InvalidCastException if the property is set on something that is not a
            // FrameworkElement.
            FrameworkElement uie = (FrameworkElement)d;
            // The callback runs only on a change, so the value must go back to false before
            // another true focuses the element again.
            if ((bool)(e.NewValue))
            {
                var select = new System.Action(() =>
                {
                    uie.Focus(); // Don't care about false values.
                    if (uie is TextBoxBase)
                    {
                        (uie as TextBoxBase).SelectAll();
                    }
                });

                if (uie.IsLoaded)
                {
                    select();
                }
                else
                {
                    // Declared as null first so the lambda can refer to itself and unhook after
                    // its first run.
                    RoutedEventHandler handler = null;
                    handler = (oo, ee) =>
                    {
                        select();
                        uie.Loaded -= handler;
                    };
                    uie.Loaded += handler;
                }
            }
        }

        #endregion

        #region SelectAllOnFocus

        private static bool SelectAllOnFocus = false;
        public static readonly DependencyProperty SelectAllOnFocusProperty =
            DependencyProperty.RegisterAttached("SelectAllOnFocus", typeof(bool), typeof(FocusExtension), new FrameworkPropertyMetadata(SelectAllOnFocus, OnSelectAllOnFocusChanged));

        public static bool GetSelectAllOnFocus(DependencyObject obj)
        {
            return (bool)obj.GetValue(SelectAllOnFocusProperty);
        }

        public static void SetSelectAllOnFocus(DependencyObject obj, bool value)
        {
            obj.SetValue(SelectAllOnFocusProperty, value);
        }

        private static void OnSelectAllOnFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Non-Control targets and non-bool values are ignored.
            var control = d as Control;
            if (control == null)
                return;

            if (!(e.NewValue is bool))
                return;

            Boolean isUpDownType = IsUpDownType(control);

            if ((bool)e.NewValue)
            {
                control.GotFocus += SelectAll;
                control.PreviewMouseDown += IgnoreMouseButton;

                if (isUpDownType)
                {
                    control.MouseDoubleClick += UpDownDoubleClick;
                }
            }
            else
            {
                control.GotFocus -= SelectAll;
                control.PreviewMouseDown -= IgnoreMouseButton;

                if (isUpDownType)
                {
                    control.MouseDoubleClick -= UpDownDoubleClick;
                }
            }
        }

        private static void SelectAll(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the element that actually received focus, so focus landing on an
            // inner text box of a composite control selects that inner box's text.
            var dependentElement = e.OriginalSource as FrameworkElement;
            if (dependentElement is TextBoxBase)
                (dependentElement as TextBoxBase).SelectAll();
            else if (dependentElement is PasswordBox)
                (dependentElement as PasswordBox).SelectAll();
        }

        private static Boolean IsUpDownType(object o)
        {
            return (o is IntegerUpDown || o is DoubleUpDown);
        }

        private static void UpDownDoubleClick(object sender, RoutedEventArgs e)
        {
            var control = sender as FrameworkElement;
            if (control == null)
            {
                return;
            }

            // Clearing keyboard focus first makes the following Focus call raise a new GotFocus,
            // which runs SelectAll again.
            Keyboard.ClearFocus();
            control.Focus();
        }

        private static void IgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            var control = sender as FrameworkElement;
            // Once focus is inside the control, mouse presses are left alone so clicking can place
            // the caret or drag a selection.
            if (control == null || control.IsKeyboardFocusWithin)
            {
                return;
            }

            // Marking the first press handled stops it from placing the caret and undoing the
            // selection made when focus arrives.
            e.Handled = true;
            control.Focus();
        }

        #endregion
    }
}
