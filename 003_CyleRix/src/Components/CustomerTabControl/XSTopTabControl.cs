/*
 * Strategy tab control that builds a settings tab and a trade-monitoring tab from
 * WizardUtility.GetSettingPages. It also builds three right-docked elements: a favourite button, a
 * mobile button and a trade information view. SetStrategy loads the strategy's favourite flag and
 * a cloned strategy into the pages. The favourite button writes the flag through the JalriLia
 * singleton, and that singleton's StrategyPropertyChange event keeps the highlight in step when
 * the flag changes elsewhere.
 */
using GalaSoft.MvvmLight;
using System;
using System.Windows;
using System.Windows.Controls;
using BrideMex.Common;
using BrideMex.Common.Enums;
using CyleRix.Interface;
using CyleRix.StrategySettingWizard.Wizard;
using CyleRix.UserControls;
using CyleRix.Utility;
using JalriLia;

namespace CyleRix.Components.CustomerTabControl
{
  public class XSTopTabControl : XSTabControl, IStrategyContent
  {
    #region Constructor

    public XSTopTabControl()
    {
      // Runs in the constructor so the buttons are added before the template is applied, which
      // XSTabControl needs in order to dock them.
      Initialize();
    }

    #endregion Constructor
    #region Field

    private StrategySettingPreviewPages _settingPages;
    private TradeInformationView _tradeInformationView;
    private XSPathButton _favorButton;
    private StrategyInfo _strategyInfo;
    private IDisposable _settingPagesDisposer;

    #endregion Field

    private void Initialize()
    {
      // Guards against building the tabs and subscribing to the event twice.
      if (_settingPages != null) return;
      JalriLia.JalriLia.Instance.StrategyPropertyChange += StrategyPropertyChange;

      // Returns a disposer for the pages and hands the pages back through the out parameter.
      _settingPagesDisposer = WizardUtility.GetSettingPages(Window.GetWindow(this), new XSTradeStrategy(), out _settingPages);

      _tradeInformationView = new TradeInformationView
      {
        Height = 30
      };

      AddTabItem("交易設定", _settingPages.SettingPages);
      AddTabItem("交易監控", _settingPages.TradeMonitoring);
      // Built from an ImageType, so it shows the favourite image rather than a path.
      _favorButton = new XSPathButton(ImageType.FavorEnable, "常用");
      _favorButton.Click += FavorButton_Click;
      AddButton(_favorButton);
      AddButton(new XSPathButton(IConType.Mobile, "手機同步"));
      AddButton(_tradeInformationView);
    }

    public object GetTemporaryData()
    {
      // Always returns null.
      return null;
    }

    public bool SetStrategy(StrategyInfo info)
    {
      _strategyInfo = info;

      // 先拿取原先的資料
      var favor = JalriLia.JalriLia.Instance.GetStrategyFavorite(info.Guid);
      if (_favorButton != null)
        _favorButton.IsHighlight = favor;

      var clone = JalriLia.JalriLia.Instance.GetClonedStrategy(info.Guid);
      // With no stored clone, a new empty XSTradeStrategy is shown instead.
      _settingPages.ChangeStrategy(clone ?? new XSTradeStrategy());

      (_tradeInformationView as IStrategyContent)?.SetStrategy(info);
      return true;
    }

    private void StrategyPropertyChange(string id, StrategyChangeEnum e)
    {
      // Events arriving before SetStrategy are ignored; the event's id is not compared, so any
      // Favor change re-reads the flag of the current strategy.
      if (_strategyInfo == null) return;

      if (e == StrategyChangeEnum.Favor && _favorButton != null)
      {
        _favorButton.IsHighlight = JalriLia.JalriLia.Instance.GetStrategyFavorite(_strategyInfo.Guid);
      }
    }

    private void FavorButton_Click(object sender, RoutedEventArgs e)
    {
      if (_strategyInfo == null) return;
      // The new state is the inverse of the current highlight; it is saved first and then shown.
      var isHighlight = !(_favorButton.IsHighlight);
      JalriLia.JalriLia.Instance.SetStrategyFavorite(_strategyInfo.Guid, isHighlight);
      _favorButton.IsHighlight = isHighlight;
    }
  }
}
