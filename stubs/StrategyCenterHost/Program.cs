// Stand-in for the native host program: it creates the host's wrapper objects and the
// BrideMexHelper, builds the strategy centre window, logs in and shows it, as the host does at
// start-up and at the user's login. Arguments: [userID] [userFolder] [systemFolder].
using System;
using System.IO;
using System.Windows;
using XQAppWrapper;

namespace StrategyCenterHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            string userID = args.Length > 0 ? args[0] : "user";
            string baseFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "StrategyCenterHost");
            string userFolder = args.Length > 1 ? args[1] : Path.Combine(baseFolder, userID);
            string systemFolder = args.Length > 2 ? args[2] : Path.Combine(baseFolder, "System");
            Directory.CreateDirectory(userFolder);
            Directory.CreateDirectory(systemFolder);

            var app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            var helper = new BrideMexHelper.BrideMexHelper(
                new XQAppV2Wrapper(userID, userFolder, systemFolder),
                new XQSymbolUtilWrapper(),
                new XQScriptWrapper(),
                new XSTradeProxyClientWrapper(),
                new XQTradeHelperWrapper(),
                new XQStockkeyWrapper());

            helper.InitStrategyCenterUI();
            helper.Lua_SetupProxyEvent();
            if (!helper.ShowStrategyCenter())
            {
                return 1;
            }

            // Closing the window ends the host; the strategy centre logs out first.
            app.MainWindow = BrideMexMainWindowInstance();
            if (app.MainWindow != null)
            {
                app.MainWindow.Closed += (s, e) =>
                {
                    helper.Lua_DestroyAll();
                    app.Shutdown();
                };
            }
            return app.Run();
        }

        private static Window BrideMexMainWindowInstance()
        {
            return CyleRix.BrideMexMainWindow.Instance;
        }
    }
}
