/*
 * Shows a notice that, when created for entrusted execution, counts down once per second and, when
 * the count runs out, closes its host window and executes every id it was given through
 * JalriLia.Instance. A static counter shared by all instances lets only the first open entrusted
 * view start the countdown. The host window's Closing event, hooked on Loaded, decrements that
 * counter and stops the timer. A left click anywhere in the window stops the countdown and hides
 * it, so nothing is executed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using BrideMex.Common.Enums;
using JalriLia;

namespace CyleRix.StrategySettingWizard.View.Component
{
    public partial class CustomPositionNotifyView : UserControl
    {
        public CustomPositionNotifyView(ExecuteBy executeBy, List<string> idList)
        {
            InitializeComponent();
            this.Loaded += CustomPositionNotifyView_Loaded;

            _execBy = executeBy;

            if(executeBy == ExecuteBy.OnEntrusted)
            {
                // Incremented before the check so the first entrusted view sees 1; Window_Closing
                // decrements it again.
                scheduleWindowCount++;
                _idList = idList;
                if(scheduleWindowCount == 1)
                {
                    // Deferred through the dispatcher because the control is not yet inside a
                    // window while its constructor runs, so GetWindow would find nothing.
                    this.Dispatcher.BeginInvoke(new Action(() =>{
                        _win = Window.GetWindow(this);
                        if (_win != null)
                        {
                            _win.IsHitTestVisible = true;
                            // A preview event, so the click reaches Window_MouseLeftButtonDown
                            // even when a child control handles it.
                            _win.PreviewMouseLeftButtonDown += Window_MouseLeftButtonDown;
                        }
                    }));
                    
                    StartCountDown();
                }
            }
            
        }

        static readonly int _countDownTime = 60;

        public int CountDownTime
        {
            get { return (int)GetValue(CountDownTimeProperty); }
            set { SetValue(CountDownTimeProperty, value); }
        }

        public static readonly DependencyProperty CountDownTimeProperty =
            DependencyProperty.Register("CountDownTime", typeof(int), typeof(CustomPositionNotifyView), new PropertyMetadata(_countDownTime, null));

        static readonly Visibility _countDownVisbibity = Visibility.Collapsed;

        public Visibility CountDownVisible
        {
            get { return (Visibility)GetValue(CountDownVisibleProperty); }
            set { SetValue(CountDownVisibleProperty, value); }
        }

        public static readonly DependencyProperty CountDownVisibleProperty =
            DependencyProperty.Register("CountDownVisible", typeof(Visibility), typeof(CustomPositionNotifyView), new PropertyMetadata(_countDownVisbibity, null));

        private static int scheduleWindowCount = 0;

        private ExecuteBy _execBy;

        private Window _win;

        private DispatcherTimer _timer = new DispatcherTimer();

        private List<string> _idList = new List<string>();

        private void CustomPositionNotifyView_Loaded(object sender, RoutedEventArgs e)
        {
            Window win = Window.GetWindow(this);
            if (win == null)
            {
                return;
            }
            // Hooked for every instance, but Window_Closing only acts for entrusted views,
            // matching the increment in the constructor.
            win.Closing += Window_Closing;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (_execBy == ExecuteBy.OnEntrusted)
            {
                scheduleWindowCount--;
                _timer.Stop();
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _timer.Stop();
            CountDownVisible = Visibility.Collapsed;
        }

        private void StartCountDown()
        {
            CountDownVisible = Visibility.Visible;
            _timer.Interval = TimeSpan.FromSeconds(1);
            _timer.Tick += _timer_Tick;
            _timer.Start();
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            // From the default of 60, the 60th tick shows 0 and the 61st reaches -1, so the ids
            // run about 61 seconds after StartCountDown.
            CountDownTime--;
            if (CountDownTime == -1)
            {
                _timer.Stop();

                // _win is only set for the first entrusted view, by the deferred lookup in the
                // constructor.
                _win?.Close();
                foreach (var id in _idList)
                {
                    JalriLia.JalriLia.Instance.Execute(id, ExecuteBy.OnEntrusted);
                }
            }
        }
    }
}
