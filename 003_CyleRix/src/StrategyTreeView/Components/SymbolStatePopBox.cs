/*
 * Drop-down box: a button toggles IsDropDownOpen, and a popup is placed by a custom callback that
 * slides it left so it stays inside the hosting window. When the template is applied, the parts
 * are looked up, the click is hooked, the placement callback is installed and the window events
 * are registered. Moving or resizing the window nudges the popup offset to force placement again.
 * Closing a non-main tab window, or a DPI change on the main window, closes the box, and content
 * implementing IPopupBoxContent can close it through its DargDownClose event.
 */
using System.Reflection.Emit;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using CyleRix.Components;
using CyleRix.Components.Interface;
using CyleRix.StrategyTreeView.Interface;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System;

namespace CyleRix.StrategyTreeView.Components
{
    [TemplatePart(Name = "ToggleButton", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "Popup", Type = typeof(PopupNonTopmost))]
    public class SymbolStatePopBox : ContentControl
    {
        /// <summary>
        /// Window hosting the button, found in RegEvent and cleared when a non-main tab window
        /// closes.
        /// </summary>
        private Window _win;
        private Button _button;
        private PopupNonTopmost _popupBox;
        /// <summary>
        /// When true, the next placement measures the room to the right of the control again;
        /// otherwise the cached _leftDistanceWidth is reused.
        /// </summary>
        private bool _isReLeftDistanceWidth = false;
        private double _leftDistanceWidth;
        public SymbolStatePopBox()
        {
            // Makes the control take its template from the theme style keyed by this type.
            DefaultStyleKey = typeof(SymbolStatePopBox);
            Initialize();
        }

        private void Initialize()
        {

        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            FindTemplateControl();
        }

        private void FindTemplateControl()
        {
            // Only a part named "Button" gets the click hook; if the template has none, clicking
            // cannot toggle the box.
            _button = this.GetTemplateChild("Button") as Button;
            if (_button != null)
            {
                _button.Click += OnButtonClick;
            }

            _popupBox = this.GetTemplateChild("Popup") as PopupNonTopmost;
            // The placement and the window and DPI events are only set up once the popup part
            // exists.
            if (_popupBox != null)
            {
                //设置popbox的偏移位置，只为Popup的偏移，mask在上面或下面都不影响Popup
                _popupBox.CustomPopupPlacementCallback = placePopup;
                RegEvent();
            }
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            // Set before toggling so that opening places the popup with freshly measured room.
            _isReLeftDistanceWidth = true;
            IsDropDownOpen = !IsDropDownOpen;
        }

        /*
         * 设置popbox的偏移位置，关键设置placePopup.horizontalOffset参数，只为Popup的偏移，mask在上面或下面都不影响Popup
         * 1设置popbox右边距离窗口20个像素是完美方案，该方案的结果是popbox展示的位置一定在窗口内、但不一定会右边离窗口20个像素(当按钮没离窗口最左边20个像素)
         * 2如果不左滑popbox，设置popbox右边距离窗口20个像素是完美方案，该方案的结果是会导致popbox完全超出按钮最右边的位置(当按钮距离窗口最左边20个像素)
         * 
         * @summary 所以最后的方案是：设置popbox右边距离窗口20个像素是完美方案，为了保证popbox在窗口内，设置popbox最多滑动到距离窗口最左边75%的位置，也就是窗口右边显示25%
         */
        public CustomPopupPlacement[] placePopup(Size popupSize, Size targetSize, Point offset)
        {
            // Example: window ActualWidth 1000 and control at X 600 give _leftDistanceWidth
            // (1000-600)*0.75 = 300; popup width 500 and target width 100 give rightEndOffset
            // 500-100-300 = 100, so horizontalOffset is -100 and the popup shifts 100 to the left.
            // With popup width 350 the result is -50, so the offset stays 0.
            double horizontalOffset = 0;
            //==================================业务逻辑(左滑popbox)===================================================
            //只有在wrapbox的点击按钮时才会左滑，在MainWindowView里多处有设置自己的popbox，这些popbox不会触发最大滑动逻辑
            if (this.BoxContent != null && this.BoxContent is FrameworkElement)
            {
                double popboxWidth = popupSize.Width;
                double mysqlButtonWidth = targetSize.Width;
                if (_isReLeftDistanceWidth && _win != null)
                {
                    // Position of this control's top-left corner in window coordinates, so the
                    // room to its right is the window width minus X.
                    Point buttonPoint = this.TranslatePoint(new Point(), _win);
                    _leftDistanceWidth = (_win.ActualWidth - buttonPoint.X) * 0.75;
                    _isReLeftDistanceWidth = false;
                }
                // How far the popup would reach past the allowed width measured from the target's
                // left edge; only a positive value moves it left.
                double rightEndOffset = popboxWidth - mysqlButtonWidth - _leftDistanceWidth;
                horizontalOffset = rightEndOffset > 0 ? (0 - rightEndOffset) : 0;

            }

            //==================================业务逻辑===================================================
            var myPlacement = new CustomPopupPlacement(new Point(horizontalOffset, this.ActualHeight), PopupPrimaryAxis.Vertical);
            var myPlacement2 = new CustomPopupPlacement(new Point(10, 20), PopupPrimaryAxis.Horizontal);
            return new CustomPopupPlacement[] { myPlacement, myPlacement2 };
        }

        ///<summary>
        ///the ExecuteStateSetting is closed when other window dpichanged
        /// </summary>
        private void RegEvent()
        {
            // The box closes when the main window's DPI scale changes.
            BrideMexMainWindow.Instance.DpiScaleChanged += DpiScaleChanged;
            //解决同一个事情，重复注册2次，造成popupbox打开2次的BUG
            if (_win != null)
            {
                // Removes the handlers from the previously stored window before looking up the
                // current one.
                _win.LocationChanged -= OnWinLocationChanged;
                _win.SizeChanged -= OnWinSizeChanged;
                _win.Closing -= _win_Closing;
            }

            // The window is found from the button; it is null when the button is not yet in a
            // window, and then no window events are hooked.
            _win = Window.GetWindow(_button);
            if (_win != null)
            {
                //设置popbox的偏移位置，只为Popup的偏移，mask在上面或下面都不影响Popup      
                _win.LocationChanged += OnWinLocationChanged;
                _win.SizeChanged += OnWinSizeChanged;
                _win.Closing += _win_Closing;
            }
        }


        private void _win_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only a closing ITabWindow that is not the main window closes the box and unhooks;
            // for the main window or any other window type the handlers stay.
            var win = sender as ITabWindow;
            if ((win == null) || win.IsMainWindow)
                return;
            if (_button == null)
                return;
            //当窗口关闭或最小化时，必须关闭IsDropDownOpen，否则会显示鼠标混乱。
            IsDropDownOpen = false;
            //磁吸右侧边缘后，再抓其他窗口会出现了循环递归、hungup的现象，所以必须把窗口事件取消，  
            _win.LocationChanged -= OnWinLocationChanged;
            _win.SizeChanged -= OnWinSizeChanged;
            _win.Closing -= _win_Closing;
            // With _win null, later placements skip measuring and reuse the last cached width
            // until RegEvent runs again.
            _win = null;
        }

        private void OnWinSizeChanged(object sender, SizeChangedEventArgs e)
        {
            PopBoxLocationChange();
        }

        private void OnWinLocationChanged(object sender, EventArgs e)
        {
            PopBoxLocationChange();
        }
        public void PopBoxLocationChange()
        {
            // Changing the offset by one and back makes the popup place itself again, which
            // re-runs placePopup against the new window position or size.
            var tempInt = _popupBox.HorizontalOffset;
            _popupBox.HorizontalOffset = tempInt + 1;
            _popupBox.HorizontalOffset = tempInt;
        }


        public void DpiChanged()
        {
            // Asks for a fresh measurement and then forces a new placement, so the slide is
            // recomputed after scaling.
            _isReLeftDistanceWidth = true;
            PopBoxLocationChange();
        }

        private void DpiScaleChanged(object sender, CyleRix.Components.XSWindow.DpiScaleChangedEventArgs e)
        {
            IsDropDownOpen = false;
        }

        public static readonly DependencyProperty BoxContentProperty
             = DependencyProperty.Register("BoxContent", typeof(object), typeof(SymbolStatePopBox),
                 new FrameworkPropertyMetadata(OnBoxContentChanged));

        public static readonly DependencyProperty IsDropDownOpenProperty
            = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(SymbolStatePopBox), new PropertyMetadata(null));

        /// <summary>
        /// when drag down close box
        /// </summary>
        private static void OnBoxContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Closes the owning box when the content raises DargDownClose.
            DargDownCloseEventHandler handler = (sender, arg) =>
            {
                SymbolStatePopBox setting = d as SymbolStatePopBox;
                if (d != null)
                    setting.IsDropDownOpen = false;
            };
            // Content that does not implement IPopupBoxContent is ignored both when it is removed
            // and when it is assigned.
            if (e.OldValue != null)
            {
                var parentTabContent = e.OldValue as IPopupBoxContent;
                if (parentTabContent != null)
                    parentTabContent.DargDownClose -= handler;
            }
            if (e.NewValue != null)
            {
                var childTabContent = e.NewValue as IPopupBoxContent;
                if (childTabContent != null)
                    childTabContent.DargDownClose += handler;
            }
        }

        public object BoxContent
        {
            get { return GetValue(BoxContentProperty); }
            set { SetValue(BoxContentProperty, value); }
        }

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        public static readonly DependencyProperty ExecuteStateProperty
             = DependencyProperty.Register("ExecuteState", typeof(StrategyState), typeof(SymbolStatePopBox), new PropertyMetadata(null));

        public StrategyState ExecuteState
        {
            get { return (StrategyState)GetValue(ExecuteStateProperty); }
            set { SetValue(ExecuteStateProperty, value); }
        }
    }
}
