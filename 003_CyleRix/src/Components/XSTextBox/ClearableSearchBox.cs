/*
 * Search text box with two right-hand buttons: a disabled search icon shown while the box is
 * empty, and a cancel button shown while it has text, which clears the text when clicked.
 * BuildButtons must run before HandleTextChanged, because the visibility toggle captures both
 * buttons and the check runs once right away to set the starting state.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace CyleRix.Components.XSTextBox
{
    public class ClearableSearchBox : XSBasicTextBox
    {
        #region 模板
        Action<bool> _changeText;
        private void ChangeState(bool hasText)
        {
            // Invokes the toggle built in BuildButtons; it is null until that method has run.
            _changeText.Invoke(hasText);
        }
        /// <summary>
        /// 创建搜索和取消按钮
        /// </summary>
        private void BuildButtons()
        {
            var searchButton = this.AddRightButton(XSTextBoxIcon.Search);
            // Disabled, so the search icon acts only as an indicator and cannot be clicked.
            searchButton.IsEnabled = false;
            var cancelButton = this.AddRightButton(XSTextBoxIcon.Cancel);
            cancelButton.Click += (o, e) => { this.Text = System.String.Empty; };
            _changeText = (bool hasText) =>
            {
                if (hasText)
                {
                    searchButton.Visibility = Visibility.Hidden;
                    cancelButton.Visibility = Visibility.Visible;
                }
                else
                {
                    searchButton.Visibility = Visibility.Visible;
                    cancelButton.Visibility = Visibility.Hidden;
                }
            };
        }

        private void HandleTextChanged()
        {
            Action Check = () =>
            {
                // Null and empty text both count as no text, so the search icon shows.
                ChangeState(Text?.Any() == true);
            };
            this.TextChanged += (o, e) => { Check(); };
            Check();
        }
        #endregion
        public ClearableSearchBox()
        {
            BuildButtons();
            HandleTextChanged();
        }
    }
}
