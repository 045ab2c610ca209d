/*
 * Holds UI state shared by the whole application in one DependencyObject instance. It keeps a
 * trial-button visibility dependency property, record-view count settings, the main window's
 * current DPI scale, and a name-to-XSBrush color table. The color table is built from one of two
 * XAML resource dictionaries, a light set and a dark set, both loaded at construction. The light
 * set is applied immediately, so XSColors is filled before first use. ChangeColorSet later
 * rewrites the colors of the existing XSBrush objects in place instead of replacing them, so
 * anything bound to a brush sees the new color.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media;
using BrideMex;

namespace CyleRix.Singleton
{
    public sealed class GlobalObject : DependencyObject
    {
        private static readonly GlobalObject instance = new GlobalObject();

        public static readonly DependencyProperty ShowTrialButtonProperty =
            DependencyProperty.Register("ShowTrialButton", typeof(Visibility), typeof(GlobalObject), null);

        private ResourceDictionary _lightColorDictionary;
        private ResourceDictionary _darkColorDictionary;

        /// <summary>
        /// An explicit static constructor, even an empty one, stops C# from marking the type
        /// beforefieldinit, so the static instance is created on first access to the type rather
        /// than at an arbitrary earlier time.
        /// </summary>
        static GlobalObject()
        {
        }

        private GlobalObject()
        {
            Initialize();
        }

        private bool Initialize()
        {
            XSColors = new Dictionary<string, XSBrush>();
            _lightColorDictionary = new ResourceDictionary();
            // The pack URIs point at XAML resources compiled into the assembly; the colors are not
            // read from them until ChangeColorSet runs.
            _lightColorDictionary.Source = new Uri("pack://application:,,,/CyleRix;component/Singleton/Colors/LightColorSet.xaml", UriKind.Absolute);
            _darkColorDictionary = new ResourceDictionary();
            _darkColorDictionary.Source = new Uri("pack://application:,,,/CyleRix;component/Singleton/Colors/DarkColorSet.xaml", UriKind.Absolute);

            ChangeColorSet(ColorType.Light);

            return true;
        }
        public static GlobalObject Instance
        {
            get
            {
                return instance;
            }
        }
        public Dictionary<string, XSBrush> XSColors { get; set; }

        public Visibility ShowTrialButton
        {
            get { return (Visibility)GetValue(ShowTrialButtonProperty); }
            set { SetValue(ShowTrialButtonProperty, value); }
        }
        public double MainWindowDpiScale
        {
            // Read from the main window on every access; the value is not cached.
            get { return BrideMexMainWindow.Instance.CurrentDpiScale; }
        }
        public int? RecordViewMaxCnt { get; set; }
        public int? RecordViewFetchCnt { get; set; }
        public int? RecordViewTrimCnt { get; set; }
        public void ChangeColorSet(ColorType type)
        {
            ResourceDictionary targetDictionary = null;
            switch (type)
            {
                case ColorType.Light:
                    targetDictionary = _lightColorDictionary;
                    break;
                case ColorType.Dark:
                    targetDictionary = _darkColorDictionary;
                    break;
                default:
                    break;
            }
            // Keys come from the chosen set. A key that exists only in the other set keeps its old
            // color; for example, a brush defined only in the light set still shows the light
            // color after switching to dark.
            foreach (var key in targetDictionary.Keys)
            {
                // Updating the existing XSBrush rather than adding a new one keeps bindings
                // attached to the same object while the color changes.
                if (XSColors.TryGetValue(key.ToString(), out XSBrush brush))
                {
                    // Each resource entry must be a Color; any other value type throws on this
                    // cast.
                    brush.XSColor = (Color)targetDictionary[key];
                }
                else
                {
                    XSColors.Add(key.ToString(), new XSBrush() { XSColor = (Color)targetDictionary[key] });
                }
            }
        }
    }
    /// <summary>
    /// Wraps one Color in a dependency property, so UI elements can bind to it and be notified when
    /// ChangeColorSet changes it.
    /// </summary>
    public class XSBrush : DependencyObject
    {
        public static readonly DependencyProperty XSColorProperty =
            DependencyProperty.Register("XSColor", typeof(Color), typeof(XSBrush), null);

        public Color XSColor
        {
            get
            {
                return (Color)GetValue(XSColorProperty);
            }
            set
            {
                SetValue(XSColorProperty, value);
            }
        }
    }
}
