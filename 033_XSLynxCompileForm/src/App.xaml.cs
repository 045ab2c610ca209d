/*
 * Loads a language dictionary chosen by the current UI culture, then reads the "-appid" and
 * "-userid" command-line pairs. When both values are present, it builds a TinyWindowViewModel and
 * shows a small waiting window, or shuts down at once if that model is not Valid or is already
 * Compiled. Without both values it shows the main window as a modal dialog.
 */
using System;
using System.Linq;
using System.Windows;
using System.Globalization;
using XSLynxCompileForm.ClientEnd;

namespace XSLynxCompileForm
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var curCulture = CultureInfo.CurrentUICulture;

            // A culture name such as "zh-TW" selects /Languages/zh-TW.xaml. Any exception from the
            // swap is ignored, and the first merged dictionary stays as it was.
            try
            {
                //change language based on user settings
                //https://stackoverflow.com/questions/308126/how-do-i-change-language-for-wpf-app-dynamically
                Resources.MergedDictionaries[0] = new ResourceDictionary
                {
                    Source = new Uri($"pack://application:,,,/Languages/{curCulture.Name}.xaml")
                };
            }
            catch (Exception)
            {
            }

            var args = e.Args.ToList();
            {
                var index = args.FindIndex(i => i.Equals("-appid", StringComparison.OrdinalIgnoreCase));
                // The value is the argument after the flag, and ElementAtOrDefault gives null when
                // the flag is last. For example, "-appid" with nothing after it yields null.
                string appid = index == -1 ? null : args.ElementAtOrDefault(index + 1);

                index = args.FindIndex(i => i.Equals("-userid", StringComparison.OrdinalIgnoreCase));
                string userid = index == -1 ? null : args.ElementAtOrDefault(index + 1);

                // Both values must be non-empty; if only one is given, startup falls through to
                // the main window.
                if ((!string.IsNullOrEmpty(appid) && !string.IsNullOrEmpty(userid)))
                {
                    // 直接編譯模式
                    var viewModel = new TinyWindowViewModel(appid, userid);

                    if (viewModel.Valid == false || viewModel.Compiled == true)
                    {
                        this.Shutdown();
                        return;
                    }

                    // 顯示等待編譯視窗
                    var win = new TinyWindow(viewModel);
                    win.ShowDialog();
                    // Returning here keeps the main window from opening after the waiting window
                    // closes.
                    return;
                }

            }

            // 顯示主視窗
            var wnd = new MainWindow();
            wnd.ShowDialog();
        }
    }
}
