/*
 * Test panel that runs the automated-trading monitor commands of the JalriLia singleton by hand
 * against one fixed strategy ID. Each button handler first clears both text boxes. The
 * command-style handlers then build a JObject message, show its serialized JSON in InputTextBox,
 * and show the string returned by the called test method in OutputTextBox. The two stop buttons
 * only display their message: the stop itself is a direct call on the singleton, and the JSON is
 * not dispatched.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BrideMex.Common;
using BrideMex.Common.Enums;
using CyleRix.Components.MessageBox;
using JalriLia;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyleRix.UserControls
{
    /// <summary>
    /// ATMonitorTest.xaml 的互動邏輯
    /// </summary>
    public partial class ATMonitorTest : UserControl
    {
        /// <summary>
        /// Strategy ID used by every handler that targets a strategy; the same value goes into the
        /// displayed JSON messages and into the direct calls, so both refer to one strategy.
        /// </summary>
        private const string ID = "24613eb5-2a07-4d0b-b4cf-78bcdf9519b1";

        public ATMonitorTest()
        {
            InitializeComponent();
        }

        private void UpdateStateButton_Click(object sender, RoutedEventArgs e)
        {
            ClearText();

            // Looks up the strategy by ID and passes the returned object to the state-update test,
            // whose string result is what the output box shows.
            var clonedStrategy = JalriLia.JalriLia.Instance.GetClonedStrategy(ID);
            var str = JalriLia.JalriLia.Instance.PushNotificationManager.UpdateStateTest(clonedStrategy);

            OutputTextBox.Text = str;
        }

        private void ErrorButton_Click(object sender, RoutedEventArgs e)
        {
            ClearText();
        }

        private void AccountListButton_Click(object sender, RoutedEventArgs e)
        {
            ClearText();
            
            OutputTextBox.Text = JalriLia.JalriLia.Instance.PushNotificationManager.UpdateAccountListTest();
        }

        private void StopAllButton_Click(object sender, RoutedEventArgs e)
        {
            ClearText();
            
            // This message is built for display only; StopAll below takes its own arguments (true
            // and StopBy.Notification) and does not read this JSON.
            var msgContent = new JObject();
            msgContent.Add("Action", (int)ATMointorAction.Stop);
            msgContent.Add("DelOrder", 1);

            var str = JsonConvert.SerializeObject(msgContent);
            InputTextBox.Text = str;

            JalriLia.JalriLia.Instance.StopAll(true, StopBy.Notification);
        }

        private void StopSymbolButton_Click(object sender, RoutedEventArgs e)
        {
            ClearText();
            const string symbol = "1101.TW";

            var msgContent = new JObject();
            msgContent.Add("Action", (int)ATMointorAction.StopSymbol);
            msgContent.Add("ID", ID);
            msgContent.Add("Symbol", symbol);
            msgContent.Add("DelOrder", 1);

            var str = JsonConvert.SerializeObject(msgContent);
            InputTextBox.Text = str;

            JalriLia.JalriLia.Instance.StopStrategySymbol(ID, symbol, true);
        }

        private void RTStrategyDetailButton_Click(object sender, RoutedEventArgs e)
        {
            ClearText();

            var msgContent = new JObject();
            msgContent.Add("Action", (int)ATMointorAction.StrategyDetail);
            msgContent.Add("ID", ID);
            // Json.NET writes this DateTime in its default ISO 8601 form, so the shown input
            // carries the local time of the click.
            msgContent.Add("Timestamp", DateTime.Now);

            var str = JsonConvert.SerializeObject(msgContent);
            InputTextBox.Text = str;

            var result = JalriLia.JalriLia.Instance.PushNotificationManager.RTStrategyDetailCmdTest(msgContent);
            OutputTextBox.Text = result;
        }
        
        /// <summary>
        /// The handler is async void so the await does not block the UI; the result is written
        /// after the history test completes, and an exception from it surfaces through the UI
        /// synchronization context rather than to a caller.
        /// </summary>
        private async void RTRecordHistoryButton_Click(object sender, RoutedEventArgs e)
        {
            ClearText();
            
            var msgContent = new JObject();
            msgContent.Add("Action", (int)ATMointorAction.HistoryRecord);
            msgContent.Add("ID", ID);
            msgContent.Add("Timestamp", DateTime.Now);

            var str = JsonConvert.SerializeObject(msgContent);
            InputTextBox.Text = str;
            
            var result = await JalriLia.JalriLia.Instance.PushNotificationManager.RTRecordHistoryTest(msgContent);
            OutputTextBox.Text = result;
        }
        
        /// <summary>
        /// Every handler calls this first, so text from an earlier click never sits beside a new
        /// result.
        /// </summary>
        private void ClearText()
        {
            InputTextBox.Clear();
            OutputTextBox.Clear();
        }
    }
}
