/*
 * Creates type-47 ticks and exposes seven numeric fields as integers and an alert symbol ID as
 * text. Each accessor rejects a null tick or a tick of another type, and then switches on or
 * compares the field. Unhandled keys return false without any write. The symbol setter keeps at
 * most 15 characters. Inputs of 16 or more are cut to their first 15, the same rule the type-46
 * box applies to AlertStockID.
 */
namespace DAQEngineComm.RT
{
    using System;

    internal class TickBox_47 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_47 rTTick_ = new RTTick_47();
            rTTick_.SetTickType(47);
            return rTTick_;
        }

        /// <summary>
        ///     Filed list(整數型態的 File):
        ///     Time, Price, Volume, TotalVolume, PriceChangeRatio, LTradeValue_ShortLong, LTradeValue_ShortShort
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // This is preset so the null marker is what callers see on a false return.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
            {
                return false;
            }

            // The as-cast returns null for other tick types, which makes the method return false
            // rather than throw.
            RTTick_47 rTTick_ = tickbase as RTTick_47;
            if (rTTick_ == null)
            {
                return false;
            }

            // Seven keys are handled. Time maps to m_nTickTime, and the two LTradeValue keys map
            // to lLTradeValue_ShortLong and lLTradeValue_ShortShort.
            switch (field)
            {
                default:
                    return false;
                case RTField.Time:
                    value = rTTick_.m_nTickTime;
                    break;
                case RTField.Price:
                    value = rTTick_.lPrice;
                    break;
                case RTField.Volume:
                    value = rTTick_.lVolume;
                    break;
                case RTField.TotalVolume:
                    value = rTTick_.lTotalVolume;
                    break;
                case RTField.PriceChangeRatio:
                    value = rTTick_.lPriceChangeRatio;
                    break;
                case RTField.LTradeValue_ShortLong:
                    value = rTTick_.lLTradeValue_ShortLong;
                    break;
                case RTField.LTradeValue_ShortShort:
                    value = rTTick_.lLTradeValue_ShortShort;
                    break;
            }

            return true;
        }

        /// <summary>
        ///     Filed list(字串型態的 File):
        ///     AlertStockID
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            // The empty string accompanies every false return.
            value = "";
            if (tickbase == null)
            {
                return false;
            }

            RTTick_47 rTTick_ = tickbase as RTTick_47;
            if (rTTick_ == null)
            {
                return false;
            }

            // AlertStockID is the only text key here; there is no InOut field on this tick type.
            if (field != RTField.AlertStockID)
            {
                return false;
            }

            value = rTTick_.sSymbolID;
            return true;
        }

        /// <summary>
        ///     Filed list(整數型態的 File):
        ///     Time, Price, Volume, TotalVolume, PriceChangeRatio, LTradeValue_ShortLong, LTradeValue_ShortShort
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
            {
                return false;
            }

            RTTick_47 rTTick_ = tickbase as RTTick_47;
            if (rTTick_ == null)
            {
                return false;
            }

            // This matches the getter's seven keys; any other key returns false and leaves the
            // tick unchanged.
            switch (field)
            {
                default:
                    return false;
                case RTField.Time:
                    rTTick_.m_nTickTime = value;
                    break;
                case RTField.Price:
                    rTTick_.lPrice = value;
                    break;
                case RTField.Volume:
                    rTTick_.lVolume = value;
                    break;
                case RTField.TotalVolume:
                    rTTick_.lTotalVolume = value;
                    break;
                case RTField.PriceChangeRatio:
                    rTTick_.lPriceChangeRatio = value;
                    break;
                case RTField.LTradeValue_ShortLong:
                    rTTick_.lLTradeValue_ShortLong = value;
                    break;
                case RTField.LTradeValue_ShortShort:
                    rTTick_.lLTradeValue_ShortShort = value;
                    break;
            }

            return true;
        }

        /// <summary>
        ///     Filed list(字串型態的 File):
        ///     AlertStockID
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
            {
                return false;
            }

            RTTick_47 rTTick_ = tickbase as RTTick_47;
            if (rTTick_ == null)
            {
                return false;
            }

            // A call with RTField.ID or InOut is rejected here without writing.
            if (field != RTField.AlertStockID)
            {
                return false;
            }

            // The clamp to 16 reads Length, so value must be non-null.
            int length_ = Math.Min(value.Length, 16);
            if (length_ == 16)
            {
                // When the clamp hit 16, one character is dropped. A 16-character or 30-character
                // input stores its first 15, and a 12-character input stores all 12, so the stored
                // symbol is never longer than 15.
                rTTick_.sSymbolID = value.Substring(0, length_ - 1);
            }
            else
            {
                rTTick_.sSymbolID = value.Substring(0, length_);
            }

            return true;
        }
    }
}
