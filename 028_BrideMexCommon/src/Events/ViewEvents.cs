using System;
using BrideMex.Common.Enums;
using BrideMex.Common.StrategyEventArgs;

namespace BrideMex.Common.Events
{
    public delegate void XSFontInfoChangeEventHandler(object sender, XSFontInfoChangeEventArgs e);

    public delegate void XSRatioChangeEventHandler(object sender, XSRatioChangeEventArgs e);

    public delegate void SearchChangeEventHandler(object sender, SearchChangeEventArgs e);

    public delegate void LayoutChangeEventHandler(object sender, LayoutChangeEventArgs e);

    public delegate void TreeItemClickEventHandler(object sender, TreeItemClickEventArgs e);

    public delegate void TreeItemDoubleClickEventHandler(object sender, TreeItemDoubleClickEventArgs e);

    public delegate void TreeItemAllSelectedEventHandler(object sender, TreeItemAllSelectedEventArgs e);

    public delegate void ExecuteStrategiesEventHandler(object sender, ExecuteStrategiesEventArgs e);

    /// <summary>
    /// Carries both levels, so handlers need not remember the previous one.
    /// </summary>
    public class XSFontInfoChangeEventArgs : EventArgs
    {
        public FontSizeLevel NewValue { get; set; }

        public FontSizeLevel OldValue { get; set; }
    }

    public class XSRatioChangeEventArgs : EventArgs
    {
        public RatioLevel NewValue { get; set; }

        public RatioLevel OldValue { get; set; }
    }

    public class SearchChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Null unless set, and not trimmed here.
        /// </summary>
        public string SearchText { get; set; }
    }

    public class LayoutChangeEventArgs : EventArgs
    {
        /// <summary>
        /// The property name is lower-case, so bindings must use "layout" exactly as written.
        /// </summary>
        public SymbolProfitLayout layout { get; set; }
    }
}
