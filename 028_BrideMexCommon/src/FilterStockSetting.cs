namespace BrideMex.Common
{
    /// <summary>
    /// The stock screen a strategy takes its symbols from.
    /// </summary>
    public class FilterStockSetting
    {
        /// <summary>
        /// ID of the screen; empty when the strategy's symbols come from elsewhere.
        /// </summary>
        public string Source { get; set; } = string.Empty;
    }
}
