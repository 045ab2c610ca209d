/*
 * Base text box that takes its style from a resource dictionary in the CyleRix assembly and lets
 * callers add icon buttons on the left or right. Buttons added before the template is applied wait
 * in lists and are moved into the template's dock panels in OnApplyTemplate; buttons added later
 * go straight into the panels. Each button's Tag holds an XSTextBoxIcon. When the button loads, or
 * when a hidden button whose "Icon" image could not yet be found becomes visible, the matching
 * DrawingImage resource is put into that image. HasText and PromptText are exposed for the style
 * to use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyleRix.Components.XSTextBox
{
    /// <summary>
    /// XSTextBox
    /// </summary>
    [TemplatePart(Name = "Icon", Type = typeof(Image))]
    [TemplatePart(Name = "LeftDockPanel", Type = typeof(DockPanel))]
    [TemplatePart(Name = "RightDockPanel", Type = typeof(DockPanel))]
    public class XSBasicTextBox : TextBox
    {
        /// <summary>
        /// Kept current by OnTextChanged; the setter is private, so only this class writes it.
        /// </summary>
        public static DependencyProperty HasTextProperty = DependencyProperty.Register("HasText", typeof(bool), typeof(XSBasicTextBox));

        #region prop
        /// <summary>
        /// Null until OnApplyTemplate finds the named template parts.
        /// </summary>
        private DockPanel _leftDockPanel, _rightDockPanel;

        public bool HasText
        {
            get
            {
                return (bool)GetValue(HasTextProperty);
            }
            private set
            {
                SetValue(HasTextProperty, value);
            }
        }

        public static readonly DependencyProperty PromptTextProperty =
            DependencyProperty.Register("PromptText", typeof(string), typeof(XSBasicTextBox), new PropertyMetadata(""));

        /// <summary>
        /// 提示语
        /// </summary>
        public string PromptText
        {
            get { return (string)GetValue(PromptTextProperty); }
            set { SetValue(PromptTextProperty, value); }
        }
        /// <summary>
        /// Buttons added before the dock panels exist, kept in the order they were added.
        /// </summary>
        List<Button> _leftButtons, _rightButtons;
        #endregion

        #region method
        /// <summary>
        /// 创建左侧按钮
        /// </summary>
        /// <param name="icon"></param>
        /// <returns></returns>
        public Button AddLeftButton(XSTextBoxIcon icon)
        {
            var button = new Button();
            button.Tag = icon;
            button.Loaded += Button_Loaded;
            // Before the template is applied the button is queued; afterwards it goes straight
            // into the panel.
            if (_leftDockPanel == null)
            { _leftButtons.Add(button); }
            else
            { _leftDockPanel.Children.Add(button); }
            return button;
        }
        /// <summary>
        /// 创建右侧按钮
        /// </summary>
        /// <param name="icon"></param>
        /// <returns></returns>
        public Button AddRightButton(XSTextBoxIcon icon)
        {
            var button = new Button();
            button.Tag = icon;
            button.Loaded += Button_Loaded;
            if (_rightDockPanel == null)
            { _rightButtons.Add(button); }
            else
            { _rightDockPanel.Children.Add(button); }
            return button;
        }
        #endregion

        #region init
        public XSBasicTextBox()
        {
            this.Initialize();
        }
        ResourceDictionary _resourceDictionary;

        private bool Initialize()
        {
            _leftButtons = new List<Button>();
            _rightButtons = new List<Button>();
            // The style "XSTextBoxStyle" is taken from this dictionary, and the dictionary is
            // merged into this control's resources so FindResource can look up its entries from
            // here.
            _resourceDictionary = new ResourceDictionary() { Source = new Uri("pack://application:,,,/CyleRix;component/Components/Resources/XSTextBoxResource.xaml") };
            if (_resourceDictionary != null)
            {
                var item = _resourceDictionary["XSTextBoxStyle"];
                Style = item as Style;
                Resources.MergedDictionaries.Add(_resourceDictionary);
            }
            return true;
        }
        #endregion

        #region icon
        /// <summary>
        /// 获取图标
        /// </summary>
        /// <param name="icon"></param>
        /// <returns></returns>
        private DrawingImage GetImage(XSTextBoxIcon icon)
        {
            // Stays null for an icon with no case below, which leaves the image empty.
            DrawingImage result = null;
            switch (icon)
            {
                case XSTextBoxIcon.Cancel:
                    // FindResource throws when the key cannot be found in scope.
                    result = this.FindResource("g_13_cancel") as DrawingImage;
                    break;
                case XSTextBoxIcon.Search:
                    result = this.FindResource("g_05_search") as DrawingImage;
                    break;
                case XSTextBoxIcon.Plus:
                    result = this.FindResource("g_12_plus") as DrawingImage;
                    break;
                case XSTextBoxIcon.Minus:
                    result = this.FindResource("g_14_minus") as DrawingImage;
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// 加载完成时获取icon
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Loaded(object sender, RoutedEventArgs e)
        {
            SetButtonIcon(sender);
        }
        /// <summary>
        /// 隐藏显示button时,获取icon
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as Button).UpdateLayout();
            SetButtonIcon(sender);
        }



        /// <summary>
        /// 设置按钮icon
        /// </summary>
        /// <param name="sender"></param>
        private void SetButtonIcon(object sender)
        {
            var button = sender as Button;
            // Both handlers are removed first, so an icon is set at most once per trigger, and
            // visibility is watched again only when it is needed.
            button.IsVisibleChanged -= Button_IsVisibleChanged;
            button.Loaded -= Button_Loaded;
            if (button.Tag is XSTextBoxIcon)
            {
                XSTextBoxIcon icon = (XSTextBoxIcon)button.Tag;

                DrawingImage image = GetImage(icon);
                var imageControl = button.Template.FindName("Icon", button) as Image;
                if (imageControl != null)
                {
                    imageControl.Source = image;
                }
                else
                {
                    // A hidden button may not have its template parts yet, so it waits until it
                    // becomes visible and retries; a visible button with no "Icon" part gets no
                    // further attempt.
                    if (!button.IsVisible && imageControl == null)
                    {
                        button.IsVisibleChanged += Button_IsVisibleChanged;
                    }
                }
            }

        }
        #endregion
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // Set before base.OnTextChanged raises TextChanged, so handlers, including subclass
            // ones, see the updated value.
            this.HasText = this.Text.Length != 0;
            base.OnTextChanged(e);
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _leftDockPanel = GetTemplateChild("LeftDockPanel") as DockPanel;
            _rightDockPanel = GetTemplateChild("RightDockPanel") as DockPanel;
            // If a panel is missing from the template, its queued buttons are not shown.
            if (_leftButtons.Any() && _leftDockPanel != null)
            {
                _leftButtons.ForEach(r => { _leftDockPanel.Children.Add(r); });
            }
            if (_rightButtons.Any() && _rightDockPanel != null)
            {
                _rightButtons.ForEach(r => { _rightDockPanel.Children.Add(r); });
            }
        }
    }
}
