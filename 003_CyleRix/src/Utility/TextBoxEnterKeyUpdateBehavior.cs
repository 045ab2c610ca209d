/*
 * Turns Enter in any element it is attached to into a move of keyboard focus to the next focusable
 * element, subscribing to KeyDown on attach and unsubscribing on detach.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CyleRix.Utility
{
    public class TextBoxEnterKeyUpdateBehavior :
         Behavior<UIElement>
    {
        //当行为包附加到目标（Behavior<T>.AssociatedObject不为空（null））之后，基类调用此方法（重写可在行为附加到对象之后执行操作）。
        protected override void OnAttached()
        {
            if (AssociatedObject != null)
            {
                //（重写可在行为附加到对象之后执行操作）
                base.OnAttached();
                AssociatedObject.KeyDown += AssociatedObject_KeyDown;
            }
        }

        //当即将将行为包与其目标分离并且Behavior<T>.AssociatedObject不为空（null）时，基类调用此方法（重写可在对象分离之前执行其他操作）。
        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                // Removing the handler keeps a detached behavior from still reacting to keys.
                AssociatedObject.KeyDown -= AssociatedObject_KeyDown;
                base.OnDetaching();
            }
        }

        private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
        {
            UIElement textBox = sender as UIElement;

            if (textBox != null)
            {
                if (e.Key == Key.Enter || e.Key == Key.Return)
                {
                    // Moving focus away from a TextBox also pushes bindings that update on lost
                    // focus, which is the TextBox default.
                    textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }
        }
    }
}
