namespace BrideMex.Common.Enums
{
    public enum XSArgField
    {
        /// <summary>
        /// The bar fields in open, high, low, close, volume order.
        /// </summary>
        Open = 0,
        High = 1,
        Low = 2,
        Close = 3,
        Volume = 4
    }
}
