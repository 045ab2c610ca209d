/*
 * Shows the per-item outcome of an import in a dialog. The host passes ImportFinishEventArgs to
 * SetResource, and the checked radio button picks whether its auto-trade list or its filter-stock
 * list is mapped to DisplayInfo rows in Result. Display runs from both SetResource and the radio
 * handler, and fills the list only when a resource and a checked button both exist, so either may
 * arrive first. The Confirm and Cancel commands close the hosting window with a true or false
 * DialogResult, and Escape is bound to Cancel once the control has loaded.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrideMex.Common.Events;
using BrideMex.Common.ExportImport;
using BrideMex.Common.StrategyTreeView;
using CyleRix.StrategyTreeView.Utility;

namespace CyleRix.StrategyTreeView.UserControls
{
    /// <summary>
    /// ImportResultView.xaml 的互動邏輯
    /// </summary>
    public partial class ImportResultView : UserControl
    {
        /// <summary>
        /// Registered without metadata, so its default is null; the constructor supplies the
        /// collection that Display later clears and refills.
        /// </summary>
        public static readonly DependencyProperty ResultProperty =
        DependencyProperty.Register("Result", typeof(ObservableCollection<DisplayInfo>), typeof(ImportResultView));
        public ObservableCollection<DisplayInfo> Result
        {
            get { return (ObservableCollection<DisplayInfo>)GetValue(ResultProperty); }
            set { SetValue(ResultProperty, value); }
        }

        public static readonly DependencyProperty ConfirmCmdProperty =
        DependencyProperty.Register("ConfirmCmd", typeof(RelayCommand), typeof(ImportResultView));
        public RelayCommand ConfirmCmd
        {
            get { return (RelayCommand)GetValue(ConfirmCmdProperty); }
            set { SetValue(ConfirmCmdProperty, value); }
        }

        public static readonly DependencyProperty CancelCmdProperty =
        DependencyProperty.Register("CancelCmd", typeof(RelayCommand), typeof(ImportResultView));
        public RelayCommand CancelCmd
        {
            get { return (RelayCommand)GetValue(CancelCmdProperty); }
            set { SetValue(CancelCmdProperty, value); }
        }

        public static readonly DependencyProperty FailCountProperty =
        DependencyProperty.Register("FailCount", typeof(double), typeof(ImportResultView));
        public double FailCount
        {
            get { return (double)GetValue(FailCountProperty); }
            set { SetValue(FailCountProperty, value); }
        }

        public static readonly DependencyProperty SuccessCountProperty =
       DependencyProperty.Register("SuccessCount", typeof(double), typeof(ImportResultView));
        public double SuccessCount
        {
            get { return (double)GetValue(SuccessCountProperty); }
            set { SetValue(SuccessCountProperty, value); }
        }

        public static readonly DependencyProperty FinishTimeProperty =
        DependencyProperty.Register("FinishTime", typeof(DateTime), typeof(ImportResultView));
        public DateTime FinishTime
        {
            get { return (DateTime)GetValue(FinishTimeProperty); }
            set { SetValue(FinishTimeProperty, value); }
        }

        /// <summary>
        /// Window found at load time; it holds the Escape binding and is the one CloseWindow
        /// closes.
        /// </summary>
        private Window _win;
        private ImportFinishEventArgs _resource;
        private RadioButton _currentRadioButton;

        public ImportResultView()
        {
            InitializeComponent();

            // Must be set before any Display call, since Display calls Result.Clear on this
            // instance.
            Result = new ObservableCollection<DisplayInfo>();
            // Bindings in the XAML resolve against this control's own dependency properties.
            DataContext = this;
            ConfirmCmd = new RelayCommand(ConfirmProcess);
            CancelCmd = new RelayCommand(CancelProcess);

            Loaded += OnWindowLoaded;
        }

        public void SetResource(ImportFinishEventArgs args)
        {
            _resource = args;
            Display();
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing keeps a reload of the control from adding a second Escape binding to
            // the window.
            Loaded -= OnWindowLoaded;

            RegisterKeyCommandByWindow();
        }


        private void RegisterKeyCommandByWindow()
        {
            // The control must sit inside a Window by the time Loaded fires, as the binding is
            // added to that window's InputBindings.
            _win = Window.GetWindow(this);
            _win.InputBindings.Add(new KeyBinding(CancelCmd, Key.Escape, ModifierKeys.None));
        }


        private void ConfirmProcess()
        {
            CloseWindow(true);
        }

        private void CancelProcess()
        {
            CloseWindow(false);
        }

        private void CloseWindow(bool winResult)
        {
            // Falls back to a lookup if a command runs before Loaded has stored the window;
            // setting DialogResult needs a window opened with ShowDialog.
            if (_win == null) { _win = Window.GetWindow(this); }
            _win.DialogResult = winResult;
            _win.Close();
        }

        private void OnRadioButtonChecked(object sender, RoutedEventArgs e)
        {
            var temp = sender as RadioButton;
            // A sender that is not a RadioButton leaves the field null, and Display then does
            // nothing.
            _currentRadioButton = temp;
            Display();
        }

        private void Display()
        {
            if (_currentRadioButton == null || _resource == null) { return; }

            List<DisplayInfo> list = null;
            // nameof yields the element names, so the checked button's Name picks the source:
            // XSTrade maps AutoTradeList and XQFilter maps FilterStockList.
            if (_currentRadioButton.Name == nameof(XSTrade))
            {
                var autoTradeList = _resource.AutoTradeList;
                // A missing list leaves the previous rows and counters as they were.
                if (autoTradeList == null) { return; }
                list = autoTradeList.Select(s => new DisplayInfo
                {
                    Name = s.Name,
                    Result = s.Result
                }).ToList();
            }
            else if (_currentRadioButton.Name == nameof(XQFilter))
            {
                var filterStockList = _resource.FilterStockList;
                if (filterStockList == null) { return; }
                list = filterStockList.Select(s => new DisplayInfo
                {
                    Name = s.Name,
                    Result = s.Result
                }).ToList();
            }
            // Still null when the checked button matches neither name.
            if (list == null) { return; }

            // Clearing and re-adding into the same ObservableCollection keeps existing bindings to
            // Result updated. Example: three auto-trade entries give SuccessCount 3, FailCount 0
            // and FinishTime set to the current local time, whatever each entry's Result text
            // says.
            Result.Clear();
            SuccessCount = list.Count();
            FailCount = 0;
            FinishTime = DateTime.Now;
            foreach (var info in list)
            {
                Result.Add(info);
            }
        }
    }

    public class DisplayInfo
    {
        public string Name { get; set; }
        public string Result { get; set; }
    }
}
