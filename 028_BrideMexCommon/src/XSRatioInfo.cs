/*
 * Bindable pairing of a ratio level with its numeric value, both held as dependency properties.
 * Unset, LevelValue reads 0.0 and LevelType reads the enum's zero value.
 */
using System.Windows;

namespace BrideMex.Common
{
    using BrideMex.Common.Enums;
    public class XSRatioInfo : DependencyObject
    {
        public static readonly DependencyProperty LevelTypeProperty = 
            DependencyProperty.Register("LevelType",typeof(RatioLevel),typeof(XSRatioInfo));

        public RatioLevel LevelType
        {
            get => (RatioLevel)GetValue(LevelTypeProperty);
            set => SetValue(LevelTypeProperty, value);
        }

        public static readonly DependencyProperty LevelValueProperty =
           DependencyProperty.Register("LevelValue", typeof(double), typeof(XSRatioInfo));

        /// <summary>
        /// Reads and writes go through the dependency property store, so they must run on the
        /// thread that created the object.
        /// </summary>
        public double LevelValue
        {
            get => (double)GetValue(LevelValueProperty);
            set => SetValue(LevelValueProperty, value);
        }
    }
}
