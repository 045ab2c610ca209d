using System.Runtime.InteropServices;

namespace BrideMex.Common.BianryDataFormat
{
    /// <summary>
    /// Binary record of the trading engine: fixed-size, sequential, 1-byte packed, ANSI text.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct TriggerInfo
    {
        public long Date;
        public long Time;
        public double Price;
        public double PreClose;
        public double PriceChange;
        public double PriceChangeRatio;
        public double Bid;
        public double Ask;
        public double Uplimit;
        public double Downlimit;
        public long Volume;
        public long KVolume;
        public long TotalVolume;
    }
}
