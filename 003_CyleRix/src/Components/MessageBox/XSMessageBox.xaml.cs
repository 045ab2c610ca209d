namespace CyleRix.Components.MessageBox
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Text.RegularExpressions;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;
	using CyleRix.Components.XSWindow;
    using CyleRix.Utility;

	/// <summary>
	/// XSMessageBox.xaml 的互動邏輯。
	/// </summary>
	public partial class XSMessageBox : DpiAwareWindow
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="XSMessageBox"/> class.
		/// </summary>
		private XSMessageBox()
        {
			// The constructor is private, so instances come only from the static ShowMessage and
			// ShowDialog helpers, which set every property before sizing.
			this.InitializeComponent();
			// Pressing the left button anywhere on the window that does not handle the press
			// itself starts a drag of the whole window.
			this.MouseLeftButtonDown += this.XSMessageBox_MouseLeftButtonDown;
			this.uxConfirmButton.Click += this.UxConfirmButton_Click;
			this.uxCancelButton.Click += this.CancelButton_Click;
			// Escape is treated exactly like the cancel button, so ButtonState becomes Cancel
			// before the window closes.
			this.PreviewKeyUp += this.XSMessageBox_PreviewKeyUp;
		}

		/// <summary>
		/// Sets 按鈕顯示型態
		/// </summary>
		public XSMessageBoxButtonType ButtonVisible
		{
			set
			{
				// Each case only changes what differs from the XAML defaults; ConfirmCancel keeps
				// both buttons as laid out.
				switch (value)
				{
					case XSMessageBoxButtonType.Confirm:
						this.uxCancelButton.Visibility = Visibility.Collapsed;
						break;
					case XSMessageBoxButtonType.Cancel:
						this.uxConfirmButton.Visibility = Visibility.Collapsed;
						break;
					case XSMessageBoxButtonType.AgreeDisAgree:
						this.uxConfirmButton.Content = Properties.Resources.Agree;
						this.uxCancelButton.Content = Properties.Resources.DisAgree;
						// Lifting the height cap and disabling the tooltip means long agreement
						// text is shown in full rather than clipped with a tooltip.
						this.uxContent.MaxHeight = double.PositiveInfinity;
						this.uxContent.TextAlignment = TextAlignment.Left;
						ToolTipService.SetIsEnabled(this.uxContent, false);
						// Width is scaled from its current value, so this setter must run only
						// once per instance; for example 400 becomes 600 and the cancel button is
						// set to 300.
						this.Width = 1.5 * this.Width;
						this.uxCancelButton.Width = this.Width / 2;
						break;
					case XSMessageBoxButtonType.ScriptIsUsingByIndicator_YesNo:
						this.uxConfirmButton.Content = Properties.Resources.ScriptIsUsingByIndicator_Yes;
						this.uxCancelButton.Content = Properties.Resources.Cancel;
						break;
					case XSMessageBoxButtonType.KeepModify:
                        this.uxConfirmButton.Content = "延用";
                        this.uxCancelButton.Content = "調整";
                        this.uxContent.MaxHeight = double.PositiveInfinity;
                        this.uxContent.TextAlignment = TextAlignment.Left;
                        // Same widening as AgreeDisAgree, but the content tooltip stays enabled
                        // here.
                        this.Width = 1.5 * this.Width;
                        this.uxCancelButton.Width = this.Width / 2;
                        break;
					case XSMessageBoxButtonType.ConfirmCancel:
						break;
				}
			}
		}

		/// <summary>
		/// Sets 自訂訊息框圖示
		/// </summary>
		public XSMessageBoxIconType Icon
		{
			set
			{
				// Any value without a case leaves the XAML default icon in place; only None
				// collapses it, which SetWindowHeight later reads.
				switch (value)
				{
					case XSMessageBoxIconType.None:
						this.uxPath.Visibility = Visibility.Collapsed;
						break;
					case XSMessageBoxIconType.Success:
						this.uxPath.Data = Geometry.Parse("M14 0c7.732 0 14 6.268 14 14s-6.268 14-14 14S0 21.732 0 14 6.268 0 14 0zm5.707 10.293c-.39-.39-1.024-.39-1.414 0l-6.168 6.168-2.418-2.418c-.39-.39-1.024-.39-1.414 0-.39.39-.39 1.024 0 1.414l3.125 3.125c.39.39 1.024.39 1.414 0l6.875-6.875c.39-.39.39-1.024 0-1.414z");
						this.uxPath.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#6EBB1F"));
						break;
					case XSMessageBoxIconType.Warning:
						this.uxPath.Data = Geometry.Parse("M14.468 1.253c.177.094.322.24.416.416l12.339 23.308c.258.488.072 1.093-.416 1.351-.144.077-.305.116-.468.116H1.661c-.552 0-1-.447-1-1 0-.163.04-.323.116-.467l12.34-23.308c.258-.488.863-.674 1.35-.416zM14 20.223c-.86 0-1.556.696-1.556 1.555s.697 1.555 1.556 1.555c.86 0 1.556-.696 1.556-1.555 0-.86-.697-1.556-1.556-1.556zm0-12.314c-.552 0-1 .448-1 1v7.636c0 .553.448 1 1 1s1-.447 1-1V8.91c0-.552-.448-1-1-1z");
						this.uxPath.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFC80A"));
						break;
					case XSMessageBoxIconType.Alert:
						// The Replace turns every "1.750" into "1.75" before parsing, so the
						// parsed geometry does not contain the longer form.
						this.uxPath.Data = Geometry.Parse("M14 0c7.732 0 14 6.268 14 14s-6.268 14-14 14S0 21.732 0 14 6.268 0 14 0zm0 19.25c-.966 0-1.750.784-1.750 1.750s.784 1.750 1.750 1.750 1.750-.784 1.750-1.750-.784-1.750-1.750-1.750zm0-13.852c-.621 0-1.125.503-1.125 1.125v8.59c0 .622.504 1.126 1.125 1.126s1.125-.504 1.125-1.125V6.523c0-.622-.504-1.125-1.125-1.125z".Replace("1.750", "1.75"));
						this.uxPath.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EB1450"));
						break;
					case XSMessageBoxIconType.EditTip:
						this.uxPath.Data = Geometry.Parse("M10.461 2C15.12 2 18.922 5.743 19 10.344v.702h0l-.932-.312-.388-.156v-.156c0-4.055-3.26-7.33-7.296-7.33-3.96 0-7.22 3.275-7.22 7.33 0 3.9 2.95 7.018 6.831 7.33l.156.39.31.858C5.804 19 2 15.179 2 10.5S5.804 2 10.461 2zm0 3C13.309 5 15.693 7.121 16 9.95l-1.23-.55c-.54-1.886-2.232-3.3-4.232-3.3-2.384 0-4.307 1.964-4.307 4.4 0 1.807 1 3.3 2.461 4.007l.462 1.1.154.393C6.846 15.45 5 13.171 5 10.579 5 7.514 7.462 5 10.462 5z");
						this.uxPath.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#999"));
						this.uxPath.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#979797"));
						this.uxPath.StrokeThickness = 0.5;
						// EditTip is the only icon that also fills the second path; other icons
						// leave uxPath2 untouched.
						this.uxPath2.Data = Geometry.Parse("M26.765 23.3l-4.776-4.775 3.407-1.968c.267-.154.422-.446.4-.753-.023-.306-.218-.573-.504-.687L10.1 9.057c-.298-.119-.638-.049-.865.178-.227.227-.297.567-.178.865l6.06 15.192c.113.286.38.481.687.503.307.023.6-.132.753-.399l1.968-3.406 4.775 4.775c.15.15.354.235.567.235.213 0 .417-.085.568-.235l2.33-2.33c.313-.314.313-.822 0-1.135zm-2.898 1.763l-4.947-4.947c-.151-.152-.356-.235-.567-.235-.035 0-.07.002-.105.007-.247.032-.466.178-.59.394l-1.663 2.88L11.24 11.24l11.921 4.755-2.88 1.663c-.216.125-.361.343-.394.59-.033.248.052.496.228.672l4.948 4.947-1.196 1.196z");
						this.uxPath2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#999"));
						this.uxPath2.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#979797"));
						this.uxPath2.StrokeThickness = 0.3;
						break;
				}
			}
		}

		/// <summary>
		/// Gets or sets 取得或設定XSMessageBox狀態
		/// </summary>
		public XSMessageBoxButtonType ButtonState { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether CheckBox is checked.
		/// </summary>
		public bool? IsChecked
        {
			get
			{
				return this.uxCheckBox.IsChecked;
			}

			set
			{
				this.uxCheckBox.IsChecked = value;
			}
		}

		/// <summary>
		/// Sets 訊息框標題
		/// </summary>
		public string Title
		{
			set
			{
				// Null or empty text collapses the element instead of showing a blank line, and
				// the collapsed state is what SetWindowHeight counts.
				if (string.IsNullOrEmpty(value))
				{
					this.uxTitle.Visibility = Visibility.Collapsed;
				}
				else
				{
					this.uxTitle.Text = value;
				}
			}
		}

		/// <summary>
		/// Sets 訊息框內容
		/// </summary>
		public string Content
		{
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					this.uxContent.Visibility = Visibility.Collapsed;
				}
				else
				{
					this.uxContent.Text = value;
				}
			}
		}

		/// <summary>
		/// Sets CheckBox Text
		/// </summary>
		public string CheckBoxText
		{
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					this.uxCheckBox.Visibility = Visibility.Collapsed;
				}
				else
				{
					this.uxCheckBox.Content = value;
				}
			}
		}

		/// <summary>
		/// Handles the PreviewKeyUp event of the XSMessageBox control.
		/// </summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.
		/// </param>
		private void XSMessageBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
			if (e.Key == Key.Escape)
			{
				this.ButtonState = XSMessageBoxButtonType.Cancel;
				this.Close();
			}
		}

		/// <summary>
		/// Handles the MouseLeftButtonDown event of the XSMessageBox control.
		/// </summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.
		/// </param>
		private void XSMessageBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.DragMove();
		}

		/// <summary>
		/// Handles the Click event of the UxConfirmButton control.
		/// </summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.
		/// </param>
		private void UxConfirmButton_Click(object sender, RoutedEventArgs e)
        {
			this.ButtonState = XSMessageBoxButtonType.Confirm;
			this.Close();
		}

		/// <summary>
		/// Handles the Click event of the CancelButton control.
		/// </summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.
		/// </param>
		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			this.ButtonState = XSMessageBoxButtonType.Cancel;
			this.Close();
		}

		/// <summary>
		/// Shows the message.
		/// </summary>
		/// <param name="message">訊息框內容</param>
		/// <param name="owner">訊息框父容器</param>
		/// <param name="button">按鈕類型</param>
		public static void ShowMessage(string message, object owner, XSMessageBoxButtonType button = XSMessageBoxButtonType.Confirm)
		{
			ShowMessage(XSMessageBoxIconType.None, string.Empty, message, owner, button);
		}

		/// <summary>
		/// Shows the message.
		/// </summary>
		/// <param name="title">訊息框標題</param>
		/// <param name="message">訊息框內容</param>
		/// <param name="owner">訊息框父容器</param>
		/// <param name="button">按鈕類型</param>
		public static void ShowMessage(string title, string message, object owner, XSMessageBoxButtonType button = XSMessageBoxButtonType.Confirm)
		{
			ShowMessage(XSMessageBoxIconType.None, title, message, owner, button);
		}

		/// <summary>
		/// Shows the message.
		/// </summary>
		/// <param name="iconType">訊息框圖示</param>
		/// <param name="title">訊息框標題</param>
		/// <param name="message">訊息框內容</param>
		/// <param name="owner">訊息框父容器</param>
		/// <param name="button">按鈕類型</param>
		public static void ShowMessage(XSMessageBoxIconType iconType, string title, string message, object owner, XSMessageBoxButtonType button = XSMessageBoxButtonType.Confirm)
		{
			// ButtonVisible is set before CheckBoxText and sizing because the wider layout it may
			// apply changes how many wrapped lines SetWindowHeight counts.
			XSMessageBox messageBox = new XSMessageBox() { Icon = iconType, Title = title, Content = message, ButtonVisible = button, CheckBoxText = string.Empty };
			// An owner that is not a WPF element, or whose window is hidden, is ignored and the
			// box opens without an owner.
			if (owner != null && owner is DependencyObject)
			{
				Window window;
				if (owner is Window)
				{
					window = owner as Window;
				}
				else
				{
					// A non-window control is resolved to its enclosing window by walking up the
					// visual tree.
					window = FindParent<Window>(owner as DependencyObject);
				}

				if (window != null && window.IsVisible)
				{
					messageBox.Owner = window;
					messageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				}
			}

			// Height is computed from the final text and width, so it must follow every property
			// assignment and precede Show.
			messageBox.SetWindowHeight();
			// Non-modal: the caller gets no result and the box reports nothing back.
			messageBox.Show();
		}

		/// <summary>
		/// Shows the message.
		/// </summary>
		/// <param name="message">訊息框內容</param>
		/// <param name="owner">訊息框父容器</param>
		/// <param name="button">按鈕類型</param>
		/// <returns>訊息框結果</returns>
		public static XSMessageBoxResult ShowDialog(string message, object owner, XSMessageBoxButtonType button = XSMessageBoxButtonType.ConfirmCancel)
		{
			return ShowDialog(XSMessageBoxIconType.None, string.Empty, message, owner, button);
		}

		/// <summary>
		/// Shows the message.
		/// </summary>
		/// <param name="title">訊息框標題</param>
		/// <param name="message">訊息框內容</param>
		/// <param name="owner">訊息框父容器</param>
		/// <param name="button">按鈕類型</param>
		/// <returns>訊息框結果</returns>
		public static XSMessageBoxResult ShowDialog(string title, string message, object owner, XSMessageBoxButtonType button = XSMessageBoxButtonType.ConfirmCancel)
		{
			return ShowDialog(XSMessageBoxIconType.None, title, message, owner, button);
		}

		/// <summary>
		/// Shows the message.
		/// </summary>
		/// <param name="iconType">訊息框圖示</param>
		/// <param name="title">訊息框標題</param>
		/// <param name="message">訊息框內容</param>
		/// <param name="owner">訊息框父容器</param>
		/// <param name="button">按鈕類型</param>
		/// <returns>訊息框結果</returns>
		public static XSMessageBoxResult ShowDialog(XSMessageBoxIconType iconType, string title, string message, object owner, XSMessageBoxButtonType button = XSMessageBoxButtonType.ConfirmCancel)
		{
			return ShowDialog(iconType, title, message, string.Empty, owner, button);
		}

		/// <summary>
		/// Shows the message.
		/// </summary>
		/// <param name="iconType">訊息框圖示</param>
		/// <param name="title">訊息框標題</param>
		/// <param name="message">訊息框內容</param>
		/// <param name="checkBoxText">訊息框CheckBox Text</param>
		/// <param name="owner">訊息框父容器</param>
		/// <param name="button">按鈕類型</param>
		/// <returns>訊息框結果</returns>
		public static XSMessageBoxResult ShowDialog(XSMessageBoxIconType iconType, string title, string message, string checkBoxText, object owner, XSMessageBoxButtonType button = XSMessageBoxButtonType.ConfirmCancel)
		{
			return ShowDialog(iconType, title, message, checkBoxText, false, owner, button);
		}

		/// <summary>
		/// Shows the message.
		/// </summary>
		/// <param name="iconType">訊息框圖示</param>
		/// <param name="title">訊息框標題</param>
		/// <param name="message">訊息框內容</param>
		/// <param name="checkBoxText">訊息框CheckBox Text</param>
		/// <param name="isChecked">訊息框CheckBox狀態</param>
		/// <param name="owner">訊息框父容器</param>
		/// <param name="button">按鈕類型</param>
		/// <param name="isShowWindow">訊息框是否顯示</param>
		/// <returns>訊息框結果</returns>
		public static XSMessageBoxResult ShowDialog(XSMessageBoxIconType iconType, string title, string message, string checkBoxText, bool? isChecked, object owner, XSMessageBoxButtonType button = XSMessageBoxButtonType.ConfirmCancel, bool isShowWindow = true)
		{
			XSMessageBox messageBox = new XSMessageBox() { Icon = iconType, Title = title, Content = message, CheckBoxText = checkBoxText, ButtonVisible = button, IsChecked = isChecked };
			if (owner != null && owner is DependencyObject)
			{
				Window window;
				if (owner is Window)
				{
					window = owner as Window;
				}
				else
				{
					window = FindParent<Window>(owner as DependencyObject);
				}

				if (window != null && window.IsVisible)
				{
					messageBox.Owner = window;
					messageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				}
			}

			// Sizing runs even when the window is not shown, so a returned unshown box already has
			// its final height.
			messageBox.SetWindowHeight();
			if (isShowWindow)
			{
                // Blocks only until this box closes, after which ButtonState and IsChecked hold
                // the user's choice.
                WindowUtility.ShowDialogOnlyBlockParent(messageBox);
			}

			// The window object is handed back only when it was not shown, letting the caller
			// display it later; a shown box is closed and not returned.
			return new XSMessageBoxResult() { ButtonState = messageBox.ButtonState, IsChecked = messageBox.IsChecked, MessageBox = !isShowWindow ? messageBox : null };
		}

		/// <summary>
		/// 調整訊息框高度方法
		/// </summary>
		private void SetWindowHeight()
		{
			IEnumerable<UIElement> visibleUIElements =
				new List<UIElement>() { this.uxPath, this.uxTitle, this.uxContent, this.uxCheckBox }.Where(r => r.Visibility == Visibility.Visible);
			// Starts at -1 so the summed height is one pixel less than the parts add up to.
			double height = -1;
			foreach (var item in visibleUIElements)
			{
				if (item is TextBlock)
				{
					height += GetTextBlockHeight(item as TextBlock);
				}
				else if (item is System.Windows.Shapes.Path)
				{
					height += GetPathHeight();
				}
				else if (item is CheckBox)
				{
					height += GetCheckBoxHeight();
				}
			}

			// These fixed heights are always overwritten by the final assignment below, which sets
			// the real height.
			if (visibleUIElements.Count() == 4)
			{
				this.Height = 275;
			}
			else if (visibleUIElements.Count() == 3)
			{
				this.Height = 200;
			}
			else if (visibleUIElements.Count() == 2)
			{
				this.Height = 172;
			}
			else
			{
				this.Height = 128;
			}

			this.uxStackPanel.Height = height;
			// The 36 and 28 margins are part of the fixed 92 added to the window height below.
			this.uxStackPanel.Margin = new Thickness(0, 36, 0, 28);

			// Example: content 60 and button border 40 give a window height of 60 + 40 + 92 = 192.
			this.Height = height + this.uxButtonBorder.Height + 92;
		}

		/// <summary>
		/// 取得Path的相關資訊
		/// </summary>
		/// <returns>Path資訊</returns>
		private double GetPathHeight()
		{
			return this.uxPath.Height + this.uxPathGrid.Margin.Top + this.uxPathGrid.Margin.Bottom;
		}

		/// <summary>
		/// 取得TextBlock相關資訊
		/// </summary>
		/// <param name="textBlock">TextBlock控制項</param>
		/// <returns>TextBlock資訊</returns>
		private double GetTextBlockHeight(TextBlock textBlock)
		{
			FormattedText formattedText = GetFormattedText(textBlock);
			double margin = textBlock.Margin.Left + textBlock.Margin.Right;
			// Explicit line breaks each add one line; "a\nb" counts as 2.
			int lineCount = Regex.Matches(textBlock.Text, "\n").Count + 1;
			// Wrapped lines are estimated from the unbroken text width over the usable width,
			// truncated; a 900-wide text in a 400 window with 40 margin gives 2 extra lines.
			int lines = (int)(formattedText.Width / (this.Width - margin)) + lineCount;
			// Uses the single-line height of the formatted text as the line height, since the
			// measured string has no breaks.
			return (formattedText.Height * lines) + textBlock.Margin.Top + textBlock.Margin.Bottom;
		}

		/// <summary>
		/// 取得CheckBox相關資訊
		/// </summary>
		/// <returns>CheckBox資訊</returns>
		private double GetCheckBoxHeight()
		{
			return this.uxCheckBox.Height + this.uxCheckBox.Margin.Top + this.uxCheckBox.Margin.Bottom;
		}

		/// <summary>
		/// 取得 formatted text.
		/// </summary>
		/// <param name="textBlock">The text block.</param>
		/// <returns>FormattedText</returns>
		private FormattedText GetFormattedText(TextBlock textBlock)
		{
			return new FormattedText(
				textBlock.Text.Replace("\r", string.Empty).Replace("\n", string.Empty),
				CultureInfo.CurrentCulture,
				FlowDirection.LeftToRight,
				textBlock.FontFamily.GetTypefaces().First(),
				textBlock.FontSize,
				Brushes.Black);
		}

		/// <summary>
		/// 尋找Window最上層元件
		/// </summary>
		/// <typeparam name="T">DependencyObject</typeparam>
		/// <param name="dependencyObject">The dependency Object.</param>
		/// <returns>T</returns>
		private static T FindParent<T>(DependencyObject dependencyObject) where T : DependencyObject
		{
			// Walks the visual tree only; returns null when no ancestor of type T exists, and the
			// start element itself is never returned.
			var parent = VisualTreeHelper.GetParent(dependencyObject);
			if (parent == null)
			{
				return null;
			}

			var parentT = parent as T;
			if (parentT == null)
			{
				parentT = FindParent<T>(parent);
			}

			return parentT;
		}
	}

	/// <summary>
	/// XSMessageBox結果
	/// </summary>
	public class XSMessageBoxResult
	{
		/// <summary>
		/// Gets or sets 取得或設定XSMessageBox狀態
		/// </summary>
		public XSMessageBoxButtonType ButtonState { get; set; }

		/// <summary>
		/// Gets or sets 取得或設定CheckBox狀態
		/// </summary>
		public bool? IsChecked { get; set; }

		/// <summary>
		/// Gets or sets 訊息框元件
		/// </summary>
		public XSMessageBox MessageBox { get; set; }
	}
}
