/*
 * Bindable state of a strategy's signal light, its fill brush and hint text, kept as dependency
 * properties so a bound view redraws when either is set.
 */
using System.Windows;
using System.Windows.Media;

namespace BrideMex.Common
{
    public class StrategyStatusData: DependencyObject
    {
        /// <summary>
        /// 信號燈填充顏色
        /// </summary>
        public static readonly DependencyProperty LightFillProperty = 
            DependencyProperty.Register("LightFill", typeof(SolidColorBrush), typeof(StrategyStatusData));
        /// <summary>
        /// With no default metadata, LightFill reads null until set. As with any DependencyObject,
        /// read and write it on the thread that created the instance.
        /// </summary>
        public SolidColorBrush LightFill
        {
            get { return (SolidColorBrush)GetValue(LightFillProperty); }
            set { SetValue(LightFillProperty, value); }
        }

        /// <summary>
        /// 信號燈提示文字
        /// </summary>
        public static readonly DependencyProperty InfoTextProperty =
         DependencyProperty.Register("InfoText", typeof(string), typeof(StrategyStatusData));
        public string InfoText
        {
            get { return (string)GetValue(InfoTextProperty); }
            set { SetValue(InfoTextProperty, value); }
        }
    }
}
