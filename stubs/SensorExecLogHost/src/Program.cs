// Stands in for the native host that opens the sensor execution log viewer: it hands the viewer
// its services (the in-memory stand-ins here) through XQSensorExecLogMgr.Instance.Init, then shows
// the view with its view model.
using System;
using System.Windows;
using XQSensorExecLogUI.View;
using XQSensorExecLogUI.ViewModel;

namespace SensorExecLogHost
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var app = new Application();
            XQSensorExecLogMgr.XQSensorExecLogMgr.Instance.Init(new SensorSvc(), new SensorLogSvc(), new JDMsgNotify(), 1);

            var viewModel = new XQSensorExecLogViewModel();
            var window = new Window { Title = "Sensor execution log", Width = 1000, Height = 600 };
            window.Content = new XQSensorExecLogView { DataContext = viewModel };
            viewModel.Init();
            app.Run(window);
        }
    }
}
