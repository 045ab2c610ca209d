namespace BrideMex.Common.Trade
{
    public class TradeSoundSetting
    {
        public bool IsSetBuySound { get; set; }

        public bool IsSetSellSound { get; set; }

        /// <summary>
        /// Both paths start as empty strings rather than null.
        /// </summary>
        public string BuySoundPath { get; set; } = string.Empty;

        public string SellSoundPath { get; set; } = string.Empty;
    }
}
