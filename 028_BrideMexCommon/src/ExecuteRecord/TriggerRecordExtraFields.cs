using BrideMex.Common.BianryDataFormat;

namespace BrideMex.Common.ExecuteRecord
{
    /// <summary>
    /// The quote at the moment a record was triggered, and the texts sent with its alert.
    /// </summary>
    public class TriggerRecordExtraFields
    {
        public long DataDate { get; set; }

        public long DataTime { get; set; }

        public double Price { get; set; }

        public double PreClose { get; set; }

        public double Change { get; set; }

        public double ChangeRatio { get; set; }

        public double Bid { get; set; }

        public double Ask { get; set; }

        public double UpLimit { get; set; }

        public double DownLimit { get; set; }

        public long Volume { get; set; }

        public long CurrentK_Volume { get; set; }

        public long TotalVol { get; set; }

        public string Msg { get; set; }

        public string Comment { get; set; }

        public string AlertName { get; set; }

        public long BuySell { get; set; }

        public int BSType { get; set; }

        /// <summary>
        /// Leaves numbers at zero and strings at null.
        /// </summary>
        public TriggerRecordExtraFields()
        {
        }

        /// <summary>
        /// Copies only the quote fields. Msg, Comment, AlertName, BuySell and BSType keep their
        /// defaults for the caller to fill. info must not be null, since its members are read
        /// directly.
        /// </summary>
        public TriggerRecordExtraFields(TriggerInfo info)
        {
            DataDate = info.Date;
            DataTime = info.Time;
            Price = info.Price;
            PreClose = info.PreClose;
            // Names differ from TriggerInfo's: PriceChange maps to Change, and KVolume maps to
            // CurrentK_Volume.
            Change = info.PriceChange;
            ChangeRatio = info.PriceChangeRatio;
            Bid = info.Bid;
            Ask = info.Ask;
            UpLimit = info.Uplimit;
            DownLimit = info.Downlimit;
            Volume = info.Volume;
            CurrentK_Volume = info.KVolume;
            TotalVol = info.TotalVolume;
        }
    }
}
