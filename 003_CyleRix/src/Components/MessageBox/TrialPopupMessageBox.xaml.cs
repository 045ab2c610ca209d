/*
 * Shows a movable, topmost trial prompt with a message from the caller and reports which of its
 * three buttons was pressed. The static ShowDialog builds the box and tries to attach it to the
 * caller's window. It then passes the box to WindowUtility.ShowDialogOnlyBlockParent and reads the
 * public result field, which each button handler sets just before it closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CyleRix.Components.XSWindow;

namespace CyleRix.Components.MessageBox
{
    /// <summary>
    /// TrialPopupMessageBox.xaml 的互動邏輯
    /// </summary>
    public partial class TrialPopupMessageBox : DpiAwareWindow
    {
        public TrialPopupMessageBox(string message)
        {
            InitializeComponent();

            MouseLeftButtonDown += TrialPopupMessageBox_MouseLeftButtonDown;

            Btn_Cancel.Click += OnCancel;
            Btn_Buy.Click += On_Buy;
            Btn_LearnMore.Click += OnLearnMore;

            TB_Message.Text = message;
        }

        private void TrialPopupMessageBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Starts as Cancel, so closing the window other than by the three buttons still reports
        /// Cancel.
        /// </summary>
        public TrialPopupMessageBoxResult result = TrialPopupMessageBoxResult.Cancel;

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            this.result = TrialPopupMessageBoxResult.Cancel;
            this.Close();
        }

        private void On_Buy(object sender, RoutedEventArgs e)
        {
            this.result = TrialPopupMessageBoxResult.Buy;
            this.Close();
        }

        private void OnLearnMore(object sender, RoutedEventArgs e)
        {
            this.result = TrialPopupMessageBoxResult.LearnMore;
            this.Close();
        }

        public static TrialPopupMessageBoxResult ShowDialog(object owner, string message)
        {
            TrialPopupMessageBox box = new TrialPopupMessageBox(message);
            // The owner may be the window itself or any element inside one. For an element, the
            // code walks up the visual tree to find its window.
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

                // A missing or hidden window is skipped, so the box is not centred on a window
                // that cannot be seen.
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
        /// Climbs the VisualTreeHelper parents one level at a time until it meets one of type T. It
        /// returns null once the root is passed with no match.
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
