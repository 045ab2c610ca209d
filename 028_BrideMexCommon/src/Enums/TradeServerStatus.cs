namespace BrideMex.Common.Enums
{
    public enum TradeServerStatus
    {
        /// <summary>
        /// Zero is a disconnect, so an unset value reads as disconnected.
        /// </summary>
        ATDisconnect = 0,
        ATReconnect = 1
    }
}
