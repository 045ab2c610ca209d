/*
 * Shows a movable, topmost trial warning whose text and buttons depend on a
 * TrialWarningMessageStyle, and reports which of its four buttons closed it. The private
 * constructor wires the buttons and calls AdjustLayout. So the only way in is the static
 * ShowDialog, which attaches the box to the caller's visible window when it can find one, shows it
 * through WindowUtility.ShowDialogOnlyBlockParent and returns the result field set by the clicked
 * button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BrideMex.Common.Enums;
using CyleRix.Components.XSWindow;

namespace CyleRix.Components.MessageBox
{
    /// <summary>
    /// TrialWarningMessageBox.xaml 的互動邏輯
    /// </summary>
    public partial class TrialWarningMessageBox : DpiAwareWindow
    {
        /// <summary>
        /// Only used by the ExecFirstFive layout, where it is formatted into the message. The other
        /// styles ignore it.
        /// </summary>
        int _nTopNExecCount = 0;

        private TrialWarningMessageBox(TrialWarningMessageStyle style, int nTopNExecCount = 0)
        {
            InitializeComponent();

            MouseLeftButtonDown += TrialWarningMessageBox_MouseLeftButtonDown;

            Btn_Cancel.Click += OnCancel;
            Btn_Buy.Click += On_Buy;
            Btn_LearnMore.Click += OnLearnMore;
            Btn_Confirm.Click += OnConfirm;

            // Must be stored before AdjustLayout runs, because that method reads the field rather
            // than taking the count as an argument.
            _nTopNExecCount = nTopNExecCount;
            AdjustLayout(style);
        }

        private void TrialWarningMessageBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Defaults to Cancel, so closing the window without a button, or with a style that hides
        /// Cancel, still yields Cancel.
        /// </summary>
        public TrialWarningMessageBoxResult result = TrialWarningMessageBoxResult.Cancel;

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            this.result = TrialWarningMessageBoxResult.Cancel;
            this.Close();
        }

        private void On_Buy(object sender, RoutedEventArgs e)
        {
            this.result = TrialWarningMessageBoxResult.Buy;
            this.Close();
        }

        private void OnLearnMore(object sender, RoutedEventArgs e)
        {
            this.result = TrialWarningMessageBoxResult.LearnMore;
            this.Close();
        }

        private void OnConfirm(object sender, RoutedEventArgs e)
        {
            this.result = TrialWarningMessageBoxResult.Confirm;
            this.Close();
        }

        /// <summary>
        /// The owner lookup matches TrialPopupMessageBox. A Window is used as is, another
        /// DependencyObject is traced up to its Window, and the box is centred on it only if that
        /// window is visible.
        /// </summary>
        public static TrialWarningMessageBoxResult ShowDialog(object owner, BrideMex.Common.Enums.TrialWarningMessageStyle style, int nTopNExecCount = 0)
        {
            TrialWarningMessageBox box = new TrialWarningMessageBox(style, nTopNExecCount);
            if (owner != null && owner is DependencyObject)
            {
                Window win;
                if (owner is Window)
                {
                    win = owner as Window;
                }
                else
                {
                    win = FindParent<Window>(owner as DependencyObject);
                }

                if (win != null && win.IsVisible)
                {
                    box.Owner = win;
                    box.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
            }
            box.Topmost = true;
            CyleRix.Utility.WindowUtility.ShowDialogOnlyBlockParent(box);
            return box.result;
        }

        /// <summary>
        /// Changes only what each style needs. A style missing from the switch keeps the XAML
        /// layout and leaves the message text unset.
        /// </summary>
        private void AdjustLayout(TrialWarningMessageStyle style)
        {
            switch (style)
            {
                case TrialWarningMessageStyle.ExecFirstFive:
                    // Any {0} in the resource string is replaced by the count. For example, a
                    // count of 5 puts 5 in that place.
                    TB_Message.Text = string.Format(Properties.Resources.Trial_Message_ExecFirstFive, _nTopNExecCount);
                    TB_Message.Padding = new Thickness(0, 36, 0, 36);
                    break;
                case TrialWarningMessageStyle.ExecCountLimit:
                    TB_Message.Text = Properties.Resources.Trial_Message_ExecCountLimit;
                    TB_Message.Padding = new Thickness(0, 38, 0, 38);
                    // With Cancel collapsed, LearnMore moves to column 0 with a 24-pixel left
                    // margin so it takes the freed slot. Confirm gets new label text.
                    Btn_Cancel.Visibility = Visibility.Collapsed;
                    Btn_LearnMore.SetValue(Grid.ColumnProperty, 0);
                    Btn_LearnMore.Margin = new Thickness(24, 12, 0, 12);
                    Btn_Confirm.Content = "我知道了";
                    break;
                case TrialWarningMessageStyle.FilterLimit:
                    TB_Message.Text = Properties.Resources.Trial_Message_FilterLimit;
                    TB_Message.Padding = new Thickness(0, 36, 0, 36);
                    // Same rearrangement as ExecCountLimit, but with 36-pixel vertical padding and
                    // a different Confirm label.
                    Btn_Cancel.Visibility = Visibility.Collapsed;
                    Btn_LearnMore.SetValue(Grid.ColumnProperty, 0);
                    Btn_LearnMore.Margin = new Thickness(24, 12, 0, 12);
                    Btn_Confirm.Content = "確認";
                    break;
            }
        }

        /// <summary>
        /// Recursively climbs the visual tree until it meets a parent of type T. It returns null
        /// when the root is reached without a match.
        /// </summary>
        private static T FindParent<T>(DependencyObject dependencyObject) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(dependencyObject);
            if (parent == null)
            {
                return null;
            }

            var parentOfType = parent as T;
            if (parentOfType == null)
            {
                parentOfType = FindParent<T>(parent);
            }

            return parentOfType;
        }
    }
}
