/*
 * Stops a closed ComboBox from consuming the mouse wheel and passes the wheel on to its parent
 * instead.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interactivity;

namespace CyleRix.Utility.XamlExtension
{
   public class ComboBoxIsNotScrollingItemsBehavior : Behavior<ComboBox>
    {
        protected override void OnAttached()
        {
            AssociatedObject.PreviewMouseWheel += ComboBox_PreviewMouseWheel;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseWheel -= ComboBox_PreviewMouseWheel;
        }

        private void ComboBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // While the drop-down is open the event is left untouched, so the open list can still
            // scroll.
            if (!AssociatedObject.IsDropDownOpen)
            {
                e.Handled = true;
                // The event is raised on the logical Parent, or on the visual parent when there is
                // no logical parent.
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) { RoutedEvent = UIElement.MouseWheelEvent, Source = sender };
                var parent = AssociatedObject.Parent as UIElement ?? VisualTreeHelper.GetParent(AssociatedObject) as UIElement;
                // With neither a logical nor a visual parent, the wheel is dropped, because the
                // preview has already been marked handled.
                if (parent != null)
                    parent.RaiseEvent(eventArg);
            }
        }
    }
}
