using System;
using System.Collections.Generic;
using BrideMex.Common.Enums;
using BrideMex.Common.StrategyTreeView;

namespace BrideMex.Common.Events
{
    public delegate void AddTreeItemEventHandler(object sender, AddTreeItemEventArgs e);

    public delegate void RemoveTreeItemEventHandler(object sender, RemoveTreeItemEventArgs e);

    public delegate void RenameTreeItemEventHandler(object sender, RenameTreeItemEventArgs e);

    public delegate void FavoriteStatusEventHandler(object sender, FavoriteStatusEventArgs e);

    /// <summary>
    /// Unlike the other handlers, the sender here is typed as the tree item source.
    /// </summary>
    public delegate void ScheduleSettingChangeEventHandler(StrategyTreeItemSource source, ScheduleChangeEventArgs e);

    public delegate void MoveItemEventHandler(object sender, MoveItemEventArgs e);

    public delegate void RunningStatusChangeEventHandler(object sender, RunningStatusChangeEventArgs e);

    /// <summary>
    /// Carries no data beyond plain EventArgs.
    /// </summary>
    public delegate void LayoutReloadEventHandler(object sender, EventArgs e);

    public delegate void PushStatusEventHandler(object sender, PushStatusEventArgs e);

    public delegate void LogoutEventHandler(object sender, EventArgs e);

    public class AddTreeItemEventArgs : EventArgs
    {
        public StrategyTreeItemSource Source { get; set; }

        /// <summary>
        /// Null unless set, unlike StrategyListChangeEventArgs.ParentId, which defaults to empty.
        /// </summary>
        public string ParentId { get; set; }
    }

    /// <summary>
    /// Source here is a list of IDs rather than an item source, so one event can remove many items.
    /// </summary>
    public class RemoveTreeItemEventArgs : EventArgs
    {
        public List<string> Source { get; set; }
    }

    public class RenameTreeItemEventArgs : EventArgs
    {
        public StrategyTreeItemSource Source { get; set; }
    }

    public class FavoriteStatusEventArgs : EventArgs
    {
        public StrategyTreeItemSource Source { get; set; }

        public bool Status { get; set; }
    }

    public class MoveItemEventArgs : EventArgs
    {
        /// <summary>
        /// IDs are kept in the order the raiser supplies them. The list is null unless set.
        /// </summary>
        public List<string> MoveList { get; set; }
    }

    public class RunningStatusChangeEventArgs : EventArgs
    {
        public StrategyTreeItemSource Source { get; set; }

        public StrategyState Status { get; set; }
    }

    public class PushStatusEventArgs : EventArgs
    {
        public StrategyTreeItemSource Source { get; set; }

        public bool Status { get; set; }
    }
}
