/*
 * Dialog content for creating or editing the trading schedule of one strategy, with a preset
 * period selector, start and end time boxes, and two check boxes. The string-ID constructor builds
 * a fresh setting with defaults and switches the layout to add mode. The setting constructor edits
 * an existing setting and uses add mode only when that setting is disabled. The preset combo and
 * the time boxes keep each other in step: picking a preset fills the times, and typing a time
 * moves the combo to the custom entry. Confirm writes the edited values into the same setting
 * object and saves it through the schedule manager; Delete disables it after a confirmation
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrideMex.Common.Enums;
using CyleRix.Components.MessageBox;
using JalriLia;

namespace CyleRix.UserControls
{
    /// <summary>
    /// ScheduleSetting.xaml 的互動邏輯
    /// </summary>
    public partial class ScheduleSetting : UserControl
    {
        /// <summary>
        /// Preset period labels from the UI setting, used as combo items; the combo index also
        /// serves as the SchedulePeriod value.
        /// </summary>
        private List<string> _defaultTimePeriod;
        /// <summary>
        /// Last accepted start and end times in HH:mm form; a rejected edit reverts to these
        /// values.
        /// </summary>
        private string _startTime;
        private string _endTime;
        /// <summary>
        /// The setting being edited. Init stores the reference, and ConfirmButton_Click writes back
        /// into this same object before saving it.
        /// </summary>
        private StrategyScheduleSetting _strategyScheduleSetting;
        private ScheduleUISetting _scheduleUISetting;

        public ScheduleSetting(string strategyID)
        {
            _scheduleUISetting = new ScheduleUISetting();
            _scheduleUISetting.InitDefaultPeriod();

            // Default Period判斷如果是期貨，就選15:00之後
            SchedulePeriod schedulePeriod = SchedulePeriod.Day;
            var strategy = JalriLia.JalriLia.Instance.GetClonedStrategy(strategyID);
            // Only a FUTURE account changes the default period; any other account keeps
            // SchedulePeriod.Day.
            if (strategy.TradeParameter.Account.AccountType == TradeAccountType.FUTURE)
            {
                schedulePeriod = SchedulePeriod.AfterClose;
            }

            string defaultStart, defaultEnd;
            _scheduleUISetting.GetPeriodTime(schedulePeriod, out defaultStart, out defaultEnd);

            // A new schedule starts enabled, with trade deletion on and the check-position prompt
            // off, which Init displays as a checked check-position box.
            StrategyScheduleSetting setting = new StrategyScheduleSetting
            {
                StrategyID = strategyID,
                DefaultPeriod = schedulePeriod,
                StartTime = defaultStart,
                EndTime = defaultEnd,
                ShowCheckPosition = false,
                Enable = true,
                DeleteTrade = true
            };

            Init(setting);
            AdjustLayout();
        }

        public ScheduleSetting(StrategyScheduleSetting strategyScheduleSetting)
        {
            _scheduleUISetting = new ScheduleUISetting();
            _scheduleUISetting.InitDefaultPeriod();

            Init(strategyScheduleSetting);

            // A disabled setting is shown like a new one, with the add layout, because confirming
            // sets Enable back to true.
            if (!strategyScheduleSetting.Enable)
                AdjustLayout();
        }

        /// <summary>
        /// InitializeComponent runs here rather than in the constructors, so the named controls are
        /// touched only after Init. The stored times are written after the combo index, so the
        /// boxes end up showing them even if the selection handler fills in preset times first. The
        /// text-changed handlers are attached last, so loading these values does not move the combo
        /// to the custom entry.
        /// </summary>
        private void Init(StrategyScheduleSetting strategyScheduleSetting)
        {
            InitializeComponent();
            this.DataContext = this;

            _strategyScheduleSetting = strategyScheduleSetting;

            // init
            _scheduleUISetting.GetDefaultPeriod(out _defaultTimePeriod);
            DefaultPeriodComboBox.ItemsSource = _defaultTimePeriod;

            string strategyName = JalriLia.JalriLia.Instance.GetStrategyName(strategyScheduleSetting.StrategyID);
            uxStrategyNameTextBlock.Text = strategyName;

            DefaultPeriodComboBox.SelectedIndex = (int)strategyScheduleSetting.DefaultPeriod;
            _startTime = StartTimeTextBox.Text = strategyScheduleSetting.StartTime;
            _endTime = EndTimeTextBox.Text = strategyScheduleSetting.EndTime;
            // The check box shows the inverse of ShowCheckPosition; ConfirmButton_Click inverts it
            // back when saving.
            CheckPositionCheckBox.IsChecked = !strategyScheduleSetting.ShowCheckPosition;
            DeleteTradeCheckBox.IsChecked = strategyScheduleSetting.DeleteTrade;

            StartTimeTextBox.TextChanged += TimeTextBox_TextChanged;
            EndTimeTextBox.TextChanged += TimeTextBox_TextChanged;
        }

        /// <summary>
        /// Add mode: hides Delete, docks Cancel to the left, and relabels Confirm as add.
        /// </summary>
        private void AdjustLayout()
        {
            DeleteButton.Visibility = Visibility.Collapsed;
            DockPanel.SetDock(CancelButton, Dock.Left);
            ConfirmButton.Content = "新增";
        }

        /// <summary>
        /// Accepts one- or two-digit hours and minutes, e.g. "9:5" is normalized to "09:05". Text
        /// equal to the current start or end time returns false, so an unchanged value, or a start
        /// typed equal to the end time, makes the caller restore the previous value. With start
        /// "09:00" and end "13:30", typing "13:30" into start is rejected and the box returns to
        /// "09:00".
        /// </summary>
        private bool IsTextAllowed(string text, out string newText)
        {
            // .Net wpf 原生的TimePicker寫起來搞人心態，只好自己根據格式來判斷
            newText = "";

            DateTime dateTime;
            var culter = new CultureInfo("en-US");
            string[] formats = { @"HH:mm", @"H:mm", @"HH:m", @"H:m" };
            if (!DateTime.TryParseExact(text, formats, culter, DateTimeStyles.None, out dateTime))
                return false;

            
            newText = dateTime.Hour.ToString().PadLeft(2, '0') + ":" + dateTime.Minute.ToString().PadLeft(2, '0');
            if (newText.Equals(_startTime) || newText.Equals(_endTime))
                return false;

            return true;
        }

        /// <summary>
        /// Captures the text on entry so LostFocus can restore it if the edit is rejected.
        /// </summary>
        private void StartTimeTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            _startTime = StartTimeTextBox.Text;
        }

        /// <summary>
        /// Writes back either the normalized text or the saved value, so the box never keeps
        /// unparseable text after it loses focus.
        /// </summary>
        private void StartTimeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var str = "";
            if (IsTextAllowed(StartTimeTextBox.Text, out str))
                StartTimeTextBox.Text = _startTime = str;
            else
                StartTimeTextBox.Text = _startTime;
        }

        private void StartTimeTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Return moves focus to the next control, which raises LostFocus and so runs the same
            // validation as tabbing away.
            if (e.Key == Key.Return)
            {
                var elementWithFocus = Keyboard.FocusedElement as UIElement;
                TraversalRequest focusNavigationDirection = new TraversalRequest(FocusNavigationDirection.Next);
                elementWithFocus.MoveFocus(focusNavigationDirection);
                return;
            }
        }

        private void EndTimeTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            _endTime = EndTimeTextBox.Text;
        }

        private void EndTimeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var str = "";
            if (IsTextAllowed(EndTimeTextBox.Text, out str))
                EndTimeTextBox.Text = _endTime = str;
            else
                EndTimeTextBox.Text = _endTime;
        }

        private void EndTimeTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var elementWithFocus = Keyboard.FocusedElement as UIElement;
                TraversalRequest focusNavigationDirection = new TraversalRequest(FocusNavigationDirection.Next);
                elementWithFocus.MoveFocus(focusNavigationDirection);
                return;
            }
        }

        /// <summary>
        /// Only a focused box counts as user typing; times filled in by the code while the combo is
        /// being used do not switch the combo to index 5.
        /// </summary>
        private void TimeTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (StartTimeTextBox.IsFocused || EndTimeTextBox.IsFocused)
                DefaultPeriodComboBox.SelectedIndex = 5;
        }

        /// <summary>
        /// There are three cases. Index 5 picked from an open drop-down restores the times stored
        /// in the setting. Index 5 with the drop-down closed, as set by TimeTextBox_TextChanged,
        /// leaves the typed times alone. Any other index fills the boxes with that preset's times.
        /// </summary>
        private void DefaultPeriodComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DefaultPeriodComboBox.SelectedIndex == 5 && DefaultPeriodComboBox.IsDropDownOpen)// 點選自訂
            {
                StartTimeTextBox.Text = _strategyScheduleSetting.StartTime;
                EndTimeTextBox.Text = _strategyScheduleSetting.EndTime;
            }
            else if (!(DefaultPeriodComboBox.SelectedIndex == 5 && !DefaultPeriodComboBox.IsDropDownOpen)) // 第一次開啟 && 選擇非自訂區段
            {
                SchedulePeriod schedulePeriod = (SchedulePeriod)DefaultPeriodComboBox.SelectedIndex;

                string startTime, endTime;
                _scheduleUISetting.GetPeriodTime(schedulePeriod, out startTime, out endTime);
                StartTimeTextBox.Text = startTime;
                EndTimeTextBox.Text = endTime;
            }
        }

        /// <summary>
        /// Every field is written back, so the stored times are whatever the boxes show. A null
        /// check-box state counts as checked, which gives ShowCheckPosition false and DeleteTrade
        /// true. Enable is always set true, so saving re-enables a disabled schedule.
        /// </summary>
        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            // 存入舊有的StrategyScheduleSetting
            _strategyScheduleSetting.DefaultPeriod = (SchedulePeriod)DefaultPeriodComboBox.SelectedIndex;
            _strategyScheduleSetting.StartTime = StartTimeTextBox.Text;
            _strategyScheduleSetting.EndTime = EndTimeTextBox.Text;
            _strategyScheduleSetting.ShowCheckPosition = !(CheckPositionCheckBox.IsChecked ?? true);
            _strategyScheduleSetting.Enable = true;
            _strategyScheduleSetting.DeleteTrade = DeleteTradeCheckBox.IsChecked ?? true;

            JalriLia.XSTradeScheduleManager.ScheduleManager.SaveScheduleSetting(_strategyScheduleSetting);
            // Window.GetWindow finds the hosting window; the dialog closes only after the save
            // call has returned.
            Window.GetWindow(this).Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }

        /// <summary>
        /// The schedule is disabled only when the user confirms; cancelling leaves both the
        /// schedule and the dialog as they were.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            string message = "是否刪除" + uxStrategyNameTextBlock.Text + "的排程";
            var messageBoxResult = XSMessageBox.ShowDialog(XSMessageBoxIconType.Alert, "刪除排程", message, this,
                XSMessageBoxButtonType.ConfirmCancel);
            if (messageBoxResult.ButtonState == XSMessageBoxButtonType.Confirm)
            {
                JalriLia.XSTradeScheduleManager.ScheduleManager.DisableScheduleSetting(_strategyScheduleSetting);
                Window.GetWindow(this).Close();
            }
        }
    }
}
