/*
 * Describes jump targets: a plain label that cannot be clicked, or a clickable entry tied to a
 * control and an action that focuses it. The utility builds such a focus action from a control.
 */
using System;
using System.Windows.Controls;

namespace CyleRix.StrategySettingWizard.Interface
{
    public class JumpPoint
    {
        public bool Clickable { get; private set; }
        public string DisplayName { get; private set; }
        public Control Control { get; private set; }
        public Action FocusOnFirstControl { get; private set; }

        public static JumpPoint CreateNonClickable(string name)
        {
            return new JumpPoint()
            {
                Clickable = false,
                DisplayName = name,
            };
        }

        /// <summary>
        /// A null focus action is replaced by a no-op, so FocusOnFirstControl can be invoked on any
        /// clickable point without a null check; non-clickable points leave Control and the action
        /// null.
        /// </summary>
        public static JumpPoint CreateClickable(string name, Control control, Action focusAction = null)
        {
            return new JumpPoint()
            {
                Clickable = true,
                DisplayName = name,
                Control = control,
                FocusOnFirstControl = focusAction ?? (()=> { })
            };

        }
    }

    public static class JumpPointUtility
    {
        public static Action FocusAction(Control control)
        {
            // The control is captured, and Focus runs only when the returned action is invoked.
            return () => control.Focus();
        }
    }
}
