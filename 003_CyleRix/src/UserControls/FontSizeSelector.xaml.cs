/*
 * Popup panel of three sliders that set the font size of the tree area, the font size of the
 * strategy area, and the panel ratio. At construction the sliders are positioned from values
 * stored in ViewSettingManager.ViewSetting, which XSFontInfoManager.Manager translates to slider
 * positions. The change handlers are attached only after that. Each later slider move is mapped
 * back to a level, with an invalid level replaced by a default, and the old and new levels are
 * pushed to the view setting as a change event. A button raises HidePopup so the host can close
 * the popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using CyleRix.Utility;
using CyleRix.ViewConfig;

namespace CyleRix.UserControls
{
    /// <summary>
    /// FontSizeSelector.xaml 的互動邏輯
    /// </summary>
    public partial class FontSizeSelector : UserControl
    {

        /// <summary>
        /// Initialized with an empty handler so the event is never null, even when nothing has
        /// subscribed.
        /// </summary>
        public event RoutedEventHandler HidePopup = (a, b) => { };
        /// <summary>
        /// Registered with null metadata, so the property reads 0.0 until a value is set.
        /// </summary>
        public static readonly DependencyProperty DefaultToolFontInfoProperty = DependencyProperty.Register("DefaultToolFontInfo", typeof(Double), typeof(FontSizeSelector), null);
        public FontSizeSelector()
        {
            InitializeComponent();
            InitUIElement();
            // Applying the inverse of the main window content decorator's layout transform cancels
            // that scaling here, e.g. a 1.25 zoom becomes 0.8, so the panel keeps its unscaled
            // size; the null check skips this when there is no decorator.
            this.Loaded += (async, b) =>
            {
                if (BrideMexMainWindow.Instance.uxContentDecorator != null)
                    this.LayoutTransform = BrideMexMainWindow.Instance.uxContentDecorator.LayoutTransform.Inverse as Transform;
            };
            // Binding to itself lets the XAML resolve DefaultToolFontInfo and other members of
            // this control.
            this.DataContext = this;
        }

        /// <summary>
        /// Slider values are assigned before the handlers are attached, so loading stored settings
        /// does not push change events back. Each handler is removed before it is added, so calling
        /// this more than once still leaves one subscription.
        /// </summary>
        public void InitUIElement()
        {
            this.TreeSlider.Value = GetFontInfoIndex(ConfigEnum.TreeFontSize);
            this.StratergySlider.Value = GetFontInfoIndex(ConfigEnum.StrategyFontSize);
            this.RatioSlider.Value = GetPanelSizeIndex(ConfigEnum.PanelRatio);

            this.TreeSlider.ValueChanged -= OnTreeFontInfoChanged;
            this.TreeSlider.ValueChanged += OnTreeFontInfoChanged;
            this.StratergySlider.ValueChanged -= OnStrategyAreaChanged;
            this.StratergySlider.ValueChanged += OnStrategyAreaChanged;
            this.RatioSlider.ValueChanged -= OnRatioSlider_Changed;
            this.RatioSlider.ValueChanged += OnRatioSlider_Changed;
        }

        /// <summary>
        /// The stored ratio text must be a RatioLevel member name; a missing or unknown name falls
        /// back to RatioLevel.Default. The manager's index is shifted by one to give the slider
        /// position, e.g. an index of 2 puts the slider at 3.
        /// </summary>
        private double GetPanelSizeIndex(ConfigEnum target)
        {
            var levelString = ViewSettingManager.ViewSetting.GetParameterValue(target);
            if (string.IsNullOrEmpty(levelString) || !Enum.IsDefined(typeof(RatioLevel), levelString))
                return XSFontInfoManager.Manager.GetIndexByPanelRatio(RatioLevel.Default) + 1;

            var currentLevel = (RatioLevel)Enum.Parse(typeof(RatioLevel), levelString);
            return XSFontInfoManager.Manager.GetIndexByPanelRatio(currentLevel) + 1;
        }

        private double GetToolFontInfoIndex(ConfigEnum target)
        {
            var levelString = ViewSettingManager.ViewSetting.GetParameterValue(target);
            if (string.IsNullOrEmpty(levelString) || !Enum.IsDefined(typeof(FontSizeLevel), levelString))
                return XSFontInfoManager.Manager.GetIndexByToolFontInfo(FontSizeLevel.Fontsize_Normal - 1) + 1;

            var currentLevel = (FontSizeLevel)Enum.Parse(typeof(FontSizeLevel), levelString);
            return XSFontInfoManager.Manager.GetIndexByToolFontInfo(currentLevel) + 1;
        }

        /// <summary>
        /// For a stored level, the parsed enum value is first shifted up one step and the manager's
        /// index is returned unchanged. A missing or unknown name instead uses the level just below
        /// Fontsize_Normal and adds one to the index.
        /// </summary>
        private double GetFontInfoIndex(ConfigEnum target)
        {
            var levelString = ViewSettingManager.ViewSetting.GetParameterValue(target);
            if (string.IsNullOrEmpty(levelString) || !Enum.IsDefined(typeof(FontSizeLevel), levelString))
                return XSFontInfoManager.Manager.GetIndexByXSFontInfo(FontSizeLevel.Fontsize_Normal - 1) + 1;

            var currentLevel = (FontSizeLevel)(((int)Enum.Parse(typeof(FontSizeLevel), levelString)) + 1);
            return XSFontInfoManager.Manager.GetIndexByXSFontInfo(currentLevel);
        }


        /// <summary>
        /// Convert.ToInt16 rounds the double slider value to the nearest integer, with halves going
        /// to even, before it is mapped to a ratio level. A position the manager reports as Invaid
        /// is sent as RatioLevel.Default, so listeners never receive that value.
        /// </summary>
        private void OnRatioSlider_Changed(object sender, RoutedPropertyChangedEventArgs<Double> e)
        {
            RatioLevel oldRatioLevel = XSFontInfoManager.Manager.GetPanelRatioType(Convert.ToInt16(e.OldValue));
            RatioLevel newRatioLevel = XSFontInfoManager.Manager.GetPanelRatioType(Convert.ToInt16(e.NewValue));

            oldRatioLevel = oldRatioLevel == RatioLevel.Invaid ? RatioLevel.Default : oldRatioLevel;
            newRatioLevel = newRatioLevel == RatioLevel.Invaid ? RatioLevel.Default : newRatioLevel;

            ViewSettingManager.ViewSetting.PushXSRatioChange(this, new XSRatioChangeEventArgs() { NewValue = newRatioLevel, OldValue = oldRatioLevel });

        }

        /// <summary>
        /// Uses the same mapping as the ratio handler but through the font-level table, with
        /// Fontsize_Normal as the fallback, and pushes the pair as a strategy-area font change.
        /// </summary>
        private void OnStrategyAreaChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
        {
            FontSizeLevel oldFontInfo = XSFontInfoManager.Manager.GetFontInfoType(Convert.ToInt16(e.OldValue));
            FontSizeLevel newFontInfo = XSFontInfoManager.Manager.GetFontInfoType(Convert.ToInt16(e.NewValue));

            oldFontInfo = oldFontInfo == FontSizeLevel.Invaid ? FontSizeLevel.Fontsize_Normal : oldFontInfo;
            newFontInfo = newFontInfo == FontSizeLevel.Invaid ? FontSizeLevel.Fontsize_Normal : newFontInfo;

            ViewSettingManager.ViewSetting.PushXSFontInfoChange(this, new XSFontInfoChangeEventArgs() { NewValue = newFontInfo, OldValue = oldFontInfo });
        }

        /// <summary>
        /// Differs from the strategy-area handler only in the push target: this one reports a tree
        /// font-size change.
        /// </summary>
        private void OnTreeFontInfoChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
        {
            FontSizeLevel oldFontInfo = XSFontInfoManager.Manager.GetFontInfoType(Convert.ToInt16(e.OldValue));
            FontSizeLevel newFontInfo = XSFontInfoManager.Manager.GetFontInfoType(Convert.ToInt16(e.NewValue));

            oldFontInfo = oldFontInfo == FontSizeLevel.Invaid ? FontSizeLevel.Fontsize_Normal : oldFontInfo;
            newFontInfo = newFontInfo == FontSizeLevel.Invaid ? FontSizeLevel.Fontsize_Normal : newFontInfo;

            ViewSettingManager.ViewSetting.PushXSTreeFontSizeChange(this, new XSFontInfoChangeEventArgs() { NewValue = newFontInfo, OldValue = oldFontInfo });
        }

        private void OnToolFontInfoChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
        {
            FontSizeLevel oldFontInfo = XSFontInfoManager.Manager.GetToolFontInfoType(Convert.ToInt16(e.OldValue));
            FontSizeLevel newFontInfo = XSFontInfoManager.Manager.GetToolFontInfoType(Convert.ToInt16(e.NewValue));

            oldFontInfo = oldFontInfo == FontSizeLevel.Invaid ? FontSizeLevel.Fontsize_Normal : oldFontInfo;
            newFontInfo = newFontInfo == FontSizeLevel.Invaid ? FontSizeLevel.Fontsize_Normal : newFontInfo;

            ViewSettingManager.ViewSetting.PushXSToolFontSizeChange(this, new XSFontInfoChangeEventArgs() { NewValue = newFontInfo, OldValue = oldFontInfo });
        }

        public double DefaultToolFontInfo
        {
            get { return (double)GetValue(DefaultToolFontInfoProperty); }
            set { SetValue(DefaultToolFontInfoProperty, value); }
        }

        /// <summary>
        /// Passes the button's sender and arguments on to HidePopup; the subscriber decides how the
        /// popup is hidden.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            HidePopup?.Invoke(sender, e);
        }
    }
}
