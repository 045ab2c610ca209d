/*
 * Attached property RightPadding that forces a Control's Padding.Right to a given value. Setting
 * it applies the value at once, or on Loaded if the control is not yet loaded. It then hooks the
 * control's own Padding changes, so any later Padding assignment gets its right side reset.
 */
namespace CyleRix.Utility.XamlExtension
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    public class MarginPadding
    {
        public static void SetRightPadding(DependencyObject obj, double value)
        {
            obj.SetValue(RightPaddingProperty, value);
        }

        public static double GetRightPadding(DependencyObject obj)
        {
            return (double)obj.GetValue(RightPaddingProperty);
        }

        /// <summary>
        /// Only Control targets are handled; on other objects the value is stored but has no
        /// effect.
        /// </summary>
        private static void CallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Control)
            {
                var control = d as Control;
                System.Action toSet =
                    () =>
                    {
                        // Thickness is a struct, so the copy is edited and assigned back; only
                        // Right changes and the other sides keep their values.
                        Thickness padding = control.Padding;
                        padding.Right = GetRightPadding(control);
                        control.Padding = padding;
                    };

                // Before load the value is applied on Loaded; that handler stays attached and
                // reapplies the value on every later Loaded.
                if (control.IsLoaded)
                {
                    toSet();
                }
                else
                {
                    control.Loaded += (oo, ee) =>
                    {
                        toSet();
                    };
                }

                // Despite the variable name, this tracks the control's own Padding property.
                var parentChange = DependencyPropertyDescriptor.FromProperty(Control.PaddingProperty, typeof(Control));
                EventHandler handler = null;
                // This does not loop forever. With RightPadding 10, setting Padding to 1,2,3,4
                // fires this handler, which sets 1,2,10,4; that fires it once more, but the second
                // identical value raises no change.
                handler = (o, ee) =>
                {
                    var parent = o as Control;
                    Thickness padding = parent.Padding;
                    Tuple.Create(control.GetHashCode(), parent.GetHashCode());
                    toSet();
                };

                // A new handler is added on every change of RightPadding; it is released on unload
                // and added again on load.
                parentChange.AddValueChanged(control, handler);
                control.Unloaded += (o, ee) => parentChange.RemoveValueChanged(control, handler);
                control.Loaded += (o, ee) =>
                {
                    parentChange.RemoveValueChanged(control, handler);
                    parentChange.AddValueChanged(control, handler);
                };
            }
        }

        /// <summary>
        /// With the default of -1.0 the callback runs only once a value is actually set.
        /// </summary>
        public static readonly DependencyProperty RightPaddingProperty =
            DependencyProperty.RegisterAttached(
                "RightPadding",
                typeof(double),
                typeof(MarginPadding),
                new FrameworkPropertyMetadata(-1.0, FrameworkPropertyMetadataOptions.AffectsRender, CallBack));
    }
}
