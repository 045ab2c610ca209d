/*
 * Resizes a Viewbox in proportion to its inherited font size while pinning the child's own font
 * size. On load, the child's desired size and font size are recorded, and from then on every
 * FontSize change on the Viewbox sets the Viewbox to that size times the font size divided by 12.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace CyleRix.Utility
{
    public class FontScaleViewBoxBehavior : Behavior<Viewbox>
    {
        private const double _baseFontSize = 12.0;
        private Size _initialSize;
        private double _initialFontSize;
        /// <summary>
        /// The Viewbox this behavior is attached to.
        /// </summary>
        private Viewbox _viewbox => this.AssociatedObject;

        private void HandleFontChange()
        {
            //[1]取得字體高度
            var currentFontSize = TextElement.GetFontSize(this._viewbox);

            //[2]計算縮放比例=字體大小/基準字體大小
            var scaleFactor = currentFontSize / _baseFontSize;

            //[3]刷新Viewbox
            _viewbox.Dispatcher.Invoke(() =>
            {
                // Before Loaded the initial size is not recorded yet. InitializeSize calls this
                // again once the control has loaded.
                if (!_viewbox.IsLoaded) return;
                //①字體回歸到初始值
                TextElement.SetFontSize(_viewbox.Child, _initialFontSize);
                //②Viewbox大小縮放至指標大小
                _viewbox.Height = scaleFactor * _initialSize.Height;
                _viewbox.Width = scaleFactor * _initialSize.Width;
            });
        }


        /// <summary>
        /// Reads the font size the child currently has and sets it as a local value. This stops the
        /// child from inheriting later font changes from the Viewbox.
        /// </summary>
        private static double ResetFontSize(DependencyObject obj)
        {
            double originalValue = TextBlock.GetFontSize(obj);
            TextBlock.SetFontSize(obj, originalValue);
            return originalValue;
        }


        private void InitializeSize()
        {
            var conntrol = _viewbox.Child;
            //初始化為物理大小/初始化為字體大小
            _initialSize = conntrol.DesiredSize;
            _initialFontSize = ResetFontSize(conntrol);
            HandleFontChange();
            _viewbox.Visibility = Visibility.Visible;
        }
        protected override void OnAttached()
        {
            // Stretch is set to None, so only the explicit Width and Height set by
            // HandleFontChange change the Viewbox size.
            _viewbox.Stretch = Stretch.None;
            _viewbox.Loaded += OnLoadEvent;
            DependencyPropertyDescriptor.FromProperty(TextElement.FontSizeProperty, typeof(Viewbox))
                .AddValueChanged(_viewbox, OnFontChange);
        }

        private void OnFontChange(object o, System.EventArgs e)
        {
            HandleFontChange();
        }
        private void OnLoadEvent(object o, RoutedEventArgs e)
        {
            InitializeSize();
        }
    }
}
