namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Aliases may refer to members declared later. Example: FontSize and six other names all equal
    /// XFontSize, 19. Values 3–8, 10, 12, 16, 20 and 22 have no member.
    /// </summary>
    public enum ConfigEnum
    {
        CAExpireRemind = 0,
        CloseTradeNotifyDate = 1,
        DefultFontSize = 2,
        FONT_SIZE = XFontSize,
        FontLevel = XFontSize,
        FontSetting = XFontSize,
        FontSize = XFontSize,
        FontSizeLevel = XFontSize,
        FontSizePreset = XFontSize,
        FontSize_StrategyPreview = 9,
        PanelRatio = XRatio,
        RiskConfirmation = 11,
        StrategyFontSize = XFontSize,
        StrategyMonitorColumnFilter = 13,
        StrategyMonitorWorkAreaCount = 14,
        SymbolProfitLayout = 15,
        TreeFontSize = XTreeSize,
        TreeViewLabelFontSize = 17,
        UpperContentHeight = 18,
        XFontSize = 19,
        XQPanelRatio = XRatio,
        XRatio = 21,
        XSTreeFontInfo = XTreeSize,
        XToolSize = 23,
        XTreeSize = 24
    }
}
