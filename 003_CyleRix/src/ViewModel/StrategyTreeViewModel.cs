/*
 * Carries the XSFontInfo for the strategy tree as a dependency property, so it can be bound and
 * receive change notifications from WPF.
 */
using System.Windows;
using BrideMex.Common;

namespace CyleRix.ViewModel
{
    public class StrategyTreeViewModel : DependencyObject
    {
        #region Dependency Propeties
        /// <summary>
        /// No default value is registered, so FontInfo is null until it is set.
        /// </summary>
        public static readonly DependencyProperty FontInfoProperty = DependencyProperty.Register(nameof(FontInfo), typeof(XSFontInfo), typeof(StrategyTreeViewModel));

        public XSFontInfo FontInfo
        {
            get { return (XSFontInfo)GetValue(FontInfoProperty); }
            set { SetValue(FontInfoProperty, value); }
        }

        #endregion
    }
}
