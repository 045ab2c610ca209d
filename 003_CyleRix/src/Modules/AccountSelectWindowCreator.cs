/*
 * Builds a small account-selection window: an AccountSelecterContent list hosted in an
 * XSCustomerWindow owned by the window given to the constructor. Show or ShowDialog fetches the
 * account list, turns each account into a (name, preselected) pair, loads those pairs into the
 * selector and opens the window. The Confirm and Cancel buttons close the window, and they and the
 * title-bar close button then raise OnConfirmClicked or OnCloseWindowClicked. Each event carries
 * SelectedAccountInfo, which is looked up in the account list stored by the most recent Show or
 * ShowDialog call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using BrideMex;
using BrideMex.Common.Trade;
using BrideMex.Common;
using CyleRix.Components.SelecterItem;
using CyleRix.Components.XSWindow;
using CyleRix.UserControls;

namespace CyleRix.Modules
{
    /// <summary>
    /// 用來篩選可選取帳號庫存的視窗生成器。
    /// 本類別提供了極簡的選取帳號庫存的生成過程。
    /// </summary>
    public class AccountSelectWindowCreator
    {
        private AccountSelecterContent _selecter;
        private XSCustomerWindow _window;
        /// <summary>
        /// 取得目前經由可選取視窗所選定的帳號資訊。
        /// </summary>
        public TradeAccountInfo SelectedAccountInfo
        {
            get
            {
                // Only the first selected item counts. Its displayed text is matched against
                // AccountName, so Find returns null when no loaded account has that name.
                var checkItem = _selecter.SelectedItems;
                if (checkItem != null&&checkItem.Any())
                {
                    return _accounts.Find(r => r.AccountName == checkItem.First().ItemName.Text);
                }
                return null;
            }
        }
        /// <summary>
        /// Filled by GetSelecterList on every Show or ShowDialog, and read later by
        /// SelectedAccountInfo; it stays null until one of those calls has run.
        /// </summary>
        private List<TradeAccountInfo> _accounts;
        public event System.EventHandler<TradeAccountInfo> OnConfirmClicked;
        public event System.EventHandler<TradeAccountInfo> OnCloseWindowClicked;
        /// <summary>
        /// 初始化帳號庫存選取視窗生成器。
        /// </summary>
        /// <param name="owner">生成器使用時的父視窗。</param>
        public AccountSelectWindowCreator( Window owner)
        {
            _selecter = new AccountSelecterContent() { HorizontalAlignment=System.Windows.HorizontalAlignment.Stretch,VerticalAlignment=System.Windows.VerticalAlignment.Stretch};
            _selecter.Confirm.Click += Confirm_Click;
            _selecter.Cancel.Click += Cancel_Click;
            _window = new XSCustomerWindow() {Title="選取帳號庫存",TitleForeground=(SolidColorBrush)new BrushConverter().ConvertFrom("#666666"),TitleBackground=Brushes.White,
                Background=Brushes.White,Child=_selecter, Owner = owner };
            _window.CloseButton.Click += CloseButton_Click;
        }

        /// <summary>
        /// 顯示可選取帳號庫存的非模態視窗視窗
        /// </summary>
        /// <param name="selectedAccountId">於該視窗中要預設所選的帳號ID</param>
        public void Show(string selectedAccountId)
        {
            var items = GetSelecterList(selectedAccountId);
            if (items != null && items.Any())
                _selecter.AddItems(items);
            // With no preselected account ID, Confirm starts disabled.
            if(string.IsNullOrEmpty(selectedAccountId))
                _selecter.Confirm.IsEnabled = false;
            _window.Show();
        }
        /// <summary>
        /// Same steps as Show, but blocks until the window closes.
        /// </summary>
        public void ShowDialog(string selectedAccountId)
        {
            var items = GetSelecterList(selectedAccountId);
            if (items != null && items.Any())
                _selecter.AddItems(items);
            if (string.IsNullOrEmpty(selectedAccountId))
                _selecter.Confirm.IsEnabled = false;
            _window.ShowDialog();
        }
        
        private IEnumerable<System.Tuple<string,bool>> GetSelecterList(string selectedAccountId)
        {
            _accounts = (BrideMexMgr.Instance).XQTradeHelperWrapper.GetAccountList();
            if(_accounts!=null&& _accounts.Any())
            {
                List<System.Tuple<string,bool>> source = new List<System.Tuple<string, bool>>();
                foreach(var i in _accounts)
                {
                    // Preselection compares the ID, while SelectedAccountInfo matches by name. For
                    // example, an account with ID "A1" is checked only when selectedAccountId is
                    // "A1".
                    source.Add(System.Tuple.Create(i.AccountName, selectedAccountId == i.AccountID));
                }
                return source;
            }
            // Null, not an empty list, when there are no accounts; both Show methods then skip
            // AddItems and open an empty selector.
            return null;
        }

        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            // The window is closed before the event fires, so handlers run after the window is
            // gone; SelectedAccountInfo is still read from the selector control.
            _window.Close();
            OnConfirmClicked?.Invoke(this, SelectedAccountInfo);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            _window.Close();
            OnCloseWindowClicked?.Invoke(this, SelectedAccountInfo);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // This handler does not call _window.Close itself, unlike Confirm and Cancel; it only
            // reports the current selection.
            OnCloseWindowClicked?.Invoke(this, SelectedAccountInfo);
        }
    }
}
