/*
 * Attachable behaviour that marks the element's tunnelling PreviewMouseWheel as handled and raises
 * a new bubbling MouseWheel with the same device, timestamp and delta from the element itself, so
 * descendants never receive it.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CyleRix.Utility.XamlExtension
{
    public sealed class BubbleScrollEvent : Behavior<UIElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseWheel += AssociatedObject_PreviewMouseWheel;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseWheel -= AssociatedObject_PreviewMouseWheel;
            base.OnDetaching();
        }

        void AssociatedObject_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the preview handled stops the original wheel event from being processed
            // further down the route.
            e.Handled = true;
            var evt = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            evt.RoutedEvent = UIElement.MouseWheelEvent;
            AssociatedObject.RaiseEvent(evt);
        }
    }
}
