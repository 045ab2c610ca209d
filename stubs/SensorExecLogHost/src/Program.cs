// Stands in for the native host that opens the sensor execution log viewer: it hands the viewer
// its services (the in-memory stand-ins here, filled from SensorExecLogInput.xml beside it) through
// XQSensorExecLogMgr.Instance.Init, then shows the view with its view model.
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
            var sensorSvc = new SensorSvc();
            var logSvc = new SensorLogSvc();
            InputFile.Load(InputFile.DefaultPath, sensorSvc, logSvc);
            XQSensorExecLogMgr.XQSensorExecLogMgr.Instance.Init(sensorSvc, logSvc, new JDMsgNotify(), 1);

            var viewModel = new XQSensorExecLogViewModel();
            var window = new Window { Title = "Sensor execution log", Width = 1000, Height = 600 };
            window.Content = new XQSensorExecLogView { DataContext = viewModel };
            viewModel.Init();
            app.Run(window);
        }
    }
}
