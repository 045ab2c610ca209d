namespace BrideMex.Common.Enums
{
    public enum XSTradeProxyNotifyType
    {
        /// <summary>
        /// This is the only member, so an unset value equals ATServiceNotify.
        /// </summary>
        ATServiceNotify = 0
    }
}
