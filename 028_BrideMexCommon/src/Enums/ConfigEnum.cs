namespace BrideMex.Common.Enums
{
    public enum ConfigEnum
    {
        CAExpireRemind = 0,
        CloseTradeNotifyDate = 1,
        DefultFontSize = 2,
        FONT_SIZE = 3,
        FontLevel = 4,
        FontSetting = 5,
        FontSize = 6,
        FontSizeLevel = 7,
        FontSizePreset = 8,
        FontSize_StrategyPreview = 9,
        PanelRatio = 10,
        RiskConfirmation = 11,
        StrategyFontSize = 12,
        StrategyMonitorColumnFilter = 13,
        StrategyMonitorWorkAreaCount = 14,
        SymbolProfitLayout = 15,
        TreeFontSize = 16,
        TreeViewLabelFontSize = 17,
        UpperContentHeight = 18,
        XFontSize = 19,
        XQPanelRatio = 20,
        XRatio = 21,
        XSTreeFontInfo = 22,
        XToolSize = 23,
        XTreeSize = 24
    }
}
