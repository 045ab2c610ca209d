using System;
using BrideMex.Common.StrategyEventArgs;

namespace CyleRix.StrategyTreeView.Interface
{
    public delegate void TreeItemClickEventHandler(object sender, TreeItemClickEventArgs e);
    public delegate void TreeItemDoubleClickEventHandler(object sender, TreeItemDoubleClickEventArgs e);
    public delegate void TreeItemAllSelectedEventHandler(object sender, TreeItemAllSelectedEventArgs e);
    public delegate void ExecuteStrategiesEventHandler(object sender, ExecuteStrategiesEventArgs e);

    /// <summary>
    /// Raised by a popup's content when it is dragged down and the popup should close.
    /// </summary>
    public delegate void DargDownCloseEventHandler(object sender, EventArgs e);

    /// <summary>
    /// Tree events the strategy tree views raise and the main window follows.
    /// </summary>
    public interface IXSTreeEvents
    {
        event TreeItemClickEventHandler TreeItemClick;
        event TreeItemDoubleClickEventHandler TreeItemDoubleClick;
        event TreeItemAllSelectedEventHandler TreeItemMultiSelected;
        event ExecuteStrategiesEventHandler ExecuteStrategies;
        void PushTreeItemClick(object sender, TreeItemClickEventArgs e);
        void PushTreeItemDoubleClick(object sender, TreeItemDoubleClickEventArgs e);
        void PushTreeItemAllSelected(object sender, TreeItemAllSelectedEventArgs e);
        void PushExecuteStrategies(object sender, ExecuteStrategiesEventArgs e);
    }

    /// <summary>
    /// Content of a symbol state popup box that can ask the box to close.
    /// </summary>
    public interface IPopupBoxContent
    {
        event DargDownCloseEventHandler DargDownClose;
    }
}
