/*
 * Reads a "Scale" value from the executing assembly's .config file and applies it as a layout
 * scale on the wrapped element, divided by the monitor's DPI factor. The constructor reads the
 * value, the Loaded handler applies it, and Scale reapplies the same formula later.
 */
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyleRix
{
    /// <summary>
    /// Scales the wrapped element by app.config Scale value
    /// </summary>
    public class DpiDecorator : Decorator
    {
        private double _scale = 1.0;

        public DpiDecorator()
        {
            //找到当前应用程序的exe.config file的路径
            string configPath = Assembly.GetExecutingAssembly().Location + ".config";
            if (File.Exists(configPath))
            {
                var map = new System.Configuration.ExeConfigurationFileMap { ExeConfigFilename = configPath };
                //加载配置文件，获取缩放比例
                System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(map, System.Configuration.ConfigurationUserLevel.None);
                if (config.AppSettings.Settings["Scale"] != null)
                {
                    // If parsing fails, TryParse sets _scale to 0, which makes the Loaded handler
                    // skip scaling.
                    double.TryParse(config.AppSettings.Settings["Scale"].Value, out _scale);
                }
            }
            // Applied on Loaded because PresentationSource.FromVisual returns null until the
            // element is shown.
            Loaded += (s, e) =>
            {
                //显示器dpi属性
                Matrix m = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
                if (_scale > 0)
                {
                    //设置缩放比例，以同一比例缩放
                    ScaleTransform dpiTransform = new ScaleTransform(_scale * 1.0 / m.M11, _scale * 1.0 / m.M22);
                    if (dpiTransform.CanFreeze) dpiTransform.Freeze();
                    LayoutTransform = dpiTransform;
                }
            };
        }

        /// <summary>
        /// Only call this after loading; a ratio of zero or less leaves the current transform
        /// unchanged.
        /// </summary>
        public void Scale(double ratio)
        {
            //显示器dpi属性
            Matrix m = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
            if (ratio > 0)
            {
                //设置缩放比例，以同一比例缩放
                ScaleTransform dpiTransform = new ScaleTransform(ratio * 1.0 / m.M11, ratio * 1.0 / m.M22);
                if (dpiTransform.CanFreeze) dpiTransform.Freeze();
                LayoutTransform = dpiTransform;
            }
        }
    }
}
